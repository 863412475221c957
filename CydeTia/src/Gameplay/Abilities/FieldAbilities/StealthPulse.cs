using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class StealthPulse : Ability
    {
        public float Radius;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cooldown"></param>
        /// <param name="radius"></param>
        public StealthPulse(string name, float cooldown, float radius) : base(name, AbilityType.OnField, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0)
        {
            Radius = radius;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        protected StealthPulse(string name, float cooldown, float radius, float globalCooldown, ushort id) : base(name, AbilityType.OnField, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0, globalCooldown, id)
        {
            Radius = radius;

            //Turns this off so that it doesn't share cooldowns with other fields
            DisabledActivateEnabled = true;
        }

        public override bool UniqueCanActivate()
        {
            // The hit lists are filled here and read again by Activate, so they must not be
            // cleared between the check and activation.
            ClearHitLists();
            ClientManager.GetFriendlyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Radius, true, true);
            // With no friendly in Radius, activation is refused, so the pulse is never spent on
            // nobody.
            return HitFriendlyEntityUIDs.Count > 0;
        }

        public override void Activate()
        {
            // Hits are applied before base.Activate and cleared after it, so the activation packet
            // sent inside base.Activate can still carry them.
            DoLocalHitLogic();
            base.Activate();    //caches LocalAbilityTarget and LocalAbilityTargetFaction
            ClearHitLists();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity e = ClientManager.EByID[OwnerUID];

            // The ring lasts Cooldown and is drawn at 1.2 times Radius.
            ParticleCreator.Burst(e.DisplayState.Position, Vector3.Zero, BurstDataManager.E_StealthFieldRing, Color.White, Radius * 1.2f, Cooldown, 0, 1f, false);
            AudioManager.PlaySmartSound3D(SBType.Ability, "stealthFieldPulse", e, 1f);
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Stealth lasts Cooldown times GlobalCooldownLong while the regen lasts only Cooldown,
            // both shortened by latency so remote copies end near the same time.
            BuffManager.State_Stealth.Apply(entityUID, entityUID, Cooldown * GlobalCooldownLong - EstimatedLatency, 0, 0);
            BuffManager.S_StealthRegenMedium.Apply(entityUID, entityUID, Cooldown - EstimatedLatency, 0, 0);
        }

        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }


        /// <summary>
        /// This should return a float between 0 and 1 that represent how viable this ability is.
        /// A 0 means that this ability should not be used at all. 1 means it's a great idea to use it. There is no upper bound.
        /// </summary>
        /// <returns></returns>
        public override float ShouldActivateUniqueLogic(CydeTia.Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            // Always scores 1; UniqueCanActivate is what stops use with no allies near.
            return 1f;
        }


        public override Ability Clone()
        {
            return new StealthPulse(Name, Cooldown, Radius, GlobalCooldown, ID);
        }
    }
}
