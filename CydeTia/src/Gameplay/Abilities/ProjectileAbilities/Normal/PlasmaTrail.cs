/*
 * Leaves a trail of PlasmaBall projectiles behind the owner for Duration seconds after activation,
 * and each ball is paid for with HeatCost. Activate (local) or ActivateRemote spawns the first
 * ball and attaches flare sprites and smoke emitters to the owner for the rest of the duration.
 * During that window, UpdateLocalAbilityLogic drops another ball whenever the owner has moved far
 * enough from the last drop point and has enough heat. Each drop sends an update packet with the
 * new position and projectile ID, and ReadUpdatePacket spawns the matching ball on other clients.
 * The AI scores this ability from the owner's heat ratio.
 */
using System;

using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;

using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// Spawn spacing is measured from ActivationPosition, which acts as the last drop point and
    /// moves forward with each new ball.
    /// </summary>
    public class PlasmaTrail : ProjectileAbility
    {
        #region Instance Fields

        //----------------------------------------

        public float Duration;

        /// <summary>
        /// This is a squared distance so the movement check avoids a square root. It works out to 2
        /// × scale²: for scale 10, (2 × 10 × 0.7071)² ≈ 200, so the owner must move about 14.1
        /// units before the next drop.
        /// </summary>
        protected float CombinedRadiiSquared;

        #endregion //Instance Fields

        #region Constructors

        //----------------------------------------

        public PlasmaTrail(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float duration)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed,
            pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Duration = duration;
            // Sets the invulnerability flag on this ability's projectiles at construction.
            ProjectileInvulnarable = true;
        }

        protected PlasmaTrail(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float globalCooldown, ushort ID, float duration)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance,
            pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Duration = duration;
            // With ActivationTime at float.MinValue, elapsed time minus it is enormous, so the
            // Duration window in UpdateLocalAbilityLogic stays closed until ActivationTime gets a
            // real value.
            ActivationTime = float.MinValue;

            // These two steps give 2 × ProjectileScale / √2, squared. This constructor is the one
            // Clone uses.
            CombinedRadiiSquared = 2.0f * ProjectileScale * Util.MathUtil.OneOverRootTwo;
            CombinedRadiiSquared *= CombinedRadiiSquared;
        }

        #endregion //Constructors

        #region Ability Methods

        //----------------------------------------

        public override void Activate()
        {
            // HeatCost is passed into each ball, both here and in every later drop.
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, this, HeatCost));
            Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "fireFastLow", ref ActivationPosition);
            // The activation packet is sent before the effects are spawned. Only the local owner
            // sends it, and ActivateRemote does not.
            WriteActivationPacket();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, HeatCost) { ID = ProjectileID });
            Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "fireFastLow", ref ActivationPosition);

            CommonActivate();
        }

        private void CommonActivate()
        {
            // Every sprite and emitter below is attached to this owner entity, so they follow the
            // ship for their lifetime.
            Gameplay.Entities.Entity owner = ClientManager.EByID[OwnerUID];
            Microsoft.Xna.Framework.Color tint;

            //Spawn Hot Flare
            float remainingDuration = Duration - EstimatedLatency;
            // The effects last Duration minus EstimatedLatency, which shortens them by the
            // estimated latency. The three flares share a texture, blend mode and faction tint,
            // and differ in animation type and several numeric arguments.
            ClientManager.AddAnimatedSprite("flare", AnimationType.Stop, BlendType.Additive, owner.Faction.BrightTint,
                200, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, remainingDuration, 3.0f, 3.0f, 0.0f, 0.0f, 0.0f, 0.0f, -3.0f * 0.025f, owner, 0);
            ClientManager.AddAnimatedSprite("flare", AnimationType.Stop, BlendType.Additive, owner.Faction.BrightTint,
                200, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, remainingDuration, 4.0f, 4.0f, 0.0f, 0.0f, 0.0f, 0.0f, 2.0f * 0.025f, owner, 0);
            ClientManager.AddAnimatedSprite("flare", AnimationType.Loop, BlendType.Additive, owner.Faction.BrightTint,
                200, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, remainingDuration, 2.0f, 2.0f, 0.0f, 0.0f, 1.0f, 0.0f, -1.0f * 0.025f, owner, 0);

            //Spawn Hot Smoke
            tint = owner.Faction.BrightTint;
            // LerpRand picks a random value in each given range, so each activation's smoke varies
            // slightly. The tint is the owner's faction bright tint for both start and end
            // colours.
            VStreamBatch.AddEmitter(remainingDuration, Util.MathUtil.LerpRand(0.8f, 1.0f), "smokeThick", BlendType.Additive, owner,
                tint, tint, 1.0f, VStreamData.Smoke,

                1.0f, 0.0f, 0.5f, Util.MathUtil.LerpRand(0.25f, 0.35f), 0.0f, Util.MathUtil.LerpRand(10.0f, 25.0f), -1.0f, 1.0f, 0.0f,
                0.1f, 0.5f, Util.MathUtil.LerpRand(0.25f, 0.5f), 2.0f, 0.8f, false, true, float.MinValue);

            //Spawn Hot Smoke Distortion
            VStreamBatch.AddEmitter(remainingDuration, Util.MathUtil.LerpRand(1.6f, 2.0f), "smokeThick", BlendType.Distortion, owner,
                new Microsoft.Xna.Framework.Color(255, 255, 255, 90), Microsoft.Xna.Framework.Color.White, 0.0f, VStreamData.Smoke,

                1.0f, Util.MathUtil.LerpRand(7.0f, 9.0f), Util.MathUtil.LerpRand(7.0f, 9.0f), Util.MathUtil.LerpRand(0.125f, 0.175f), 0.0f, Util.MathUtil.LerpRand(10.0f, 25.0f), -1.0f, 1.0f, 0.0f,
                0.1f, 0.5f, Util.MathUtil.LerpRand(0.25f, 0.5f), 2.0f, 0.8f, false, true, float.MinValue);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // This is the drop window: a ball can spawn only while elapsed time since
            // ActivationTime is at most Duration. For example, activation at 10 s with Duration 3
            // allows drops until 13 s.
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Duration)
            {
                Gameplay.Entities.Entity owner = ClientManager.EByID[OwnerUID];

                // If heat is below HeatCost, no ball drops this frame but the window keeps
                // running, so drops resume once heat is available.
                if (owner.Statistics.Heat.Current >= HeatCost)
                {
                    Microsoft.Xna.Framework.Vector2 posDiff = owner.Position2D - ActivationPosition;
                    // Squared distance from the last drop point is compared against
                    // CombinedRadiiSquared. With scale 10 (threshold 200), a move of (12,8) gives
                    // 208, which triggers a drop.
                    if ((posDiff.X * posDiff.X) + (posDiff.Y * posDiff.Y) >= CombinedRadiiSquared)
                    {
                        // Moving the reference point here makes this position the start of the
                        // next spacing check and the spawn position sent in the update packet.
                        ActivationPosition = owner.Position2D;

                        //Update local
                        owner.Statistics.Heat.Current -= HeatCost;

                        ClientManager.AddProjectile(new PlasmaBall(OwnerUID, this, HeatCost));
                        Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "fireFastLow", ref ActivationPosition);

                        // The update packet is built from WriteUniqueUpdatePacket, which reuses
                        // the activation layout of position then projectile ID.
                        WriteUpdatePacket();
                    }
                }
            }

            // The base update runs every frame, whether or not the drop window is open.
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            // The projectile ID written is the owner's current one. ReadActivationPacket reads
            // position then ID in this same order.
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadProjectileID();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Update packets have exactly the same layout as activation data, so ReadUpdatePacket
            // uses the same two reads.
            WriteUniqueActivationData();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadProjectileID();

            // Each update received spawns one ball at the sent position, with the sent ID, and
            // plays the drop sound.
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, HeatCost) { ID = ProjectileID });
            Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "fireFastLow", ref ActivationPosition);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, HeatCost);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // This is the heat ratio cubed, so the score climbs steeply only near full heat: 0.5
            // gives 0.125 and 1.0 gives 1.
            return (ai.Statistics.Heat.CurrentRatio * ai.Statistics.Heat.CurrentRatio * ai.Statistics.Heat.CurrentRatio);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // This is the squared heat ratio minus 0.25, which is negative below a ratio of 0.5:
            // 0.5 gives 0, 0.8 gives 0.39 and 1.0 gives 0.75.
            return (ai.Statistics.Heat.CurrentRatio * ai.Statistics.Heat.CurrentRatio - 0.25f);
        }

        public override Ability Clone()
        {
            return new PlasmaTrail(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
                ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Gameplay.Entities.Entity newOwner)
        {
            // Copies the original activation time before the base transfer, so a trail in progress
            // keeps its remaining window under the new owner.
            ActivationTime = originalAbility.ActivationTime;

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }

        #endregion //Ability Methods
    }
}
