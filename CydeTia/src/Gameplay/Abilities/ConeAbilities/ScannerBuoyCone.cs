/*
 * Runs a scanner buoy cone ability: activation tints the cone and registers a timed field for the
 * owner, and each enemy the cone hits is revealed. On the local owner, Activate runs the base
 * activation, tints the cone and then registers the field. On other clients, ActivateRemote only
 * calls CreateField, which runs the base remote activation and the tint itself because the owner
 * is not local. Hits apply a detect buff and a spotted buff for Duration minus the estimated
 * latency, zero the target's stealth and play a scan sound there.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Interfaces;
using CydeTia.Networking;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class ScannerBuoyCone : ConeAbility
    {
        /// <summary>
        /// Length of the buffs applied on hit, before the latency is taken off; for example 5 with
        /// an EstimatedLatency of 0.2 gives buffs of 4.8.
        /// </summary>
        public float Duration;

        public ScannerBuoyCone(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            PersistentCone cone, string coneSound, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, coneSound, cone)
        {
            Duration = duration;
        }

        /// <summary>
        /// Used only by Clone, so the copy keeps the global cooldown and ID that the public
        /// constructor leaves to the base class.
        /// </summary>
        private ScannerBuoyCone(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, string coneSound, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, 
            globalCooldown, coneSound, cone, id)
        {
            Duration = duration;
        }


        public override void Activate()
        {
            base.Activate();
            // Tinting happens here for the local owner; remote copies are tinted from CreateField
            // instead.
            CommonActivate();
            CreateField(null, Vector2.Zero, 1f);
        }

        public override void ActivateRemote(float latency)
        {
            // Delegates the whole remote path to CreateField, which detects the non-local owner
            // and runs base.ActivateRemote(0) there.
            CreateField(null, Vector2.Zero, 1f);
        }

        private void CommonActivate()
        {
            Cone.ColorMultiplier = ClientManager.EByID[OwnerUID].Faction.TintV4;
            // Overrides only the alpha, so the faction's RGB tint is kept while the cone draws at
            // a quarter opacity whatever alpha the faction tint had.
            Cone.ColorMultiplier.W = 0.25f;
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // Field lifetime is the cone lifetime scaled by durationLeftRatio: a ratio of 1 gives
            // the full Cone.Lifetime, while 0.5 with a lifetime of 8 gives 4.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, Cone.Lifetime * durationLeftRatio, 1, 1, Vector2.Zero, null, null, null, Color.White, "", new FieldEffect[0]));

            // The local owner has already run base.Activate and CommonActivate in Activate, so
            // only non-local owners take this branch.
            if (ClientManager.EByID[OwnerUID].IsLocal != (byte)1)
            {
                base.ActivateRemote(0);
                CommonActivate();
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];
            // Both buffs use the same latency-shortened length, so detection and spotting expire
            // together.
            BuffManager.S_ScannerBuoyDetect.Apply(OwnerUID, entityUID, Duration - EstimatedLatency, 0, 0);
            // Stealth is set to zero on the hit entity directly, in addition to the buffs.
            ClientManager.EByID[entityUID].SetStealthAmounts(0);
            BuffManager.Gen_Spotted.Apply(OwnerUID, entityUID, Duration - EstimatedLatency, 0, 0);
            AudioManager.PlaySmartSound3D(SBType.Ability, "scanned", e);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Constant score: the AI's wish to use this ability does not depend on the situation.
            return 1;
        }


        //********** DISPOSABLE ***********
        public override Ability Clone()
        {
            // Cone is passed on as the same reference held by this instance.
            return new ScannerBuoyCone(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, 
                Cone, ID, ConeSoundCueName, Duration);
        }
    }
}
