/*
 * Launches a rocket world object tethered to its owner, and the owner can cut it loose later.
 * Activate spawns the rocket locally, while remote copies read the spawn UID from the activation
 * packet and reach the same entity. Both paths then call CreateField, which adds a looping sound,
 * the tether buffs (only at full duration), a field and a smoke trail. While the owner carries the
 * rocket-to-owner buff, a button release after a minimum time, or a random roll for AI owners,
 * kills the rocket. The Rocket field blocks a new launch until OnDeath clears it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases
{
    /// <summary>
    /// Rocket on a rope. Rocket can expire after a time.
    /// </summary>
    public class RocketOnARope : Ability
    {
        public const float Thrust = 11f;

        public float AttachDuration;
        public const float Scale = 40f;

        /// <summary>
        /// The minimum number of seconds after activation before a button release can detach the
        /// rocket.
        /// </summary>
        private const float MinTimeToDetonate = 1f;

        /// <summary>
        /// The base radius of the AI's enemy check, scaled by 1 + OneMinusPiloting.
        /// </summary>
        public const float Radius = 250f;
        public const float Damage = 300f;
        public const float Force = 400f;

        /// <summary>
        /// Set while a rocket exists; UniqueCanActivate refuses a new launch until OnDeath resets
        /// it to null.
        /// </summary>
        private WObject Rocket;
        /// <summary>
        /// Filled by ReadActivationPacket and used by ActivateRemote.
        /// </summary>
        private ushort SpawnUID;

        public RocketOnARope( string name, float cooldown, float energyCost, float heatCost, byte maxPayload, float attachDuration )
            : base( name, AbilityType.ProjectileAbility, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, maxPayload )
        {
            AttachDuration = attachDuration;
            IsRocketAbility = true;
        }

        private RocketOnARope( string name, float cooldown, float energyCost, float heatCost,
                              byte maxPayload, float attachDuration,
                              float globalCooldown, ushort ID )
            : base( name, AbilityType.ProjectileAbility, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, maxPayload, globalCooldown, ID )
        {
            AttachDuration = attachDuration;
            ActivationState = ButtonWrapperState.JustReleased;

            // Only the private constructor, which Clone uses, subscribes to events; Dispose
            // unsubscribes.
            EventSystem.EventManager.OnBuffUnapply += OnBuffUnapply;
            EventSystem.EventManager.OnDeath += OnDeath;
        }

        public override bool UniqueCanActivate()
        {
            return Rocket == null;
        }

        public override void Activate()
        {
            var owner = ClientManager.EByID[OwnerUID];

            // The rocket spawns at the activation position with zero velocity, facing
            // ActivationDirection, in the owner's faction.
            Rocket = ClientManager.CreateAndAddWObject(ActivationPosition, Vector2.Zero,
                WObjectData.RocketOnRope, OwnerUID, owner.Faction.Type, true, ActivationDirection);
            
            // A ratio of 1 marks the full duration, so CreateField also applies the tether buffs.
            CreateField(Rocket, Vector2.Zero, 1);

            base.Activate();
        }

        public override void ActivateRemote( float latency )
        {
            // This depends on ReadActivationPacket having already set SpawnUID.
            Entity spawn = ClientManager.EByID[SpawnUID];
            CreateField(spawn, Vector2.Zero, 1);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // Stores the target as the rocket, so remote copies track the same entity as the local
            // one.
            Rocket = target as WObject;
            AudioManager.PlaySmartSound3D(SBType.Loop, "rocketOnARopeLoop", Rocket);

            // only apply buffs if this is the full duration
            if (durationLeftRatio == 1)
            {            
                // apply buffs for velocity smoothing and lookup/targeting
                float accurateLatency = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
                BuffManager.BeginPackage();
                // G_Rocket goes from the owner onto the rocket and G_RocketToOwner from the rocket
                // onto the owner. Both are predicted forward from ActivationPosition by the
                // measured latency.
                BuffManager.G_Rocket.Apply(OwnerUID, Rocket.UID, AttachDuration, 0, 0).OnApplyPrediction(ActivationPosition, OwnerUID, accurateLatency);
                BuffManager.G_RocketToOwner.Apply(Rocket.UID, OwnerUID, AttachDuration, 0, 0).OnApplyPrediction(ActivationPosition, OwnerUID, accurateLatency);
                BuffManager.EndPackage();

                BuffManager.RocketOnARopeBoost.Apply(Rocket.UID, Rocket.UID, AttachDuration, 0, 0).OnApplyPrediction(ActivationPosition, OwnerUID, accurateLatency);
            }

            // The field lasts ratio × AttachDuration (0.5 × 4 s = 2 s), and its radius matches the
            // rocket's bounding sphere.
            ClientManager.ActiveFields.AddLast( new Field(FieldType.Null, 
                                                            true, false, 
                                                            OwnerUID, 
                                                            ID,
                                                            durationLeftRatio * AttachDuration,
                                                            Rocket.BoundingSphere.Radius,
                                                            1,
                                                            Rocket) );


            Color smokeColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // The smoke trail lasts as long as the field, uses the owner's faction tint and
            // randomizes most shape values with LerpRand.
            VStreamBatch.AddEmitter(AttachDuration * durationLeftRatio, 0.5f.LerpRand(0.575f), "smokeThick", BlendType.Alpha, Rocket,
                smokeColor, smokeColor, 0, VStreamData.Smoke, 0.2f, 8f.LerpRand(10), 8f.LerpRand(10), 0.125f.LerpRand(0.175f), 450f.LerpRand(500), 10f.LerpRand(25f), -1, 1, -0.1f, 0.1f, 0.5f, 0.3f.LerpRand(0.35f), 2, 1.2f);

        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Detaching is only considered while the owner still carries the rocket-to-owner buff.
            if (owner.GetNumberOfBuffsByID(BuffManager.G_RocketToOwner.ID) > 0)
            {
                if (Button != null)
                {
                    // For a human owner, detaching needs at least MinTimeToDetonate seconds since
                    // activation and a release this frame.
                    if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= MinTimeToDetonate && Button.State == ButtonWrapperState.JustReleased)
                    {
                        DetachRocket();
                        CooldownRemaining = Math.Max(CooldownRemaining, 1 / 30f);
                    }
                }
                else if (owner is AIShip && (owner as AIShip).TargetPredictionIntervalElapsedThisFrame == 1 && ClientManager.EByID.ContainsKey(owner.TargetUID) && Rocket != null)
                {
                    AIShip ai = owner as AIShip;
                    // Gathers enemies around the rocket: with OneMinusPiloting 0.2 the radius is
                    // 250 × 1.2 = 300.
                    ClientManager.GetEnemyCircleCollisions(this, Rocket.Position2D, Radius * (1 + ai.OneMinusPiloting), false, true);
                    FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
                    // With n enemies, the rocket detaches when rand^n < 0.25. That is never for n
                    // = 0, a 25% chance for n = 1, 50% for n = 2 and about 63% for n = 3.
                    if (Math.Pow( ClientManager.Rand.NextDouble(), HitEnemyEntityUIDs.Count ) < 0.25)
                    {
                        DetachRocket();
                    }
                    // Cleared so the next check starts with an empty list.
                    HitEnemyEntityUIDs.Clear();
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        private void DetachRocket()
        {
            if (Rocket != null)
            {
                // Rocket is not reset here; OnDeath resets it when the rocket dies.
                Rocket.Kill(false);
            }
        }

        private void OnBuffUnapply(CydeTia.Gameplay.Buffs.BaseTypes.Buff buff)
        {
            // Removal of the owner's G_Rocket buff also cuts the rocket loose.
            if (buff.OwnerUID == OwnerUID && buff.ID == BuffManager.G_Rocket.ID)
            {
                DetachRocket();
            }
        }

        public bool OnDeath(Gameplay.Entities.Entity dead, Gameplay.Entities.Entity killer)
        {
            if (dead == Rocket)
            {
                Rocket = null;
            }

            // Always returns false.
            return false;
        }

        public override void WriteUniqueActivationData()
        {
            // The write order here (UID, position, time) must match the read order in
            // ReadActivationPacket.
            NetManager.Writer.Write(Rocket.UID);
            WriteActivationPosition();
            WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            SpawnUID = NetManager.Reader.ReadUInt16();
            ReadActivationPosition();
            ReadActivationTime();   
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // dont use if target is null or we dont have LOS
            if (ai.TargetUID == 0)
            {
                return 0;
            }
            if (Rocket == null)
            {
                if (ai.HasMovementLOS)
                {
                    float rocketSpeed = WObjectData.RocketOnRope.MaxSpeed;
                    // For example, a max speed of 10 × 30 × 2 s gives 600.
                    float maxDist = rocketSpeed * 30 * AttachDuration;

                    // Facing stays signed through dot·|dot| and is weighted by the square-rooted
                    // share of the range: dot 0.8 at distance 150 of 600 gives 0.64 × 0.5 = 0.32.
                    return ai.FaceDirectionDotToMoveTarget*Math.Abs(ai.FaceDirectionDotToMoveTarget)*(float)Math.Sqrt(Math.Min(1, ai.DistanceToMoveTarget/maxDist));
                }
            }
            else
            {
                // With a rocket already out, the score rises as the owner's velocity points away
                // from the move target: a dot of −0.25 gives √0.25 × 2.15 ≈ 1.075.
                return (float)Math.Sqrt(Math.Max(0, -ai.VelocityDotToMoveTarget))*2.15f;
            }

            return 0;
        }

        public override Ability Clone()
        {
            // The private constructor carries over GlobalCooldown and ID and subscribes the clone
            // to events.
            return new RocketOnARope(Name, Cooldown, EnergyCost, HeatCost, MaxPayload, AttachDuration, GlobalCooldown, ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            EventSystem.EventManager.OnBuffUnapply -= OnBuffUnapply;
            EventSystem.EventManager.OnDeath -= OnDeath;
        }
    }
}
