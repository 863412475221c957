/*
 * Launches a carrier node along the aim direction that drops a mine every TickInterval until its
 * lifetime ends. Activation creates the node and attaches two sprites to it. Each carrier has a
 * timer at the same index in ElapsedTickIntervals, and the two lists are pruned together. Drops
 * are timed only in the local update, and each drop sends an update packet with its position and
 * projectile ID; other clients create the matching mine in ReadUpdatePacket.
 */
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    using System;
    using System.Collections.Generic;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Projectiles;
    using CydeTia.Gameplay.Projectiles.Normal;
    using CydeTia.Graphics.ThreeDimensional;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using Microsoft.Xna.Framework;

    public class MineLayer : ProjectileAbility
    {
        /// <summary>
        /// Flash settings passed unchanged to every mine this ability creates.
        /// </summary>
        private static byte FlashSpeed = 10;
        private static float FlashRange = 0.5f;

        public float MineLayerSpeed;
        public float MineLayerLifetime;
        public float TickInterval;
        public int NumMines;
        public float Friction;
        public string LightAnimationName;
        
        /// <summary>
        /// Parallel lists: ElapsedTickIntervals[i] is the time banked toward the next drop of
        /// MineLayers[i].
        /// </summary>
        public List<IANode> MineLayers;
        public List<float> ElapsedTickIntervals;

        public MineLayer(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float mineLayerDistanceTraveled, float mineLayerLifetime, int numMines, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
             this.MineLayerLifetime = mineLayerLifetime;
             // Converts total travel distance into a speed per 1/60-second step: 600 units over 2
             // s gives 600 / 120 = 5. Clone passes this converted speed to the protected
             // constructor, which stores it as is.
             this.MineLayerSpeed = mineLayerDistanceTraveled / (mineLayerLifetime * 60f);
             this.SpeedCapOfProjectile = MineLayerSpeed;
             this.NumMines = numMines;
             // Spreads the mines evenly over the lifetime, e.g. 2 s and 4 mines give one drop
             // every 0.5 s. A NumMines of 0 gives an infinite interval under float division, so
             // nothing drops.
             this.TickInterval = mineLayerLifetime / NumMines;
             this.LightAnimationName = pLightName;
             this.Friction = friction;

             this.IsMineAbility = true;
        }

        /// <summary>
        /// Unlike the public constructor, creates the MineLayers and ElapsedTickIntervals lists;
        /// Clone uses this one.
        /// </summary>
        protected MineLayer(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float mineLayerSpeed, float mineLayerLifetime, int numMines, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            this.MineLayerLifetime = mineLayerLifetime;
            this.MineLayerSpeed = mineLayerSpeed;
            this.NumMines = numMines;
            this.TickInterval = mineLayerLifetime / NumMines;
            this.LightAnimationName = pLightName;
            this.Friction = friction;
            this.MineLayers = new List<IANode>();
            this.ElapsedTickIntervals = new List<float>();
        }

        public override bool UniqueCanActivate()
        {
            return true;
        }

        public override void Activate()
        {
            if (Button != null)
            {                
                // Aim comes from the button with Y negated; when there is no button, the existing
                // ActivationDirection is used.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1f;
            }
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Vector2 offset = new Vector2();
            Vector2 vel = new Vector2();

            // Latency compensation: the carrier starts where it would be after EstimatedLatency
            // seconds and lives that much less. With 0.1 s of latency and a speed of 5, it starts
            // 0.1 × 5 × 60 = 30 units ahead.
            float activeTime = MineLayerLifetime - this.EstimatedLatency;
            float EstimatedLatencyDistanceTraveled = this.EstimatedLatency * MineLayerSpeed * 60f;
            
            offset.X = this.ActivationPosition.X + this.ActivationDirection.X * EstimatedLatencyDistanceTraveled;
            offset.Y = this.ActivationPosition.Y + this.ActivationDirection.Y * EstimatedLatencyDistanceTraveled;

            vel.X = this.ActivationDirection.X * MineLayerSpeed;
            vel.Y = this.ActivationDirection.Y * MineLayerSpeed;

            // Both sprites attach to this node and face the aim angle, taken from Atan2 with Y
            // negated. The sprites get the full MineLayerLifetime, while the node gets activeTime.
            IANode attachment = ClientManager.AddIANode(offset, vel, Vector2.Zero, 1, activeTime);
            
            ClientManager.AddAnimatedSprite("mineLayer_c", AnimationType.Loop,
                CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Alpha, Color.White, 255,
                ref TDManager.AlphaRotationZero, 0.25f,
                ref TDManager.AlphaRotationZero, 0.25f,
                MineLayerLifetime, 24f, 24f, 0f, 0f, 0f,
                (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X), 0f, attachment);

            ClientManager.AddAnimatedSprite("mineLayer_e", AnimationType.Loop,
                CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint, 255,
                ref TDManager.AlphaRotationZero, 0.25f,
                ref TDManager.AlphaRotationZero, 0.25f,
                MineLayerLifetime, 24f, 24f, 0f, 0f, 0f,
                (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X), 0f, attachment);
            
            this.MineLayers.Add(attachment);
            // The drop timer also starts at EstimatedLatency, so the first mine falls that much
            // sooner.
            this.ElapsedTickIntervals.Add(this.EstimatedLatency);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Backward iteration keeps indices valid across RemoveAt on both lists.
            for (int i = MineLayers.Count - 1; i >= 0; i--)
            {
                IANode attachment = MineLayers[i];

                ElapsedTickIntervals[i] += ClientManager.ElapsedGameTimeSeconds;

                // At most one mine drops per carrier per frame. Subtracting the interval keeps the
                // remainder, e.g. 0.52 s banked against 0.5 leaves 0.02.
                if (ElapsedTickIntervals[i] >= this.TickInterval)
                {
                    // The node's 3D X and Z become the mine's 2D X and Y.
                    ActivationPosition.X = attachment.Position.X;
                    ActivationPosition.Y = attachment.Position.Z;

                    MineLayerMine mine = new MineLayerMine(this.OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, LightAnimationName);
                    ClientManager.AddProjectile(mine);

                    AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
                    ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, 10f, 1f, 0, .25f, false);

                    // Sent after the mine is added; WriteUniqueUpdatePacket writes
                    // ActivationPosition and then the projectile ID.
                    WriteUpdatePacket();

                    ElapsedTickIntervals[i] -= TickInterval;
                }
                                
                // A carrier whose Live flag reaches 0 is removed together with its timer entry,
                // keeping the lists aligned.
                if (attachment.Live == 0)
                {
                    MineLayers.RemoveAt(i);
                    ElapsedTickIntervals.RemoveAt(i);
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            // Remote copies only prune carriers; their mines arrive through ReadUpdatePacket.
            for (int i = MineLayers.Count - 1; i >= 0; i--)
            {
                if (MineLayers[i].Live == 0)
                {
                    MineLayers.RemoveAt(i);
                    ElapsedTickIntervals.RemoveAt(i);
                }
            }

            base.UpdateRemoteAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
        }

        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
            WriteProjectileID();
        }

        /// <summary>
        /// Mirrors a local drop: it reads position and ID in the order they were written, plays the
        /// same sound and burst, and gives the mine the sender's projectile ID.
        /// </summary>
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadProjectileID();

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, 10f, 1f, 0, .25f, false);

            MineLayerMine mine = new MineLayerMine(this.OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, LightAnimationName);
            mine.ID = ProjectileID;
            ClientManager.AddProjectile(mine);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new MineLayerMine(this.OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, LightAnimationName);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        /// <summary>
        /// Side effect: aims ActivationDirection at the target. The score falls linearly with
        /// distance across the full travel range: with a range of 600 and a target 150 away, it is
        /// (1 − 0.25) × 1.5 = 1.125 times the manoeuvre multiplier. At or beyond range, or with no
        /// target, the score is 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                ActivationDirection = ai.NormalizedVectorToSimulatedTarget;
                float aTotal = (1f - Math.Min(1f, ai.DistanceToSimulatedTarget / (MineLayerSpeed * MineLayerLifetime * 60f))) * ai.ManueverResponseMultiplier() * 1.5f;
                return aTotal;
            }
            return 0f;
        }

        public override Ability Clone()
        {
            return new MineLayer(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.LightAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.MineLayerSpeed, this.MineLayerLifetime, this.NumMines, this.Friction);
        }

        /// <summary>
        /// The new owner shares the original's carrier and timer lists by reference, so carriers
        /// already in flight keep dropping mines.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            MineLayer ml = originalAbility as MineLayer;
            this.MineLayers = ml.MineLayers;
            this.ElapsedTickIntervals = ml.ElapsedTickIntervals;

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
