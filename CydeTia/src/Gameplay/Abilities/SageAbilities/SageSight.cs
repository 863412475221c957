/*
 * SageSight reveals nearby enemies. Before activation it collects the enemies within Radius of the
 * owner, then filters that list with FilterOutWObjectHits and by whether each entity has the
 * Passive_BlackSnake ability, and it refuses to activate if none are left. Each hit enemy gets a
 * sage sight buff and a damage-received amplify buff for Duration minus latency, plus particle,
 * sprite and, for manned ships, looping sound effects attached to it. The hit list is sent in the
 * activation packet, and AI scoring reuses it to count targets that are stealthed or not
 * targetable.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GUI;
using CydeTia.Util.DataStructures;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.SageAbilities
{
    public class SageSight : Ability
    {
        public float Duration;
        public float Radius;

        public SageSight(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;
            Radius = radius;
            Duration = duration;
        }
        protected SageSight(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Duration = duration;
        }
        public override bool UniqueCanActivate()
        {
            // The hit lists are rebuilt on every check, so they always reflect the owner's current
            // surroundings.
            ClearHitLists();
            Entity recieverE = ClientManager.EByID[OwnerUID];
            ClientManager.GetEnemyCircleCollisions(this, recieverE.Position2D, Radius, true, true);

            FilterOutWObjectHits(HitEnemyEntityUIDs);
            FilterOutHits(HitEnemyEntityUIDs, new InstanceBool<Entity>(e => !e.Abilities.Keys.Contains(AbilityManager.Passive_BlackSnake.ID)));

            // An empty list after filtering blocks activation with a no-targets message.
            if (HitEnemyEntityUIDs.Count > 0)
                return true;
            else
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0);
                return false;
            }
        }
        public override void Activate()
        {
            CommonActivate();
            DoLocalHitLogic();
            base.Activate();
            // Hit lists are cleared only after base.Activate, so they are still filled while
            // activation runs, including when WriteUniqueActivationData writes the hit packet.
            ClearHitLists();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
            base.ActivateRemote(latency);
        }

        private void CommonActivate()
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "periliumPing", ClientManager.EByID[OwnerUID], 1);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity reciever = ClientManager.EByID[entityUID];
            // Shortens the effect by the estimated latency; with Duration 8 and latency 0.15,
            // buffs and visuals last 7.85.
            float globalDuration = Duration - EstimatedLatency;
            Buff b = BuffManager.Gen_SageSight.Apply(OwnerUID, entityUID, globalDuration, 0, 0);
            BuffManager.S_DamageRecievedAmplify10.Apply(OwnerUID, entityUID, globalDuration, 0, 0);
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, globalDuration, TempEmitterDataManager.SageSurgeDoubleScale, reciever.Faction.BrightTint, reciever, reciever.BoundingSphere.Radius, 1);

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive, reciever.Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, globalDuration, 4, 4, 0, 0, 0, 0, .05f, reciever, 0);

            // The loop sound is attached to the buff, and it plays only when the target is manned.
            if (reciever.IsManned())
                AudioManager.PlaySmartSound3D(SBType.Loop, "sageSight", b, 1);
        }

        #region Packing
        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }
        #endregion

        /// <summary>
        /// Reads whatever HitEnemyEntityUIDs holds, so it reflects the latest UniqueCanActivate
        /// scan; each hit that is stealthed or not targetable adds 0.5, so three such targets give
        /// 1.5.
        /// </summary>
        public override float ShouldActivateUniqueLogic(CydeTia.Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            int stealthed = 0;
            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                Entity e = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                if (e.InStealth > 0 || e.IsTargetable < 1)
                    stealthed++;
            }
            return stealthed * .5f;
        }
        public override Ability Clone()
        {
            return new SageSight(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, BasePayload, GlobalCooldown, ID, Radius, Duration);
        }
    }
}
