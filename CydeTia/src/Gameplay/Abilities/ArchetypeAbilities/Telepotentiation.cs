/*
 * Implements a delayed teleport. Activation sets a travel velocity from the owner's current motion
 * plus a push along the chosen direction, cuts that path at the first teleport obstruction, and
 * places a Field at the end point it can reach. A moving after-image crosses from the start to
 * that point while DoAfterImageLogic drops static copies along its path. When the Field runs out,
 * the local owner moves the ship there and sends the destination, and remote copies apply it in
 * ReadUpdatePacket. Field and Image stay set for the whole pending teleport and are cleared
 * together on arrival or owner death.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.PostProcessing;
using CydeTia.GUI;
using CydeTia.Interfaces;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class Telepotentiation : Ability
    {
        #region Data
        #region Settable Fields

        /// <summary>
        /// Radius is the distance the directional push alone covers over the wait; Duration is the
        /// wait in seconds before the ship arrives.
        /// </summary>
        public float Radius, Duration;

        #endregion Settable Fields
        #region Unsettable Fields

        /// <summary>
        /// The same object is added to ClientManager.ActiveFields, and its DurationLeft is the
        /// countdown that CommonUpdate watches.
        /// </summary>
        public Field Field;
        public GameModelAfterImage Image;
        public float ImageTickInterval = 0.05f;
        /// <summary>
        /// Distance per sixtieth of a second, the unit implied by the Duration * 60 factors it is
        /// used with.
        /// </summary>
        private Vector2 ActivationVelocity;
        private float Speed, Rotation;
        private float ElapsedTickInterval;

        #endregion Unsettable Fields
        #endregion Data

        public Telepotentiation(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost,
            float heatCost, float shieldCost, float hullCost, byte payload, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Duration = duration;

            IsMovementAbility = true;
        }

        protected Telepotentiation(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload, float globalCooldown, ushort id, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown,
                id)
        {
            Radius = radius;
            Duration = duration;

            // Push speed per sixtieth of a second: Radius 600 and Duration 0.5 give 600 / 30 = 20,
            // so the push alone covers Radius by landing. Clone goes through this constructor.
            Speed = Radius / (Duration * 60.0f);
        }

        #region Utility

        public override bool UniqueCanActivate()
        {
            // A live Field means the last teleport has not landed, so activation is refused. The
            // error's progress is the elapsed share of the wait (0.2 s into 0.5 s gives 0.4), or 1
            // once the Field is cleared.
            if (Field != null)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () =>
                    {
                        return Field != null ? ((Field.Duration - Field.DurationLeft) / Field.Duration) : 1.0f;
                    });
                return false;
            }
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1.0f;
            }

            Entity owner = ClientManager.EByID[OwnerUID];
            // Owner momentum is added to the push, so a ship already moving sideways lands off the
            // aimed line. This exact vector is sent in the activation packet so remote copies
            // trace the same path.
            ActivationVelocity = owner.VelocityDirection * owner.VelocityMagnitude +
                                 ActivationDirection * Speed;

            base.Activate();
            CommonActivationLogic();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivationLogic();
        }

        private void CommonActivationLogic()
        {
            CreateField(null, ActivationPosition, 1 - ((float)(EstimatedLatency) / Duration));
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio,
            float radius = 1)
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Casts along the full projected path, ActivationVelocity over Duration * 60 steps,
            // with the owner's radius; dist is how far the ship gets before a teleport
            // obstruction.
            float dist = ClientManager.CheckLineOfSightDistance(owner.Faction.Type, position, owner.BoundingSphere.Radius,
                position + ActivationVelocity * Duration * 60.0f,
                ObstructType.Teleport, OwnerUID);

            Vector2 dir = Vector2.Normalize(ActivationVelocity);
            // The after-image covers only the cut distance in the same time: a 600-unit path
            // blocked at 400 with Duration 0.5 gives 400 / 30 ≈ 13.3 per step instead of 20.
            float spdAfterDist = dist / (Duration * 60.0f);

            Field = new Field(FieldType.Null, false, false, OwnerUID, ID, Duration,
                owner.BoundingSphere.Radius * 1.5f, 0, position + dir * dist,
                new Cone(0.5f, ConeDataManager.Wave), null, null, Color.White, "",
                new FieldEffect[0]);

            ClientManager.ActiveFields.AddLast(Field);

            Rotation = owner.DisplayState.Rotation;

            Image = TransperencyAndDistortionManager.Instance.AddAfterImage(owner.GetGameModel(),
                new Vector3(ActivationPosition.X, 0, ActivationPosition.Y),
                new Vector3(0, owner.DisplayState.Rotation, 0),
                new Vector3(dir.X * spdAfterDist, 0, dir.Y * spdAfterDist),
                Duration, 0.25f, false);

            ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, Duration,
                TempEmitterDataManager.Friction,
                Color.White,
                Image, owner.BoundingSphere.Radius * 0.5f, 2);
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, Duration,
                TempEmitterDataManager.PowerUp,
                owner.Faction.BrightTint,
                Field, owner.BoundingSphere.Radius);

            AudioManager.PlaySmartSound3D(SBType.Ability, "telepotentiator1", Image, 1.0f);
        }

        private void DoTeleportLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            owner.SimulationState.Position.X = ActivationPosition.X;
            owner.SimulationState.Position.Z = ActivationPosition.Y;
            owner.ResolveTeleport();

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortSphere,
                Color.White,
                owner.BoundingSphere.Radius);

            AudioManager.PlaySmartSound3D(SBType.Ability, "telepotentiator2", owner, 1.0f);

            // Clearing both stops the trail in DoAfterImageLogic and lets UniqueCanActivate allow
            // the next use.
            Field = null;
            Image = null;

            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

            // Only the owner's own machine strips grapple buffs and debuffs, inside a synched
            // unapply bracket.
            if (owner.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();
                owner.RemoveBuffsByType(Buffs.Enums.BuffType.Grapple, int.MaxValue);
                owner.RemoveDebuffsByType(Buffs.Enums.BuffType.Grapple, int.MaxValue);
                BuffManager.EndSynchedUnapply();
            }
        }

        #endregion Utility
        #region Updates

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }

        private void DoAfterImageLogic()
        {
            if (Image != null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                // Leftover time carries over because it is subtracted, not reset; at most one copy
                // is made per update even if several intervals have passed.
                ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
                if (ElapsedTickInterval >= ImageTickInterval)
                {
                    TransperencyAndDistortionManager.Instance.AddAfterImage(
                        owner.GetGameModel(),
                        Image.Position, new Vector3(0, Rotation, 0), Vector3.Zero, 0.5f, 1, false);
                    ElapsedTickInterval -= ImageTickInterval;
                }
            }
        }

        private void CommonUpdate()
        {
            // Runs on every copy, but only the local owner teleports and sends the destination;
            // remote copies wait for ReadUpdatePacket, so each landing happens once.
            if (Field != null && Field.DurationLeft <= 0)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                if (owner.Live == 1)
                {
                    ActivationPosition = Field.Circle.Position;
                    if (owner.IsLocal == 1)
                    {
                        DoTeleportLogic();
                        WriteUpdatePacket();
                    }
                }
                else
                {
                    Field = null;
                    Image = null;
                }
            }

            DoAfterImageLogic();
        }

        #endregion Updates
        #region Network

        /// <summary>
        /// The start position and full velocity, both at half precision, let the remote CreateField
        /// trace the same path; ReadActivationPacket reads them in the same order.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ActivationVelocity = NetManager.ReadHalfVector2();
        }

        /// <summary>
        /// Update packets carry only the destination, and reading one performs the teleport.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();

            DoTeleportLogic();
        }

        #endregion Network
        #region AI

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // distRatio is the share of the teleport's reach needed to get to the move target,
            // capped at 1, and is 0 without teleport line of sight. With Speed 20, a closing speed
            // of 5 and Duration 0.5, the reach is 25 * 30 = 750, so a target 375 away gives 0.5.
            float distRatio = 0;
            if (ai.HasTeleportLOS)
                distRatio = Math.Min(ai.DistanceToMoveTarget / ((Speed + ai.VelocityDotToMoveTarget * ai.VelocityMagnitude) * Duration * 60f),
                    1);
            float avoidRatio = AIShip.DoGenericAvoidanceLogic(this, ai, Radius * 2.0f, false, false, false);

            // Aim at the move target when that beats the avoidance score; on a tie or otherwise,
            // pick a uniformly random direction and return the avoidance score.
            if (distRatio > avoidRatio)
            {
                ActivationDirection = ai.NormalizedVectorToMoveTarget;
                return distRatio;
            }
            else
            {
                double theta = MathHelper.TwoPi * ClientManager.Rand.NextDouble();
                ActivationDirection.X = (float)Math.Cos(theta);
                ActivationDirection.Y = (float)Math.Sin(theta);
                return avoidRatio;
            }
        }

        #endregion AI
        #region Memory

        public override Ability Clone()
        {
            return new Telepotentiation(Name, Type, Alignment, Cooldown,
                EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
                ID, Radius, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            Telepotentiation original = originalAbility as Telepotentiation;
            // A pending teleport's Field and Image move to the new instance so its landing still
            // fires.
            Field = original.Field;
            Image = original.Image;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }

        #endregion Memory
    }
}
