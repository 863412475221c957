/*
 * Channeled laser that stays on for Duration seconds along the owner's facing, while the owner is
 * disarmed and turns more slowly. Local and remote activation share CommonActivate, which starts
 * the timer, buffs, attached line and sounds. Both sides run CommonUpdate each frame to move the
 * beam's end point and a sound node. Only the owning client runs hit passes, once every
 * TickInterval, and sends tick hit packets. With CollideWithEnvironment, each update cuts the beam
 * short at the first obstacle. SpecialCaseTransferLogic hands the running beam state to a new
 * owner.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.Cameras;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Networking;
using CydeTia.Graphics.ThreeDimensional.LineSystem;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class BebopBeam : LaserAbility
    {
        /// <summary>
        /// This shared width replaces whatever width the public constructor receives.
        /// </summary>
        public static float ActualWidth = 14f;
        public float Damage;
        public float Duration;
        /// <summary>
        /// Any value above zero means the beam is firing; it blocks reactivation and drives
        /// CommonUpdate.
        /// </summary>
        public float DurationLeft;
        public float ElapsedTickInterval;
        public float TickInterval;
        /// <summary>
        /// This node is moved each frame to the point on the beam nearest the audio listener, and
        /// the loop sound plays from it.
        /// </summary>
        public PositionNode SoundNode;
        public PositionNode EndPoint;
        public Line Line;
        public bool CollideWithEnvironment;

        public BebopBeam(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float damage, float duration, float tickInterval, bool collideWithEnvironment = false)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.Damage = damage;
            this.Duration = duration;
            // The tick is floored at one 60 Hz frame, so a smaller value becomes about 0.0167 s.
            this.TickInterval = (float)Math.Max(tickInterval, (1.0 / 60.0));
            this.Width = BebopBeam.ActualWidth;
            this.IsAEAbility = false;
            this.CollideWithEnvironment = collideWithEnvironment;
        }

        private BebopBeam(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id,
            float damage, float duration, float tickInterval, bool collideWithEnvironment)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            this.Damage = damage;
            this.Duration = duration;
            this.TickInterval = tickInterval;

            this.SoundNode = new PositionNode(Vector3.Zero);
            // Both nodes start dead and go live only while the beam fires.
            this.SoundNode.Live = 0;

            this.EndPoint = new PositionNode(Vector3.Zero);
            this.EndPoint.Live = 0;

            this.CollideWithEnvironment = collideWithEnvironment;
            // Environment-colliding beams rest at single-target; CommonUpdate raises multi-target
            // only while the length is cut to the obstacle distance.
            if (CollideWithEnvironment)
            {
                CanHitMultipleTargets = 0;
            }
        }

        public override bool UniqueCanActivate()
        {
            if (this.DurationLeft > 0)
            {
                if (this.CanAddErrorMessage())
                {
                    // The progress shown is the fraction of beam time spent; with a 4 s beam and 1
                    // s left, it is 0.75.
                    this.AddErrorMessage(ErrorMessage.AbilityOnCooldown, delegate() { return 1.0f - this.DurationLeft / this.Duration; }, 0);
                }
                return false;
            }
            return (base.UniqueCanActivate());
        }

        public override void Activate()
        {
            this.CommonActivate();
            // The activation packet is written right after the local start so remote copies can
            // run CommonActivate.
            this.WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            this.CommonActivate();
        }

        private void CommonActivate()
        {
            // Remote starts lose the estimated latency, so all copies end close together.
            this.DurationLeft = this.Duration - this.EstimatedLatency;

            // Both buffs last exactly as long as the beam.
            BuffManager.State_Disarm.Apply(this.OwnerUID, this.OwnerUID, this.DurationLeft, 0, 0);
            BuffManager.S_RotationHinder50.Apply(this.OwnerUID, this.OwnerUID, this.DurationLeft, 0, 0);

            this.EndPoint.Live = 1;
            this.SoundNode.Live = 1;
            // The line joins the owner to EndPoint for the same remaining time.
            this.Line = LineBatch.AddAttachedLine(ClientManager.EByID[this.OwnerUID], this.EndPoint, this.Width, this.Duration - this.EstimatedLatency, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, LineDataManager.BebopBeam, GlobalCooldownLong, GlobalCooldownLong, 1, 1.0f, true, 0.0f);

            AudioManager.PlaySmartSound3D(SBType.Shot, "bebopBeamFire", ClientManager.EByID[this.OwnerUID], 1.0f);
            AudioManager.PlaySmartSound3D(SBType.Loop, "bebopBeamLoop", this.SoundNode, 1.0f);

            this.ElapsedTickInterval = 0;
            // One update runs at once, so the end point and sound node are placed on the
            // activation frame.
            this.CommonUpdate();
        }

        public override void UpdateLocalAbilityLogic()
        {
            this.CommonUpdate();

            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            this.CommonUpdate();

            base.UpdateRemoteAbilityLogic();
        }

        private void CommonUpdate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];

            // This runs while time remains and the owner is alive; otherwise the nodes are killed.
            if (this.DurationLeft > 0 && owner.Live == 1)
            {
                this.DurationLeft -= ClientManager.ElapsedGameTimeSeconds;

                // The vector from the owner to the listener is projected onto the beam axis in the
                // following lines.
                Vector2 vectorOwnerToListener = AudioManager.ListenerTarget.GetPosition2D() - owner.Position2D; 
                Vector2 faceDirection = owner.DisplayState.FaceDirection;

                // The full length is saved here and restored at the end, so shortening for
                // obstacles never sticks.
                float originalLength = this.Length;
                if (CollideWithEnvironment)
                {
                    CanHitMultipleTargets = 1;
                    // The beam length becomes the clear line-of-sight distance along the facing,
                    // at most the full length, and every target up to that point may be hit.
                    Length = ClientManager.CheckLineOfSightDistance(owner.Faction.Type, owner.Position2D, Width / 2, owner.Position2D + faceDirection * Length, ObstructType.Laser, owner.UID);
                }

                // The projection is clamped to the beam; a listener 30 units ahead of a 20-unit
                // beam gives 20, and one behind the owner gives 0.
                float projectedDistance = MathHelper.Clamp(vectorOwnerToListener.X * faceDirection.X + vectorOwnerToListener.Y * faceDirection.Y, 0, this.Length);
                this.SoundNode.SetPosition(new Vector3(owner.Position2D.X + faceDirection.X * projectedDistance, 0.0f, owner.Position2D.Y + faceDirection.Y * projectedDistance));

                // The visual end point uses the display facing, while hit passes use the
                // simulation facing.
                this.EndPoint.SetPosition(new Vector3(owner.Position2D.X + faceDirection.X * this.Length, 0.0f, owner.Position2D.Y + faceDirection.Y * this.Length));

                // Only the client that owns the entity computes hits; other clients just move the
                // visuals.
                if (owner.IsLocal == 1)
                {
                    this.ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;

                    if (this.ElapsedTickInterval >= this.TickInterval)
                    {
                        this.ActivationPosition = owner.Position2D;
                        this.ActivationDirection = owner.SimulationState.FaceDirection;

                        ClientManager.GetLaserCollisions(this);

                        this.DoLocalHitLogic();

                        this.WriteTickHitPacket();
                        this.ClearHitLists();

                        // The tick interval is subtracted rather than the counter reset, keeping
                        // the remainder for the next tick.
                        this.ElapsedTickInterval -= TickInterval;
                    }
                }

                this.Length = originalLength;
                if (CollideWithEnvironment)
                {
                    this.CanHitMultipleTargets = 0;
                }
            }
            else
            {
                // Killing the nodes here ends the beam visuals and loop sound position once time
                // runs out or the owner dies.
                this.SoundNode.Live = 0;
                this.EndPoint.Live = 0;
            }
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // The AI decides to start charging using the base scoring.
            return (base.ShouldActivateUniqueLogic(ai));
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The hit direction passed is from the victim toward the owner.
            ClientManager.EByID[entityUID].DealDirectDamage(this, this.Damage, this.OwnerUID, ClientManager.EByID[this.OwnerUID].Position2D - ClientManager.EByID[entityUID].Position2D, true);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            // Enemy projectiles touching the beam are destroyed.
            projectile.Kill(false);
        }

        public override Ability Clone()
        {
            return new BebopBeam(this.Name, this.Type, this.Alignment, this.Length, this.Width, this.CanHitMultipleTargets, this.HitsEnemies, this.HitsFriendlies, this.HitsEnemyProjectiles, this.HitsFriendlyProjectiles, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.Damage, this.Duration, this.TickInterval, this.CollideWithEnvironment);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            BebopBeam originalBeam = originalAbility as BebopBeam;
            // The new owner inherits the remaining time, end point, line and sound node, so the
            // beam continues. The line is re-attached to the new owner.
            this.DurationLeft = originalBeam.DurationLeft;
            this.EndPoint = originalBeam.EndPoint;
            this.Line = originalBeam.Line;
            if (this.Line != null)
            {
                this.Line.BaseTarget = newOwner;
            }
            this.SoundNode = originalBeam.SoundNode;
        }
    }
}
