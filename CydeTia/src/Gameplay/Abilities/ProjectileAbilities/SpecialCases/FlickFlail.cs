/*
 * Implements a two-stage flail ability. The first activation spawns a Spike world object that
 * travels with the owner's velocity plus a launch speed. The spike gets obstacles, linking buffs,
 * a Doom buff and an inertia damage field. While the spike exists, each further activation flicks
 * it with an impulse. UniqueCanActivate picks the stage from whether Spike is set. The result,
 * IsCreateActivate, is the first value written to the activation packet, and remote clients read
 * it to take the same branch. The spike's life is tracked through events: its death clears Spike
 * and restarts the full cooldown, and removing its G_Spike buff kills it. The private constructor
 * used by Clone subscribes those events, and Dispose removes them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases
{
    public class FlickFlail : Ability
    {

        #region Constant Fields

        public const float Scale = 45f;
        /// <summary>
        /// Speed added at launch and applied on every flick.
        /// </summary>
        private const float Speed = 12f;
        /// <summary>
        /// Short cooldown between flicks, scaled by the owner's cooldown multiplier. The full
        /// Cooldown applies only after the spike dies.
        /// </summary>
        private const float FlickCooldown = .75f;//seconds
        /// <summary>
        /// Passed to the spike's InertiaDamageFieldEffect.
        /// </summary>
        private const float DamagePerInertia = .016666f;

        #endregion

        #region Fields

        /// <summary>
        /// Base duration of the spike's buffs and its field.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Spawn velocity of the spike, sent over the network as a half-precision vector.
        /// </summary>
        private Vector2 ActivationVelocity;
        /// <summary>
        /// True when this activation spawns a spike, false when it flicks one. It is set by
        /// UniqueCanActivate locally and by ReadActivationPacket remotely.
        /// </summary>
        private bool IsCreateActivate;
        /// <summary>
        /// UID of the spawned spike, read from the packet so remote clients can find it.
        /// </summary>
        private ushort SpawnUID;
        /// <summary>
        /// The live spike, or null when none exists.
        /// </summary>
        private Entity Spike;

        #endregion

        #region Constructors

        /// <summary>
        /// Type, alignment and the zero shield, hull and payload costs are fixed for this ability.
        /// </summary>
        public FlickFlail(string name, float cooldown, float energyCost, float heatCost, float duration)
            : base(name, AbilityType.BindlooseProjectile, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0)
        {
            Duration = duration;
        }

        private FlickFlail(string name, float cooldown, float energyCost, float heatCost, float duration, float globalCooldown, ushort id)
            : base(name, AbilityType.BindlooseProjectile, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0, globalCooldown, id)
        {
            Duration = duration;

            // Both handlers rely on Spike: death resets the ability, and unapplying the buff kills
            // the spike.
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnBuffUnapply += new BuffEvent(OnBuffUnapply);
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Never blocks activation. It only records which stage the next Activate runs.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            if (Spike != null)
            {
                IsCreateActivate = false;
            }
            else
            {
                IsCreateActivate = true;
            }
            return true;
        }


        /// <summary>
        /// Called by the local client after an ability has been pressed.
        /// </summary>
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            if (IsCreateActivate)
            {
                // E.g. owner velocity (3,0) with direction (0,1) gives a spawn velocity of (3,12).
                ActivationVelocity = owner.Velocity2D + ActivationDirection * Speed;
                Spike = ClientManager.CreateAndAddWObject(ActivationPosition, ActivationVelocity, CydeTia.Gameplay.Entities.Ships.WObjectData.Spike, OwnerUID, owner.Faction.Type, true, null);
                // Ratio 1 marks a fresh spike, so CreateField also applies the buffs.
                CreateField(Spike, Vector2.Zero, 1, 1);
                // E.g. a cooldown multiplier of .8 gives .75 * .8 = .6 seconds before the first
                // flick.
                CooldownRemaining = FlickCooldown * owner.Statistics.CooldownMultiplier.Max;

                // Position is replaced with the spike's actual position before the packet is
                // written.
                ActivationPosition = Spike.Position2D;
            }
            else
            {
                DoFlickLogic();
            }

            WriteActivationPacket();
        }

        /// <summary>
        /// Called by any client after RED has occurred.
        /// </summary>
        /// <param name="latency">The amount of ms that has occurred since the activation event at the start of this ability.</param>
        public override void ActivateRemote(float latency)
        {
            if (IsCreateActivate)
            {
                // The spike is looked up by the UID from the packet, so it must already exist in
                // EByID. The networked velocity is then applied as an impulse.
                Spike = ClientManager.EByID[SpawnUID];
                Spike.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ActivationVelocity, null, 1, 0, ActivationPosition);

                CreateField(Spike, Vector2.Zero, 1, 1);
            }
            else
            {
                DoFlickLogic();
            }
        }

        /// <summary>
        /// Sets up a spike: tint, obstacles, loop sound, buffs and damage field. It also assigns
        /// Spike, so every path that creates the field leaves the ability tracking this object.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            WObject w = target as WObject;
            Spike = w;

            //Materials
            w.AttachedModel.EmissiveTint = w.Faction.BrightTintV4;

            // Against enemies, the spike blocks movement and pathfinding, and this obstacle is
            // stored on the object.
            w.Obstacle = ClientManager.AddObstacle(new O_Billiard(w, w.BoundingSphere.Radius, w.Statistics.Mass.Max, w.Data.MaterialType),
                FactionManager.FactionEnemies[w.Faction.Type],
                true, new ObstructType[] { ObstructType.Movement, ObstructType.Pathfinding }) as O_Billiard;
            // A second obstacle for friendly factions blocks only projectiles and lasers.
            ClientManager.AddObstacle(new O_Billiard(w, w.BoundingSphere.Radius, w.Statistics.Mass.Max, w.Data.MaterialType),
                FactionManager.FactionFriends[w.Faction.Type],
                true, new ObstructType[] { ObstructType.Projectile, ObstructType.Laser });


            AudioManager.PlaySmartSound3D(SBType.Loop, "spikeFlailLoop", w, 1);
            
            // Buffs are applied only for a fresh spike (ratio 1), not when a field is rebuilt
            // partway through its life.
            if (durationLeftRatio == 1)
            {
                // Estimated latency is subtracted so buffs end in step across clients, e.g.
                // Duration 8 with .1 latency gives 7.9 seconds.
                float _duration = Duration - EstimatedLatency;
                // The two linking buffs between owner and spike are applied together inside one
                // package.
                BuffManager.BeginPackage();
                BuffManager.G_Spike.Apply(OwnerUID, w.UID, _duration, 0, 0);
                BuffManager.G_SpikeToOwner.Apply(w.UID, OwnerUID, _duration, 0, 0);
                BuffManager.EndPackage();

                // Doom is applied from the spike to itself with the same duration.
                BuffManager.Doom.Apply(w.UID, w.UID, _duration, 0, 0);
                AudioManager.PlaySmartSound3D(SBType.Ability, "spikeFlailFlick", w, 1);
            }


            FieldEffect[] effects = new FieldEffect[] {
                    new InertiaDamageFieldEffect(w, DamagePerInertia, OwnerUID, ID, 0, 1, 0, false)
                };

            // Field lifetime is the remaining share of Duration, e.g. ratio .5 with Duration 8
            // lasts 4 seconds. Its radius is the spike's bounding radius.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, this.ID, durationLeftRatio * Duration, w.BoundingSphere.Radius, 1, w, null, null, null, Color.White, "", effects));
        }

        /// <summary>
        /// Flicks the current spike, if any, along ActivationDirection at Speed. It resets the
        /// short cooldown and draws a line from spike to owner that lasts that cooldown.
        /// </summary>
        private void DoFlickLogic()
        {
            if (Spike != null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                if (owner.IsLocal == 1)
                {
                    // Only the local owner takes the spike's current position. Remote clients keep
                    // the position read from the packet.
                    ActivationPosition = Spike.Position2D;
                }

                Spike.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(ActivationDirection.X * Speed, ActivationDirection.Y * Speed), null, 1, 0, ActivationPosition);

                AudioManager.PlaySmartSound3D(SBType.Ability, "spikeFlailFlick", Spike, 1);
                CooldownRemaining = FlickCooldown * owner.Statistics.CooldownMultiplier.Max;
                LineBatch.AddAttachedLine(Spike, owner, 10, CooldownRemaining, new Color(255, 40, 25), LineDataManager.ElectricFlail, 1, 1, 0);
            }
        }

        /// <summary>
        /// Runs for every death. It reacts only when the dead entity is the spike, and always
        /// returns false.
        /// </summary>
        public bool OnDeath(Entity dead, Entity killer)
        {
            if (dead == Spike)
            {
                CooldownRemaining = Cooldown;
                Spike = null;
            }

            return false;
        }

        public void OnBuffUnapply(Buff buff)
        {
            // The spike is killed only when the G_Spike buff on this spike is removed. The
            // resulting death then clears Spike through OnDeath.
            if (Spike != null && buff.ID == BuffManager.G_Spike.ID && buff.EffectedEntityUID == Spike.UID)
            {
                Spike.Kill(false);
            }
        }

        public override void WriteUniqueActivationData()
        {
            //Write packet
            NetManager.Writer.Write(IsCreateActivate);

            if (IsCreateActivate)
            {
                // Spike UID, read back with ReadUInt16.
                NetManager.Writer.Write(Spike.UID);
                NetManager.WriteAsHalfVector2(ActivationVelocity);
                WriteActivationPosition();
                WriteActivationTime();
            }
            else
            {
                WriteActivationPosition();
                WriteActivationTime();
                NetManager.Writer.Write(ActivationDirection);
            }
        }

        public override void ReadActivationPacket()
        {
            IsCreateActivate = NetManager.Reader.ReadBoolean();

            if (IsCreateActivate)
            {
                SpawnUID = NetManager.Reader.ReadUInt16();
                ActivationVelocity = NetManager.ReadHalfVector2();
                ReadActivationPosition();
                ReadActivationTime();
            }
            else
            {
                ReadActivationPosition();
                ReadActivationTime();
                ActivationDirection = NetManager.Reader.ReadVector2();
            }
        }

        /// <summary>
        /// Scores the AI's desire to act, and sets ActivationDirection. Distance and aim are
        /// measured from the spike when one exists, otherwise from the ship to its simulated
        /// target.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];
                float dist;
                Vector2 activeV;
                if (Spike != null)
                {
                    activeV = target.Position2D - Spike.Position2D;
                    // Epsilon keeps the division nonzero when the spike sits on the target.
                    dist = (float)Math.Sqrt(activeV.X * activeV.X + activeV.Y * activeV.Y) + MathUtil.Epsilon;
                    activeV.X /= dist;
                    activeV.Y /= dist;
                }
                else
                {
                    dist = ai.DistanceToSimulatedTarget;
                    activeV = ai.NormalizedVectorToSimulatedTarget;
                }

                float closest = 750;
                // Random aim error within ±0.75π, scaled by OneMinusPiloting; a value of 0 gives a
                // perfect aim.
                float angle = MathHelper.Lerp(-(float)Math.PI * .75f, (float)Math.PI * .75f, (float)ClientManager.Rand.NextDouble()) * ai.OneMinusPiloting;
                float cos = (float)Math.Cos(angle);
                float sin = (float)Math.Sin(angle);
                // Standard 2D rotation of the aim vector by that angle.
                ActivationDirection.X = activeV.X * cos - activeV.Y * sin;
                ActivationDirection.Y = activeV.X * sin + activeV.Y * cos;

                // Smoothstep on dist/750 gives the desire to fire. Distance 0 gives 1, 375 gives
                // 0.5, and 750 gives 0. Beyond 750 the ratio is held at 1 so the score stays
                // 0.
                float ratio = Math.Min(dist / closest, 1f);
                ratio = ((3 - 2 * ratio) * ratio * ratio);
                return 1 - ratio;
            }
            else
            {
                return 0;
            }
        }

        public override Ability Clone()
        {
            // Goes through the private constructor, so every clone subscribes to the death and
            // buff events.
            return new FlickFlail(Name, Cooldown, EnergyCost, HeatCost, Duration, GlobalCooldown, ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removing a newly built delegate works because delegates compare equal by target and
            // method.
            EventManager.OnDeath -= new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnBuffUnapply -= new BuffEvent(OnBuffUnapply);
        }

        #endregion
    }
}
