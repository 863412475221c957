/*
 * Performs a teleporting X-shaped strike. On activation the owner is moved along its aim as far as
 * line of sight allows. Afterimages and attached lines trace a centre path and two slanted paths
 * starting PerpDistance to either side, and the ScaleTo0, Phase, Disable, FullStop and
 * TargetJamming buffs go on the owner. When the stored ScaleTo0 buff stops being live, the local
 * owner fires the strike: it draws the three lines, tests collisions along each, sends update and
 * hit packets, then restores scale and pushes the owner along the aim. Remote clients replay
 * activation from the activation packet, and media and movement from the update packet.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class XStrike : Ability
    {
        public float Duration;
        /// <summary>
        /// Sideways offset of each slanted strike's start from the activation point, perpendicular
        /// to the aim.
        /// </summary>
        public float PerpDistance;
        /// <summary>
        /// Distance ahead along the aim that, together with PerpDistance, sets the slant. Scaled by
        /// LengthIntersectRatio, it is also the centre strike's length and the teleport reach.
        /// </summary>
        public float IntersectDistance;
        public float LengthIntersectRatio;
        public float Width;
        public float Damage;
        /// <summary>
        /// Length of each slanted strike, with Cos, Sin and Angle giving its rotation from the aim;
        /// all four are derived in the protected constructor.
        /// </summary>
        float Length;
        float Cos, Sin;
        float Angle; 

        /// <summary>
        /// Owner's rotation at activation, sent in the activation packet and used to orient the
        /// afterimages.
        /// </summary>
        float ActivationRotation;
        /// <summary>
        /// ScaleTo0 buff stored at activation. UpdateLocalAbilityLogic waits for it to stop being
        /// live, fires the strike and then clears it.
        /// </summary>
        Buff Buff;

        public XStrike(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float duration, float perpDistance, float intersectDistance, float lengthIntersectRatio, float width, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsMovementAbility = true;
            IsLaserAbility = true;
            IsTeleportAbility = true;

            this.Duration = duration;
            this.PerpDistance = perpDistance;
            this.IntersectDistance = intersectDistance;
            this.LengthIntersectRatio = lengthIntersectRatio;
            this.Width = width;
            this.Damage = damage;
        }
        protected XStrike(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration, float perpDistance, float intersectDistance, float lengthIntersectRatio, float width, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Duration = duration;
            this.PerpDistance = perpDistance;
            this.IntersectDistance = intersectDistance;
            this.LengthIntersectRatio = lengthIntersectRatio;
            this.Width = width;
            this.Damage = damage;

            // Hypotenuse of PerpDistance and IntersectDistance, scaled by the ratio: 30 and 40
            // give 50, and a ratio of 1.2 makes Length 60.
            Length = (float)Math.Sqrt(PerpDistance * PerpDistance + IntersectDistance * IntersectDistance)*LengthIntersectRatio;

            // The angle whose tangent is PerpDistance/IntersectDistance: with 30 and 40 this is
            // about 0.6435 rad, so Cos is 0.8 and Sin 0.6. A PerpDistance of 0 makes the quotient
            // infinite, the arctangent π/2 and Angle 0.
            double ang = Math.PI/2.0 - Math.Atan(IntersectDistance/PerpDistance);
            Cos = (float)Math.Cos(ang);
            Sin = (float)Math.Sin(ang);
            Angle = (float)ang;
        }

        public override void Activate()
        {
            // Captured before base.Activate and CommonActivate, so the afterimages and
            // WriteUniqueActivationData use the rotation at the moment of activation.
            ActivationRotation = (ClientManager.EByID[OwnerUID] as Entity).SimulationState.Rotation;

            base.Activate();
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Here ActivationRotation comes from ReadActivationPacket.
            CommonActivate();
        }

        void CommonActivate()
        {
            Entity o = ClientManager.EByID[OwnerUID];
            // latency shortens only the buff durations at the end, while the visual effects use
            // the full Duration.
            float latency = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
            // The per-frame step sizes below divide by this frame count, so Duration 0.5 gives 30
            // frames.
            float localDurationFrames = Duration * 60;
            // Perpendicular to the aim; the two slanted strikes start PerpDistance along it, one
            // on each side.
            Vector2 dirNormal = MathUtil.RotateVector2(ActivationDirection, MathHelper.PiOver2);
            Vector3 afterImageRot = new Vector3(0, ActivationRotation - Angle, 0);
            Vector3 afterImageRot2 = new Vector3(0, ActivationRotation + Angle, 0);
            float afterImageDuration = 0.25f;
            float afterImageWidth = 0.075f;

            // 2D positions map to 3D with Y going to Z, and the height stays 0.
            Vector3 localStart = new Vector3();
            localStart.X = ActivationPosition.X + (dirNormal.X * PerpDistance);
            localStart.Z = ActivationPosition.Y + (dirNormal.Y * PerpDistance);
            float afterImageOpacity = 1;

            Vector3 localStart2 = new Vector3();
            localStart2.X = ActivationPosition.X - (dirNormal.X * PerpDistance);
            localStart2.Z = ActivationPosition.Y - (dirNormal.Y * PerpDistance);

            Vector3 pathToEnd = new Vector3();
            Vector3 pathToEnd2 = new Vector3();
            // Per-frame motion that carries the slanted afterimages over Length during the frame
            // count, so Length 60 over 30 frames is 2 units per frame.
            float magnitude = Length / localDurationFrames;
            // The two slanted directions are the aim rotated by +Angle and by −Angle, mirroring
            // each other.
            Vector2 endIntersect = MathUtil.RotateVector2(ActivationDirection, Cos, Sin);
            Vector2 endIntersect2 = MathUtil.RotateVector2(ActivationDirection, Cos, -Sin);
            pathToEnd.X = endIntersect.X * magnitude;
            pathToEnd.Z = endIntersect.Y * magnitude;
            pathToEnd2.X = endIntersect2.X * magnitude;
            pathToEnd2.Z = endIntersect2.Y * magnitude;

            // Moving afterimages a and b travel the slanted paths, each with an attach generator
            // lasting Duration.
            GameModelAfterImage a = TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), localStart, afterImageRot, pathToEnd, Duration, afterImageOpacity);
            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(a, a, Duration, afterImageDuration * 1.5f, 1, afterImageWidth * 0.35f));
            GameModelAfterImage b = TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), localStart2, afterImageRot2, pathToEnd2, Duration, afterImageOpacity);
            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(b, b, Duration, afterImageDuration * 1.5f, 1, afterImageWidth * 0.35f));

            Vector3 endPoint = new Vector3();
            Vector3 endPoint2 = new Vector3();
            // Far ends of the slanted strikes, Length from each start, used for the lingering
            // afterimages below.
            endPoint.X = localStart.X + (endIntersect.X * Length);
            endPoint.Z = localStart.Z + (endIntersect.Y * Length);
            endPoint2.X = localStart2.X + (endIntersect2.X * Length);
            endPoint2.Z = localStart2.Z + (endIntersect2.Y * Length);

            // Teleport reach along the aim. CheckLineOfSightDistance returns how much of it the
            // owner can travel, given its radius and teleport obstruction.
            float dist = IntersectDistance * LengthIntersectRatio;
            float lineOfSightDistance = ClientManager.CheckLineOfSightDistance(o.Faction.Type, ActivationPosition, o.BoundingSphere.Radius, ActivationPosition + (ActivationDirection * dist), ObstructType.Teleport, OwnerUID); ;

            // The owner is placed at the clipped distance along the aim, and finalPosition is read
            // before ResolveTeleport runs.
            o.SimulationState.Position.X = ActivationPosition.X + ActivationDirection.X * lineOfSightDistance;
            o.SimulationState.Position.Z = ActivationPosition.Y + ActivationDirection.Y * lineOfSightDistance;
            Vector3 finalPosition = o.SimulationState.Position;
            o.ResolveTeleport();

            // Centre afterimage c leaves the activation point covering dist over the frame count,
            // so 48 over 30 frames is 1.6 per frame.
            float magnitude2 = dist / localDurationFrames;
            Vector3 pos = new Vector3(ActivationPosition.X, 0, ActivationPosition.Y);
            Vector3 pathToSpotEnd = new Vector3(ActivationDirection.X * magnitude2, 0, ActivationDirection.Y * magnitude2);
            Vector3 currentRot = new Vector3(0, ActivationRotation, 0);

            GameModelAfterImage c = TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), pos, currentRot, pathToSpotEnd, Duration, afterImageOpacity);
            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(c, c, Duration, afterImageDuration * 1.5f, 1, afterImageWidth * 0.35f));

            Color color = o.Faction.BrightTint;
            float lineRadius = Width * 0.33f;
            // Each line ties a moving afterimage to a node fixed at that afterimage's start point.
            LineBatch.AddAttachedLine(a, ClientManager.AddIANode(localStart, Vector3.Zero, Vector3.Zero, 1, Duration), lineRadius, Duration, color, LineDataManager.Solid, 1, 1, 1, true);
            LineBatch.AddAttachedLine(b, ClientManager.AddIANode(localStart2, Vector3.Zero, Vector3.Zero, 1, Duration), lineRadius, Duration, color, LineDataManager.Solid, 1, 1, 1, true);
            LineBatch.AddAttachedLine(c, ClientManager.AddIANode(pos, Vector3.Zero, Vector3.Zero, 1, Duration), lineRadius, Duration, color, LineDataManager.Solid, 1, 1, 1, true);

            // Six still afterimages mark the two starts, the two far ends, the landing point and
            // the origin, at half opacity for three times Duration.
            float finalDuration = Duration * 3;
            const float finalOpacity = 0.5f;
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), localStart, afterImageRot, Vector3.Zero, finalDuration, finalOpacity);
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), localStart2, afterImageRot2, Vector3.Zero, finalDuration, finalOpacity);
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), endPoint, afterImageRot, Vector3.Zero, finalDuration, finalOpacity);
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), endPoint2, afterImageRot2, Vector3.Zero, finalDuration, finalOpacity);
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), finalPosition, currentRot, Vector3.Zero, finalDuration, finalOpacity);
            TransperencyAndDistortionManager.Instance.AddAfterImage(o.GetGameModel(), pos, currentRot, Vector3.Zero, finalDuration, finalOpacity);

            // Buffs last Duration minus the owner's latency, for example 0.5 − 0.1 = 0.4 seconds.
            // The ScaleTo0 buff returned here is kept in Buff to time the strike.
            float runnoutDuration = Duration - latency;
            Buff = BuffManager.S_ScaleTo0.Apply(OwnerUID, OwnerUID, runnoutDuration);
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, runnoutDuration);
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, runnoutDuration);
            BuffManager.F_FullStop.Apply(OwnerUID, OwnerUID, runnoutDuration);
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, runnoutDuration); //never target an xstriking character

            // Shrinks the owner at once; DoUpdateMovementLogic restores the scale.
            o.ScaleMultiplier = MathUtil.Epsilon;
            // Only the local owner removes grapple debuffs, and it does so inside a synched
            // unapply bracket.
            if (o.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();
                o.RemoveDebuffsByType(Buffs.Enums.BuffType.Grapple, int.MaxValue); //remove grapples
                BuffManager.EndSynchedUnapply();
            }

            // The sound plays IntersectDistance ahead of the activation point along the aim.
            AudioManager.PlaySound3D(SBType.Ability, "xStrike", ActivationPosition + ActivationDirection * IntersectDistance, 1);
        }

        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();

            // Buff is set to null at the end, so this block runs once per activation.
            if (Buff != null && Buff.IsLive() == 0)
            {
                // The collision tests run before the update and hit packets are written and the
                // hit lists cleared, and movement comes last.
                DoUpdateMedia();
                DoUpdateCollisionLogic();
                WriteUpdatePacket();
                WriteTickHitPacket();
                ClearHitLists();

                DoUpdateMovementLogic();
                Buff = null;
            }
        }

        void DoUpdateMovementLogic()
        {
            Entity o = ClientManager.EByID[OwnerUID];
            // Same per-frame speed as afterimage c: IntersectDistance 40, ratio 1.2 and Duration
            // 0.5 give 48 / 30 = 1.6 per frame.
            float magnitude = (IntersectDistance * LengthIntersectRatio) / (Duration * 60);

            // Undoes the epsilon scale set in CommonActivate.
            o.ScaleMultiplier = o.Statistics.ScaleMultiplier.Max;
            o.SimulationState.Velocity.X = ActivationDirection.X * magnitude;
            o.SimulationState.Velocity.Z = ActivationDirection.Y * magnitude;

            ClientManager.AddTimeBasedAfterImageGenerator(o, 0.5f, 0.25f, 1, 0.075f);
        }

        void DoUpdateCollisionLogic()
        {
            // GetLaserCollisions is passed this ability, so the origin and direction are swapped
            // in for each of the three tests. They are restored at the end so the update packet
            // and movement step that follow see the original aim.
            Vector2 oldPos = ActivationPosition;
            Vector2 oldDir = ActivationDirection;
            Vector2 dirNormal = MathUtil.RotateVector2(ActivationDirection, MathHelper.PiOver2);

            // Centre strike, running dist along the aim from the activation point.
            ClientManager.GetLaserCollisions(this, IntersectDistance * LengthIntersectRatio, Width, 1, 1, 0, 0, 0, true);

            // Slanted strike from the +dirNormal side, aimed at +Angle and running Length.
            ActivationPosition.X = oldPos.X + (dirNormal.X * PerpDistance);
            ActivationPosition.Y = oldPos.Y + (dirNormal.Y * PerpDistance);
            ActivationDirection = MathUtil.RotateVector2(oldDir, Cos, Sin);
            ClientManager.GetLaserCollisions(this, Length, Width, 1, 1, 0, 0, 0, true);

            // Mirror strike from the −dirNormal side, aimed at −Angle.
            ActivationPosition.X = oldPos.X - (dirNormal.X * PerpDistance);
            ActivationPosition.Y = oldPos.Y - (dirNormal.Y * PerpDistance);
            ActivationDirection = MathUtil.RotateVector2(oldDir, Cos, -Sin);
            ClientManager.GetLaserCollisions(this, Length, Width, 1, 1, 0, 0, 0, true);

            // Hit processing runs before the original origin and direction are restored.
            DoLocalHitLogic();

            ActivationPosition = oldPos;
            ActivationDirection = oldDir;
        }

        void DoUpdateMedia()
        {
            Color color = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            Vector2 oldPos = ActivationPosition;
            Vector2 oldDir = ActivationDirection;
            // Draws the same three lines as DoUpdateCollisionLogic, with the same temporary swap
            // of origin and direction, restored at the end for the steps that follow.
            Vector2 dirNormal = MathUtil.RotateVector2(ActivationDirection, MathHelper.PiOver2);

            float lineRadius = 0.225f;
            float burstScale = 0.33f;
            float burstRadius = Width * GlobalCooldownMedium;
            LineBatch.AddDoubleDirLine(ActivationPosition, ActivationDirection, IntersectDistance * LengthIntersectRatio, Width, lineRadius, color, LineDataManager.Solid);
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * (IntersectDistance * LengthIntersectRatio), BurstDataManager.L_RostrumRectCollision, color, burstRadius, 1, 1, burstScale, false);

            ActivationPosition.X = oldPos.X + (dirNormal.X * PerpDistance);
            ActivationPosition.Y = oldPos.Y + (dirNormal.Y * PerpDistance);
            ActivationDirection = MathUtil.RotateVector2(oldDir, Cos, Sin);
            LineBatch.AddDoubleDirLine(ActivationPosition, ActivationDirection, Length, Width, lineRadius, color, LineDataManager.Solid);
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * Length, BurstDataManager.L_RostrumRectCollision, color, burstRadius, 1, 1, burstScale, false);

            ActivationPosition.X = oldPos.X - (dirNormal.X * PerpDistance);
            ActivationPosition.Y = oldPos.Y - (dirNormal.Y * PerpDistance);
            ActivationDirection = MathUtil.RotateVector2(oldDir, Cos, -Sin);
            LineBatch.AddDoubleDirLine(ActivationPosition, ActivationDirection, Length, Width, lineRadius, color, LineDataManager.Solid);
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * Length, BurstDataManager.L_RostrumRectCollision, color, burstRadius, 1, 1, burstScale, false);

            ActivationPosition = oldPos;
            ActivationDirection = oldDir;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity ihit = ClientManager.EByID[entityUID];
            // Each hit deals the flat Damage, with the offset running from the target to
            // ActivationPosition.
            ihit.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - ihit.Position2D);
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket reads these fields back in the same order, so the two methods
            // must stay in step.
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            NetManager.Writer.Write(ActivationRotation);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            // Rotation is the last field read, matching its place in WriteUniqueActivationData.
            ActivationRotation = NetManager.Reader.ReadSingle();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Only origin and direction are sent, and remote clients rebuild the strike geometry
            // from them and the stored settings.
            WriteActivationPosition();
            WriteActivationDirection();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadActivationDirection();

            // Remote clients replay the strike lines and the owner's release, and no collision
            // test runs here.
            DoUpdateMedia();
            DoUpdateMovementLogic();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores 0 unless there is a target and teleport line of sight.
            if (ai.TargetUID != 0)
            {
                if (ai.HasTeleportLOS)
                {
                    Vector2 targetPosition = new Vector2();
                    Entity e = ClientManager.EByID[ai.TargetUID];
                    // The target's position is extrapolated along its velocity over Duration × 60
                    // frames.
                    float targetFutureFrames = Duration * 60;

                    targetPosition.X = e.Position2D.X + e.Velocity2D.X * targetFutureFrames;
                    targetPosition.Y = e.Position2D.Y + e.Velocity2D.Y * targetFutureFrames;

                    Vector2 predictedPosition = new Vector2();
                    // The point the AI would reach IntersectDistance ahead along its facing.
                    predictedPosition.X = ai.Position2D.X + ai.SimulationState.FaceDirection.X * IntersectDistance;
                    predictedPosition.Y = ai.Position2D.Y + ai.SimulationState.FaceDirection.Y * IntersectDistance;

                    Vector2 offset = new Vector2();
                    offset.X = targetPosition.X - predictedPosition.X;
                    offset.Y = targetPosition.Y - predictedPosition.Y;

                    float predictedDist = (float)Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y);
                    // The score falls to 0 once the predicted miss distance reaches 300 ×
                    // OneMinusPiloting. With that limit at 150, a miss of 75 gives sqrt(0.5) ≈
                    // 0.71 before ManueverResponseMultiplier is applied.
                    float toRet = ai.ManueverResponseMultiplier() * (float)Math.Sqrt(Math.Max(0, 1 - predictedDist / (300 * ai.OneMinusPiloting)));

                    const bool aggresiveTarget = false;
                    // Adds the generic avoidance term, using half of the slanted Length.
                    return toRet + AIShip.DoGenericAvoidanceLogic(this, ai, Length * 0.5f, false, false, aggresiveTarget);
                }
            }
            return 0;
        }

        public override Ability Clone()
        {
            // The protected constructor recomputes Length, Cos, Sin and Angle from the copied
            // settings.
            return new XStrike(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, PerpDistance, IntersectDistance, LengthIntersectRatio, Width, Damage);
        }
    }
}
