using System;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases
{
    /// <summary>
    /// Tethers a heavy ball to the owner; when the tether buff ends, the tethered target gets Doom
    /// for PostAttachLife seconds.
    /// </summary>
    public class VaultFlail : Ability
    {
        public const float Scale = 80;
        private const float MinTimeToDetach = 1.0f; //1s min time before we can detach
        private const float InitialSpeed = -8.0f;
        private const float DamagePerInertia = 0.0125f;

        public float AttachDuration;
        public float PostAttachLife;
        Vector2 ActivationVelocity;

        WObject Vault = null;
        ushort SpawnUID; //only used remotely

        public VaultFlail(string name, float cooldown, float energyCost, float heatCost, float attachDuration, float postAttachLife)
            : base(name, AbilityType.Special, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0)
        {
            this.AttachDuration = attachDuration;
            this.PostAttachLife = postAttachLife;
        }

        /// <summary>
        /// Only clones from this constructor subscribe to the global events, so the public template
        /// never reacts to buffs or deaths; Dispose must unsubscribe.
        /// </summary>
        private VaultFlail(string name, float cooldown, float energyCost, float heatCost, float attachDuration, float postAttachLife, float globalCooldown, ushort id)
            : base(name, AbilityType.Special, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0, globalCooldown, id)
        {
            this.AttachDuration = attachDuration;
            this.PostAttachLife = postAttachLife;
            // Every VaultFlail hears every unapply, so OnBuffUnapply filters by owner and buff ID.
            EventManager.OnBuffUnapply += OnBuffUnapply; //just listen globally
            EventManager.OnDeath += OnDeath;
        }

        public override bool UniqueCanActivate()
        {
            // Vault is cleared only by OnDeath, so a new ball cannot be launched while the
            // previous one is alive.
            return Vault == null; //Can only spam when missing
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];
            // InitialSpeed is negative, so the ball leaves backwards relative to facing, on top of
            // the ship's own velocity.
            ActivationVelocity = owner.Velocity2D + owner.SimulationState.FaceDirection * InitialSpeed;
            Vault = ClientManager.CreateAndAddWObject(this.ActivationPosition, ActivationVelocity, WObjectData.Vault, OwnerUID, owner.Faction.Type, true);
            CreateField(Vault, Vector2.Zero, 1);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote clients do not spawn the ball; they look up the object whose UID came in the
            // activation packet, so that object must already exist locally.
            Vault = ClientManager.EByID[SpawnUID] as WObject;
            Vault.ApplyAbruptImpulse(this, this.NetworkActivationTime, this.OwnerUID, ActivationVelocity, null, 1, 0, this.ActivationPosition);
            CreateField(Vault, Vector2.Zero, 1);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0f)
        {
            //Field creation
            Vault = target as WObject;

            Vault.AttachedModel.EmissiveTint = Vault.Faction.BrightTintV4;

            // The core/path obstacle blocks enemies, while the second one only stops friendly
            // projectiles and lasers; its result is not kept.
            Vault.Obstacle = ClientManager.AddObstacle(new O_Billiard(Vault, Vault.BoundingSphere.Radius, Vault.Statistics.Mass.Max, Vault.Data.MaterialType), FactionManager.FactionEnemies[Vault.Faction.Type], true, ObstructType.Movement, ObstructType.Pathfinding) as O_Billiard;
            ClientManager.AddObstacle(new O_Billiard(Vault, Vault.BoundingSphere.Radius, Vault.Statistics.Mass.Max, Vault.Data.MaterialType), FactionManager.FactionFriends[Vault.Faction.Type], true, ObstructType.Projectile, ObstructType.Laser); 
            AudioManager.PlaySmartSound3D(SBType.Loop, "vault", Vault);
            // Only a full-life creation applies the tether buffs; a partial ratio means a late or
            // resumed field, where the buffs are skipped.
            if (durationLeftRatio == 1) //Only applies buffs if we're dealing with the full life remaining
            {
                float actTime = NetManager.GetAccurateLatency(OwnerUID, this.NetworkActivationTime);

                //do the buff
                BuffManager.BeginPackage();
                BuffManager.G_Vault.Apply(OwnerUID, Vault.UID, AttachDuration, 0, 0).OnApplyPrediction(this.ActivationPosition, OwnerUID, actTime);
                BuffManager.G_VaultToOwner.Apply(Vault.UID, OwnerUID, AttachDuration, 0, 0).OnApplyPrediction(this.ActivationPosition, OwnerUID, actTime);
                BuffManager.EndPackage();
            }
            // Field life covers both phases, scaled by remaining ratio; e.g. attach 4s,
            // post-attach 3s, ratio 0.5 gives 3.5s.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, ID, durationLeftRatio * (AttachDuration + PostAttachLife), Vault.BoundingSphere.Radius, 1, Vault, null, null, null, Color.White, "", new FieldEffect[]{
                new InertiaDamageFieldEffect(Vault, DamagePerInertia, OwnerUID, ID, 0)}));
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];
            if (owner.GetNumberOfBuffsByID(BuffManager.G_VaultToOwner.ID) > 0) //Periodic checks while vaulting
            {
                if (Button != null) 
                {
                    // Requires MinTimeToDetach since activation and a release edge, so the press
                    // that fired the ball cannot release it instantly.
                    if (ClientManager.TotalElapsedGameTimeSeconds - this.ActivationTime >= MinTimeToDetach && Button.State == ButtonWrapperState.JustReleased) //Can only detach after a small time to give attach time to register
                    {
                        DetachVault();
                    }
                }
                else if (owner is AIShip && (owner as AIShip).TargetPredictionIntervalElapsedThisFrame == 1 && ClientManager.EByID.ContainsKey(owner.TargetUID)) //Only use prediction intervals to reduce costs
                {
                    if (Vault != null)
                    {
                        AIShip ai = owner as AIShip;
                        //This code basically calculates time to collision with the vault, then using that as a scaling multiplier for the standard vault use options
                        Entity target = ClientManager.EByID[owner.TargetUID];
                        float timeToBricabracCollide = MathUtil.CalculateTimeToBallCollision(Vault.Position2D, Vault.Velocity2D, Scale, target.Position2D, new Vector2(target.SimulationState.Velocity.X, target.SimulationState.Velocity.Z), target.BoundingSphere.Radius);
                        if (timeToBricabracCollide > 0)
                        {
                            // The first factor falls to 0 once collision time reaches
                            // PostAttachLife times the ideal framerate, and the cubic makes near
                            // collisions dominate; elapsed attach time and relative speed push
                            // toward an earlier release.
                            timeToBricabracCollide = (float)Math.Max(1 - Math.Pow(timeToBricabracCollide / (PostAttachLife * ClientManager.RefreshRate), 3), 0) *    //Time to collide: The closer to collision, the more often to use
                                (float)Math.Pow(Cooldown, 0.35) *                                                                                   //Cooldown: less applications of doom occur if larger cooldown - so we should use it more often
                                (float)Math.Pow((ClientManager.TotalElapsedGameTimeSeconds - this.ActivationTime) / AttachDuration, 0.25) *
                                ((Vault.Velocity2D - new Vector2(target.SimulationState.Velocity.X, target.SimulationState.Velocity.Z)).Length() * 0.075f) * //We don't use doom so hard if the games are static so the doom wears off for longer.
                                ai.ManueverResponseMultiplier();
                            // The product must exceed 1 to release, so raising this threshold
                            // makes AI release less often.
                            if (timeToBricabracCollide > 1) //This value is determined experimentaly to be good in FFA - we just hope that the shot lands and doesn't break the target off the brick ring. Lower values result in less doom usage in FFA.
                            {
                                DetachVault();
                            }
                        }
                    }
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        private void DetachVault()
        {
            if (Vault != null)
            {
                // Removing the tether buff on the ball raises OnBuffUnapply, which applies Doom
                // and clears the owner's buff.
                Vault.RemoveDebuffsByID(BuffManager.G_Vault.ID, 99999);
            }
            // Only the owning client broadcasts; remote receivers call DetachVault from
            // ReadUpdatePacket without resending.
            if (ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                WriteUpdatePacket(); //safe to call even if the vault is dead
            }
        }

        private void OnBuffUnapply(Buff buff)
        {
            if (buff.OwnerUID == this.OwnerUID && buff.ID == BuffManager.G_Vault.ID)
            {
                //spawn (fake) debuff
                Vector2 source = ClientManager.EByID[this.OwnerUID].Position2D;
                Vector2 target = ClientManager.EByID[buff.EffectedEntityUID].Position2D;
                // Doom is applied by the target to itself, with PostAttachLife as its length.
                BuffManager.Doom.Apply(buff.EffectedEntityUID, buff.EffectedEntityUID, PostAttachLife); //make them doom'd
                AudioManager.PlaySoundOnRay(SBType.Ability, "vaultRelease", source, target);

                ClientManager.EByID[this.OwnerUID].RemoveBuffsByID(BuffManager.G_VaultToOwner.ID); //clear self-owned effect
                ParticleCreator.Burst(source, target - source, BurstDataManager.L_RostrumRectCollision, Color.Aquamarine, 8, 1, 1, (target - source).Length() * 0.00125f);
            }
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            if (dead == Vault)
            {
                Vault = null;
            }
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Field order must match ReadActivationPacket: UID, half-precision velocity, position,
        /// time.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write(Vault.UID);
            NetManager.WriteAsHalfVector2(this.ActivationVelocity);
            this.WriteActivationPosition();
            this.WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            this.SpawnUID = NetManager.Reader.ReadUInt16();
            this.ActivationVelocity = NetManager.ReadHalfVector2();
            this.ReadActivationPosition();
            this.ReadActivationTime();
        }

        public override void ReadUpdatePacket(float latency)
        {
            DetachVault();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID == 0)
            {
                return 0; //Never activate without a target
            }
            else
            {
                //This code basically calculates time to collision with the vault, then using that as a scaling multiplier for the standard vault use options
                Entity target = ClientManager.EByID[ai.TargetUID];
                // Mirrors Activate's launch velocity so the prediction uses the ball's starting
                // path from the AI ship.
                float timeToBricabracCollide = MathUtil.CalculateTimeToBallCollision(ai.Position2D, new Vector2(ai.SimulationState.Velocity.X + ai.SimulationState.FaceDirection.X * InitialSpeed, ai.SimulationState.Velocity.Z + ai.SimulationState.FaceDirection.Y * InitialSpeed), Scale, target.Position2D, new Vector2(target.SimulationState.Velocity.X, target.SimulationState.Velocity.Z), target.BoundingSphere.Radius);
                if (timeToBricabracCollide > 0)
                {
                    return (float)Math.Max(1 - Math.Pow(timeToBricabracCollide / (PostAttachLife * ClientManager.RefreshRate), 3), 0) *    //Time to collide: The closer to collision, the more often to use
                        (float)Math.Pow(Cooldown, 0.35) *                                                                                   //Cooldown: less applications of doom occur if larger cooldown - so we should use it more often
                        ai.ManueverResponseMultiplier();
                    //Don't have to use huge factor because the attach on the bricabrac will affect the chances of this thing being used
                }
                else
                {
                    return 0;
                }
            }
        }

        public override Ability Clone()
        {
            return new VaultFlail(this.Name, this.Cooldown, this.EnergyCost, this.HeatCost, this.AttachDuration, this.PostAttachLife, this.GlobalCooldown, this.ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            EventManager.OnBuffUnapply -= OnBuffUnapply;
            EventManager.OnDeath -= OnDeath;
        }
    }
}
