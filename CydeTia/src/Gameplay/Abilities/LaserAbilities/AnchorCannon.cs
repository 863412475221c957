/*
 * Implements a charged beam that can fire only along the current mission's spin direction. It
 * kills every enemy on the beam outright, then sends two ripples sideways from it that damage
 * enemies over time. Charging locks the owner's rotation toward that direction while two red lines
 * converge onto it. Activate spawns the nodes that carry the ripple ends. UpdateLocalAbilityLogic
 * runs a collision along each ripple every TickInterval and refreshes sound and visuals every
 * frame. OnEnemyHit reads the Begin and End pair that DoRippleCollision sets, so ripple damage
 * depends on being reached from inside that call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Interfaces;
using CydeTia.Util.SmartParams;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class AnchorCannon : Ability
    {
        /// <summary>
        /// Cosine of 15 degrees, about 0.966. For unit vectors, a dot product at or above it means
        /// the facing is within 15 degrees of the spin direction.
        /// </summary>
        private static float ActivationDirectionThreshold = (float)Math.Cos(MathHelper.ToRadians(15));

        /// <summary>
        /// ConeAngle is the angle between the beam and each near node's path, taken as radians by
        /// Math.Sin. Length is the beam's reach and also how far the charge lines extend.
        /// </summary>
        public float ConeAngle, Length;
        /// <summary>
        /// HitWidth is the beam's kill width. AEWidth is the sideways distance the ripples cover
        /// and the radius of the camera flash. RippleWidth is each ripple's collision and drawing
        /// width.
        /// </summary>
        public float HitWidth, AEWidth, RippleWidth;

        /// <summary>
        /// RippleTime is the lifetime of every ripple node in seconds; ripple damage and line alpha
        /// both fall linearly to zero across it.
        /// </summary>
        public float RippleTime;
        public float DamagePerTick, TickInterval;
        /// <summary>
        /// Accumulates seconds between ripple damage ticks; the remainder carries over past each
        /// tick.
        /// </summary>
        private float ElapsedInterval = 0;

        /// <summary>
        /// Each Near node starts at the activation point and each Far node at the beam's tip.
        /// NearLeft being non-null marks a live ripple.
        /// </summary>
        private IANode NearLeft;
        private IANode FarLeft;
        private IANode NearRight;
        private IANode FarRight;
        /// <summary>
        /// Set only during DoRippleCollision, so OnEnemyHit knows which ripple segment made the
        /// hit.
        /// </summary>
        private IANode Begin;
        private IANode End;

        /// <summary>
        /// Nodes that the looping ripple sounds follow; DoRippleUpdateMedia slides them along the
        /// ripples each frame.
        /// </summary>
        private IANode LeftSound;
        private IANode RightSound;
        /// <summary>
        /// The mirrored end of the converging charge lines; it exists only between
        /// BeginChargeIndicator and EndChargeIndicator.
        /// </summary>
        private IANode RightChargeIndicator;

        public AnchorCannon(string name,
            float cooldown,
            float coneAngle, float length, float hitWidth, float aeWidth, float rippleWidth, float rippleTime,
            float damagePerTick, float tickInterval)
            : base(name, AbilityType.Other, AbilityAlignment.Hostile, cooldown, 0.0f, 0.0f, 0.0f, 0.0f, 0)
        {
            ConeAngle = coneAngle;
            Length = length;
            HitWidth = hitWidth;
            AEWidth = aeWidth;
            RippleWidth = rippleWidth;
            RippleTime = rippleTime;

            DamagePerTick = damagePerTick;
            TickInterval = tickInterval;

            CanModifyCooldown = false;
        }
        /// <summary>
        /// Used by Clone, so that GlobalCooldown and ID carry over.
        /// </summary>
        protected AnchorCannon(string name, 
            float cooldown, 
            float coneAngle, float length, float hitWidth, float aeWidth, float rippleWidth, float rippleTime,
            float damagePerTick, float tickInterval, 
            float globalCooldown, ushort id)
            : base(name, AbilityType.Other, AbilityAlignment.Hostile, cooldown, 0.0f, 0.0f, 0.0f, 0.0f, 0,
            globalCooldown, id)
        {
            ConeAngle = coneAngle;
            Length = length;
            HitWidth = hitWidth;
            AEWidth = aeWidth;
            RippleWidth = rippleWidth;
            RippleTime = rippleTime;

            DamagePerTick = damagePerTick;
            TickInterval = tickInterval;
        }

        public override bool UniqueCanActivate()
        {
            // Refuses activation unless the owner faces within 15 degrees of the spin direction,
            // which is the direction Activate fires along.
            if (Vector2.Dot(MissionManager.CurrentMission.SpinDirection, ClientManager.EByID[OwnerUID].SimulationState.FaceDirection) < ActivationDirectionThreshold)
                return false;

            return base.UniqueCanActivate();
        }
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // The beam fires along the spin direction rather than the owner's facing;
            // UniqueCanActivate keeps the two close.
            ActivationDirection = MissionManager.CurrentMission.SpinDirection;
            ClientManager.GetLaserCollisions(this, Length, HitWidth, 1, 1, 0, 0, 0, true);

            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                Entity e = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                e.Kill();
            }
            // Clears the beam's hits so the ripple collisions that follow start from empty lists.
            ClearHitLists();

            // Four overlapping lines at 1x, 1.5x, 1.75x and 2x HitWidth layer solid, pulse, zap
            // and electrical styles.
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, Length, HitWidth, GlobalCooldownMedium,
                owner.Faction.BrightTint, LineDataManager.Solid);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, Length, HitWidth * 1.5f, GlobalCooldownMedium,
                owner.Faction.BrightTint, LineDataManager.Pulse, 3);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, Length, HitWidth * 1.75f, GlobalCooldownMedium,
                owner.Faction.BrightTint, LineDataManager.Zap, 2, 2);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, Length, HitWidth * 2.0f, GlobalCooldownMedium,
                owner.Faction.BrightTint, LineDataManager.Electrical, 1.5f);

            ParticleCreator.Burst(ActivationPosition + ActivationDirection * owner.BoundingSphere.Radius, Vector2.Zero,
                BurstDataManager.E_Luminade, owner.Faction.BrightTint,
                100, GlobalCooldownLong, 0, 1, false);
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * Length, BurstDataManager.L_RostrumRectCollision,
                owner.Faction.BrightTint,
                HitWidth * GlobalCooldownLong, 1.75f, 1, Length * 0.0006f);

            // The beam direction rotated 90 degrees counterclockwise, used for the far nodes'
            // sideways motion.
            Vector2 perp = new Vector2(-ActivationDirection.Y, ActivationDirection.X);
            // Dividing by sin(ConeAngle) makes the sideways part of the near nodes' speed equal
            // the far nodes' speed, so both ends of a ripple drift sideways together. For example,
            // AEWidth 300, RippleTime 2 and ConeAngle 0.5 give 300 / 0.479 / 120 ≈ 5.22, whose
            // sideways part 5.22 × 0.479 ≈ 2.5 matches 300 / 120.
            float rippleSpeed = AEWidth / (float)Math.Sin(ConeAngle) / (RippleTime * 60);

            // Near nodes leave the activation point at plus and minus ConeAngle from the beam. Far
            // nodes leave the beam tip straight sideways in opposite directions. All four share
            // RippleTime as their lifetime.
            NearLeft = ClientManager.AddIANode(ActivationPosition, 
                MathUtil.RotateVector2(ActivationDirection, -ConeAngle) * rippleSpeed, Vector2.Zero, 1, RippleTime);
            NearRight = ClientManager.AddIANode(ActivationPosition, 
                MathUtil.RotateVector2(ActivationDirection, ConeAngle) * rippleSpeed, Vector2.Zero, 1, RippleTime);
            FarLeft = ClientManager.AddIANode(ActivationPosition + ActivationDirection * Length, 
                perp * (AEWidth / (RippleTime * 60)), Vector2.Zero, 1, RippleTime);
            FarRight = ClientManager.AddIANode(ActivationPosition + ActivationDirection * Length, 
                perp * (AEWidth / (RippleTime * -60)), Vector2.Zero, 1, RippleTime);

            // Sound nodes start still; DoRippleUpdateMedia repositions them every frame.
            LeftSound = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1, RippleTime);
            RightSound = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1, RippleTime);

            DoRippleGraphics(NearLeft, FarLeft, RippleWidth, RippleTime);
            DoRippleGraphics(NearRight, FarRight, RippleWidth, RippleTime);
            AudioManager.PlaySmartSound3D(SBType.Loop, "sageWave", LeftSound);
            AudioManager.PlaySmartSound3D(SBType.Loop, "sageWave", RightSound);
            AudioManager.PlaySoundOnRay(SBType.Shot, "anchorShot", ActivationPosition, ActivationPosition + ActivationDirection * Length);

            // The flash and blur scale with how close the camera is to the beam segment, and
            // nothing is played at AEWidth or beyond.
            Vector2 closest = MathUtil.FindPointOnLineSegmentClosestToPoint(ActivationPosition, ActivationPosition + ActivationDirection * Length,
                CameraManager.ActiveCamera.GetPosition2D());
            float distance = (closest - CameraManager.ActiveCamera.GetPosition2D()).Length();
            if (distance < AEWidth)
            {
                // For example, AEWidth 400 and a camera 100 away give a multiplier of 0.75 and a
                // blur target of 1.5.
                float multiplier = 1 - distance / AEWidth;
                PostProcessManager.PlayLargeExplosionFlash(ClientManager.AddIANode(closest, Vector2.Zero, Vector2.Zero, 1, 16), multiplier, true, true);
                
                PostProcessManager.GaussianBlur.BlurAmount.AddDelta(new PD_Lerp(0, 2 * multiplier, 0, 0, multiplier));
            }

            TReg.Ping("Anchor", 1);
            // Runs last, after ActivationPosition and ActivationDirection have been used for the
            // beam and the ripples.
            base.Activate();
        }
        /// <summary>
        /// Attaches lines, distortion emitters and glow sprites to the two nodes, so the visuals
        /// follow the ripple ends for the given duration. The light colour is the faction tint with
        /// alpha 80.
        /// </summary>
        private void DoRippleGraphics(IANode baseNode, IANode endNode, float width, float duration)
        {
            Color c = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            Color light = c;
            light.A = 80;

            LineBatch.AddDoubleAttachedLine(baseNode, endNode, width * 0.33f, duration,
                light, LineDataManager.Electrical, 1.0f);
            LineBatch.AddAttachedLine(baseNode, endNode, width * 0.33f, duration,
                c, LineDataManager.Zap, 1.3f, 1.9f);
            LineBatch.AddAttachedLine(endNode, baseNode, width * 0.33f, duration,
                c, LineDataManager.Zap, 1.5f, 2.1f);

            LineBatch.AddDoubleAttachedLine(baseNode, endNode, width * 0.66f, duration,
                light, LineDataManager.Electrical, 0.5f);
            LineBatch.AddDoubleAttachedLine(baseNode, endNode, width * 0.66f, duration,
                c, LineDataManager.Zap, 0.65f, 1.9f);
            LineBatch.AddDoubleAttachedLine(endNode, baseNode, width * 0.66f, duration,
                c, LineDataManager.Zap, GlobalCooldownMedium, 2.1f);

            TempEmitter e = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, 100000000,
                TempEmitterDataManager.SageSurgeDoubleScale, Color.White, baseNode,
                width * 0.7f, 0.65f);
            e.Emitter.BlendType = BlendType.Distortion;
            e.Emitter.ColorMultiplier.A = 127;

            TempEmitter e2 = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, 100000000,
                TempEmitterDataManager.SageSurgeDoubleScale, Color.White, endNode,
                width * 0.7f, 0.65f);
            e2.Emitter.BlendType = BlendType.Distortion;
            e2.Emitter.ColorMultiplier.A = 127;

            ClientManager.AddAnimatedSprite("atmosphere", AnimationType.None, BlendType.Additive, c, 255,
                ref TDManager.ScaleAlphaRotationZero, 0.2f,
                ref TDManager.ScaleAlphaRotationZero, 0.2f,
                duration,
                width * 0.15f, width * 0.15f, 0, 0, 0, 0, 0, baseNode);

            ClientManager.AddAnimatedSprite("atmosphere", AnimationType.None, BlendType.Additive, c, 255,
                ref TDManager.ScaleAlphaRotationZero, 0.2f,
                ref TDManager.ScaleAlphaRotationZero, 0.2f,
                duration,
                width * 0.15f, width * 0.15f, 0, 0, 0, 0, 0, endNode);
        }

        public override void BeginChargeIndicator(IANode node)
        {
            // The three self-buffs last MaxChargeTime and go in as one package between
            // BeginPackage and EndPackage: rotation is disabled, the ship is turned toward the
            // spin direction, and F_Hard is added.
            BuffManager.BeginPackage();
            BuffManager.Gen_DisableRotate.Apply(OwnerUID, OwnerUID, ChargingAbility.MaxChargeTime).AddedThroughEvent = true;
            BuffManager.Gen_RotateToDirection.Apply(OwnerUID, OwnerUID, ChargingAbility.MaxChargeTime,
                MissionManager.CurrentMission.SpinDirection.X,
                MissionManager.CurrentMission.SpinDirection.Y).AddedThroughEvent = true;
            BuffManager.F_Hard.Apply(OwnerUID, OwnerUID, ChargingAbility.MaxChargeTime).AddedThroughEvent = true;
            BuffManager.EndPackage();

            base.BeginChargeIndicator(node);

            Entity owner = ClientManager.EByID[OwnerUID];
            owner.SimulationState.DesiredAngularVelocityRatio = 0;

            // The caller's node drives one red line; this extra node, which lives for
            // MaxChargeTime, drives the mirrored one.
            RightChargeIndicator = ClientManager.AddIANode(owner.Position2D, Vector2.Zero, Vector2.Zero, 1, ChargingAbility.MaxChargeTime);
            LineBatch.AddAttachedLine(owner, node, 2, ChargingAbility.MaxChargeTime, Color.Red, LineDataManager.Solid);
            LineBatch.AddAttachedLine(owner, RightChargeIndicator, 2, ChargingAbility.MaxChargeTime, Color.Red, LineDataManager.Solid);
        }
        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            Vector2 dir = MissionManager.CurrentMission.SpinDirection;
            Entity owner = ClientManager.EByID[OwnerUID];

            // Both ends sit Length from the owner at plus and minus ConeAngle times (1 -
            // chargeRatio). At 0 they span the full cone, at 0.5 half of it, and at 1 both lie on
            // the spin direction. RightChargeIndicator must exist here, so this depends on
            // BeginChargeIndicator having run.
            node.SetPosition(owner.Position2D + MathUtil.RotateVector2(dir, ConeAngle * (1 - chargeRatio)) * Length);
            RightChargeIndicator.SetPosition(owner.Position2D + MathUtil.RotateVector2(dir, -ConeAngle * (1 - chargeRatio)) * Length);

            base.UpdateChargeIndicator(node, chargeRatio);
        }
        public override void EndChargeIndicator(IANode node)
        {
            base.EndChargeIndicator(node);
            // Dropped so that a later charge builds a fresh node.
            RightChargeIndicator = null;
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Ripple work runs only while the nodes created by Activate are alive.
            if (NearLeft != null)
            {
                ElapsedInterval += ClientManager.ElapsedGameTimeSeconds;
                // At most one tick runs per frame, and subtracting keeps the remainder: with
                // TickInterval 0.25 and 0.27 accumulated, 0.02 carries toward the next tick.
                if (ElapsedInterval > TickInterval)
                {
                    Begin = NearLeft; End = FarLeft;
                    DoRippleCollision();
                    Begin = NearRight; End = FarRight;
                    DoRippleCollision();

                    // Cleared so Begin and End hold a segment only while DoRippleCollision is
                    // running.
                    Begin = null; End = null;
                    ElapsedInterval -= TickInterval;
                }

                DoRippleUpdateMedia(NearLeft, FarLeft, LeftSound);
                DoRippleUpdateMedia(NearRight, FarRight, RightSound);

                // All six nodes were created with RippleTime, so NearLeft's lifetime stands for
                // the whole set; nulling them ends the ripple.
                if (NearLeft.LifetimeRemaining <= 0.0f)
                {
                    NearLeft = null;
                    NearRight = null;
                    FarLeft = null;
                    FarRight = null;
                    LeftSound = null;
                    RightSound = null;
                }
            }
            base.UpdateLocalAbilityLogic();
        }
        private void DoRippleCollision()
        {
            // This overwrites ActivationPosition and ActivationDirection so that the laser
            // collision runs from the ripple's near end along its current length.
            ActivationPosition = Begin.GetPosition2D();
            ActivationDirection = Vector2.Normalize(End.GetPosition2D() - Begin.GetPosition2D());
            // The collision length is the current span between the ripple's two nodes.
            ClientManager.GetLaserCollisions(this, (Begin.GetPosition2D() - End.GetPosition2D()).Length(), RippleWidth, 1, 1, 0, 1, 0, true);

            // Hits are handled while Begin and End still point at this ripple, then cleared so the
            // second ripple starts empty.
            DoLocalHitLogic();
            ClearHitLists();
        }
        private void DoRippleUpdateMedia(IANode b, IANode e, IANode sound)
        {
            sound.SetPosition(MathUtil.FindPointOnLineSegmentClosestToPoint(b.GetPosition2D(), e.GetPosition2D(),
                MathUtil.ToV2(AudioManager.Listener.Position)));

            //the important thing to accompish with this, is to create the illusion of nearfield audio without actually having it
            //this is because the audio emitters all stay at one spot while this ability moves along the world
            //also because the audio still must attenuate over distance, when audioengine emitters cant do that.
            //to do this, move the audio along the path of the ability so that its at the closest point on the ray to the camera
            //this way you get the illusion thats the real 3d sound emitter happens to be like that.
            
            ParticleCreator.Burst(b.GetPosition2D(), e.GetPosition2D() - b.GetPosition2D(),
                BurstDataManager.L_HeatHaze, new Color(255, 255, 255, 220), RippleWidth, 0.9f,
                0, Length * 0.00005f);
            // A zero-lifetime line redrawn every frame. Its alpha falls from 1 at activation to 0
            // after RippleTime; halfway through, alpha is 0.5.
            LineBatch.AddLine(b.GetPosition2D(), e.GetPosition2D(), 10, 0,
                ClientManager.EByID[OwnerUID].Faction.BrightTint.SetAlpha(1 - (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) / RippleTime), LineDataManager.Solid);
        }
        /// <summary>
        /// Reads Begin and End, so this relies on being reached while DoRippleCollision has set
        /// them.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];
            // Damage falls linearly with age and clamps at zero: DamagePerTick 50, RippleTime 2
            // and 0.5 s elapsed give 50 × 0.75 = 37.5. The direction vector points from the entity
            // to its nearest point on the ripple.
            e.DealDirectDamage(this,
                DamagePerTick * Math.Max(0, 1 - (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) / RippleTime),
                OwnerUID, MathUtil.FindPointOnLineSegmentClosestToPoint(Begin.GetPosition2D(), End.GetPosition2D(), e.Position2D) - e.Position2D, true);
        }
        public override void OnEnemyProjectileHit(CydeTia.Gameplay.Projectiles.Projectile projectile)
        {
            // Any enemy projectile the collision reports is destroyed.
            projectile.Kill();
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // Charging uses the same score as activating, so the AI starts charging under the same
            // conditions.
            return ShouldActivateUniqueLogic(ai);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores zero without a target, with Piloting 0.5 or less, or at Length or beyond.
            // Otherwise it returns the squared, non-negative facing dot: 0.8 gives 0.64, and
            // facing away gives 0.
            if (ai.TargetUID != 0 && ai.Piloting > 0.5f && ai.DistanceToTarget < Length)
                return (float)Math.Pow(Math.Max(0, ai.FaceDirectionDotToTarget), 2);
            return 0;
        }

        /// <summary>
        /// Copies configuration only; the new instance starts with null nodes and ElapsedInterval
        /// at zero.
        /// </summary>
        public override Ability Clone()
        {
            return new AnchorCannon(Name, Cooldown, ConeAngle, Length, HitWidth, AEWidth, RippleWidth, RippleTime, DamagePerTick, TickInterval,
                GlobalCooldown, ID);
        }
    }
}
