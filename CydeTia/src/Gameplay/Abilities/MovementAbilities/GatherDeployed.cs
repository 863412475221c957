/*
 * Applies a pair of buffs between the caster and each entity in its ActiveEntityUIDs that is
 * alive, within Range and in line of sight, then leaves a gravity field on that entity when its
 * buff ends. UniqueCanActivate fills HitFriendlyEntityUIDs, Activate resolves those hits through
 * DoLocalHitLogic and then clears the list, and each hit runs OnFriendlyHit. When this owner's
 * G_GatherDeployed buff is unapplied, OnBuffUnapply calls CreateField on the affected entity; only
 * cloned instances subscribe to that event. Activation data is written and read as position, time,
 * then hit packet.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util.DataStructures;
using CydeTia.Audio;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Networking;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class GatherDeployed : Ability
    {
        #region Fields

        public float Range;

        public float Duration;

        #endregion

        #region Constructors

        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="cooldown"></param>
        /// <param name="energyCost"></param>
        /// <param name="maxPayload"></param>
        public GatherDeployed(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte maxPayload, float range, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Range = range;
            Duration = duration;
            IsMovementAbility = true;
        }

        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="cooldown"></param>
        /// <param name="energyCost"></param>
        /// <param name="maxPayload"></param>
        private GatherDeployed(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float range,
            float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Range = range;
            Duration = duration;

            // Only this constructor subscribes, so only cloned instances create fields when the
            // buff ends; Dispose unsubscribes.
            EventManager.OnBuffUnapply += OnBuffUnapply;
        }
        #endregion

        #region Methods

        public override bool UniqueCanActivate()
        {
            // The list is rebuilt on every check, so Activate works from the set found by the
            // latest UniqueCanActivate.
            HitFriendlyEntityUIDs.Clear();

            Entity caster = ClientManager.EByID[OwnerUID];
            Entity target;
            Vector2 distance;
            float rangeSqd = Range * Range;

            for (int i = 0; i < caster.ActiveEntityUIDs.Count; i++)
            {
                target = ClientManager.EByID[caster.ActiveEntityUIDs[i]];

                if (target.Live == (byte)0)
                {
                    continue;
                }

                distance = caster.Position2D - target.Position2D;

                // Compares squared distance to avoid a square root, and the bound is inclusive:
                // Range 300 gives 90000, and an offset of (180, 240) gives 32400 + 57600 = 90000,
                // which counts. Line of sight uses half the target's bounding radius against
                // movement obstructions.
                if (distance.X * distance.X + distance.Y * distance.Y <= rangeSqd &&
                    ClientManager.CheckLineOfSight(caster.Faction.Type, caster.Position2D, target.BoundingSphere.Radius * 0.5f, target.Position2D, ObstructType.Movement, OwnerUID))
                {
                    HitFriendlyEntityUIDs.Add(caster.ActiveEntityUIDs[i]);
                }
            }

            // With no candidate the ability shows a no-targets error and refuses activation.
            if (HitFriendlyEntityUIDs.Count > 0)
            {
                return true;
            }
            else
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0f);
                }

                return false;
            }
        }

        public override void Activate()
        {
            // Do the local logic and do the hitting
            DoLocalHitLogic();

            base.Activate();

            // Don't want this to still be populated by the end of this tick since if its a Buff application that 
            // triggers on an ability activation we will get a stack overflow when clearning on the next tick when 
            // its populated again by that newly triggered ability activation
            HitFriendlyEntityUIDs.Clear();

            // Sound code
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1f);
        }

        /// <param name="latency"></param>
        public override void ActivateRemote(float latency)
        {
            // On the remote side the hit list comes from ReadHitPacket rather than a local range
            // scan.
            base.ActivateRemote(latency);

            // Sound code
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // The order must match ReadActivationPacket exactly, because the reader consumes the
            // same sequence.
            WriteActivationPosition();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // NOTE: The cooldowns are already adjusted for this latency already
            float latency = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);

            // Apply the dind-shackle and it gives a pull effect back (its basically multi-axial movement)
            BuffManager.BeginPackage();
            // Both buffs go out in one package. The target's buff runs the full Duration with
            // prediction from its current position, while the caster's pull-back buff loses the
            // latency: Duration 2 and latency 0.15 give 2 and 1.85 seconds.
            BuffManager.G_GatherDeployed.Apply(OwnerUID, entityUID, Duration, ushort.MinValue, 0f)
                .OnApplyPrediction(ClientManager.EByID[entityUID].Position2D, OwnerUID, latency);
            BuffManager.G_GatherDeployedPullBack.Apply(entityUID, OwnerUID, Duration - latency, ushort.MinValue, 0f);
            BuffManager.EndPackage();
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // The field lasts 2 seconds times the ratio, independent of Duration, and carries one
            // gravity effect keyed to the target's UID.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, 2f * durationLeftRatio, 50f, 1,
                target, null, null, null, Color.White, null, new FieldEffect[]
                {
                    new GravityFieldEffect(-75f, 0f, ushort.MinValue, 0, 1, 0, target.GetUID())
                }));
        }

        public void OnBuffUnapply(Buff buff)
        {
            // Reacts only when this owner's G_GatherDeployed buff ends, on whichever entity it was
            // applied to; each such unapply adds a new field.
            if (buff.OwnerUID == OwnerUID && buff.ID == BuffManager.G_GatherDeployed.ID)
            {
                CreateField(ClientManager.EByID[buff.EffectedEntityUID], Vector2.Zero, 1f, 1f);
            }
        }

        /// <param name="ai"></param>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores only when the AI has a target and UIDofOwner is 0; any other case returns 0.
            if (ai.TargetUID != ushort.MinValue && ai.UIDofOwner == ushort.MinValue)
            {
                // The AI's first active entity is the reference point for both distances.
                Entity thisEntity = ClientManager.EByID[ai.ActiveEntityUIDs[0]];

                // Include a delta-v factor, look favorably towards abilities that move towards the target
                Vector2 totalVelToTarget = ClientManager.EByID[ai.TargetUID].Position2D - thisEntity.Position2D;
                float distanceToTarget = (float)Math.Sqrt((double)(totalVelToTarget.X * totalVelToTarget.X + totalVelToTarget.Y * totalVelToTarget.Y));
                totalVelToTarget = ai.Position2D - thisEntity.Position2D;
                float startDistanceToTarget = (float)Math.Sqrt((double)(totalVelToTarget.X * totalVelToTarget.X + totalVelToTarget.Y * totalVelToTarget.Y));

                // The score is (entity-to-target distance / ai.DistanceToTarget) * (AI-to-entity
                // distance / Range); for example 400 / 200 * (150 / 300) = 1.
                return distanceToTarget / ai.DistanceToTarget * (startDistanceToTarget / Range);
            }

            return 0f;
        }

        public override Ability Clone()
        {
            // Uses the private constructor, so the clone subscribes to OnBuffUnapply.
            return new GatherDeployed(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost,
                HullCost, MaxPayload, GlobalCooldown, ID, Range, Duration);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the handler added by the cloning constructor so a disposed instance stops
            // creating fields.
            EventManager.OnBuffUnapply -= OnBuffUnapply;
        }

        #endregion
    }
}
