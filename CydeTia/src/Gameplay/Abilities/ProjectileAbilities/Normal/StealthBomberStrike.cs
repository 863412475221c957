/*
 * Projectile ability that sends three ghost copies of the owner's model in a V formation along a
 * straight path for FlightTime seconds and fires volleys of rockets from them. Activate moves the
 * start point back and creates a Field, and that Field blocks reactivation while it exists.
 * CreateField spawns the three after-images, and CommonUpdate tears them down once the field stops
 * being live. Every TimeBetweenProjectiles the owning client fires three ASPRocket projectiles and
 * writes an update packet. Other clients read that packet, rebuild the three launch points from
 * the leader's position and direction, and apply latency prediction.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.GUI;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Networking;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class StealthBomberStrike : ProjectileAbility
    {
        /// <summary>
        /// ElapsedTickInterval accumulates frame time between volleys; the other four are the path
        /// length, its duration in seconds, the wingmen's distance from the leader and the volley
        /// interval.
        /// </summary>
        public float FlightDistance, FlightTime, FlightRadius, TimeBetweenProjectiles, ElapsedTickInterval;
        public Field Field;
        /// <summary>
        /// Slot 0 is the leader image and slots 1 and 2 are its wingmen; the protected constructor,
        /// which Clone uses, allocates the three slots.
        /// </summary>
        public GameModelAfterImage[] Images;
        public StealthBomberStrike(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float flightDistance, float flightTime, float flightRadius, float timeBetweenProjectiles)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius,
                pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            FlightDistance = flightDistance;
            FlightTime = flightTime;
            FlightRadius = flightRadius;
            TimeBetweenProjectiles = timeBetweenProjectiles;
            IsRocketAbility = true;

            IsHologramAbility = true;
        }
        protected StealthBomberStrike(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale,
            float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort ID, float flightDistance, float flightTime,
            float flightRadius, float timeBetweenProjectiles)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
        pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            FlightDistance = flightDistance;
            FlightTime = flightTime;
            FlightRadius = flightRadius;
            TimeBetweenProjectiles = timeBetweenProjectiles;
            Images = new GameModelAfterImage[3];
        }
        /// <summary>
        /// Refuses activation while a Field still exists. The error message's progress callback
        /// reports the elapsed fraction, e.g. Duration 4 with DurationLeft 1 gives 0.75, and it
        /// reports 1 once the field has been cleared.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () =>
                    {
                        return Field != null ? ((Field.Duration - Field.DurationLeft) / Field.Duration) : 1f;
                    }, 0f);
                }
                return false;
            }
            return base.UniqueCanActivate();
        }
        public override void Activate()
        {
            if (Button != null)
            {
                // The aim comes from the button, with its Y negated before use.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            // Moving the start back by half the flight distance centres the path on the aimed
            // point: with FlightDistance 1000 the images start 500 behind it and finish 500 past
            // it.
            ActivationPosition.X -= (ActivationDirection.X * FlightDistance * 0.5f);
            ActivationPosition.Y -= (ActivationDirection.Y * FlightDistance * 0.5f);
            // The packet is written after the shift, so remote clients receive the shifted start
            // rather than the aimed point.
            WriteActivationPacket();
            CreateField(null, ActivationPosition, 1f);
            // Presetting the accumulator to a full interval makes the first volley fire on the
            // next local update.
            ElapsedTickInterval = TimeBetweenProjectiles;

            if (OwnerUID == ClientManager.LocalShip.UID)
                AudioManager.PlaySmartSound3D(SBType.Ability, "create1", ClientManager.EByID[OwnerUID], 1f);
        }
        public override void ActivateRemote(float latency)
        {
            // The remote field starts partly elapsed: a latency of 0.2 s with FlightTime 2 gives a
            // ratio of 0.9, so the field lasts 1.8 s.
            CreateField(null, ActivationPosition, 1f - NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime) / FlightTime);
        }
        /// <summary>
        /// Creates the field and three after-images, each lasting FlightTime scaled by
        /// durationLeftRatio; a ratio below 1 places the formation further along the path so it
        /// matches the owner's copy.
        /// </summary>
        public override void CreateField(Interfaces.IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            float totalTime = FlightTime * durationLeftRatio;
            Field = new Field(FieldType.Null, false, false, OwnerUID, ID, totalTime,
                1f, 0, position, null, null, null, Color.White, "", new FieldEffect[0]);
            // Distance per sixtieth of a second over the whole flight, e.g. 1200 over 2 s gives
            // 10.
            float speed = FlightDistance / (FlightTime * 60);
            // Heading for the models, with Y negated to match the 3D yaw.
            float rotation = (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X);
            ClientManager.ActiveFields.AddLast(Field);

            float invDurationLeftRatio = 1f - durationLeftRatio;
            // The distance already covered during the elapsed part: a ratio of 0.9 with a distance
            // of 1000 gives 100. At ratio 1 the leader starts exactly at position.
            float remainder = invDurationLeftRatio * FlightDistance;
            Vector2 _EndPosition;
            _EndPosition.X = position.X + ActivationDirection.X * remainder;
            _EndPosition.Y = position.Y + ActivationDirection.Y * remainder;
            AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", _EndPosition, 1f);

            Entities.Entity e = ClientManager.EByID[OwnerUID];
            Vector2 direction;
            // This offset points backward from the leader by FlightRadius. Rotating it by -45° and
            // then by a further +90° places the wingmen 45° to either side behind the leader,
            // forming the V.
            direction.X = -ActivationDirection.X * FlightRadius;
            direction.Y = -ActivationDirection.Y * FlightRadius;
            // The 2D Y axis maps to world Z, so the models move in the XZ plane.
            Vector3 velocity = new Vector3(ActivationDirection.X * speed, 0, ActivationDirection.Y * speed);
            Images[0] = TransperencyAndDistortionManager.Instance.AddAfterImage(e.GetGameModel(), new Vector3(_EndPosition.X, 0f, _EndPosition.Y), new Vector3(0f, rotation, 0f), velocity, totalTime, 0f, false);
            direction = MathUtil.RotateVector2(direction, MathHelper.PiOver4 * -1);
            Images[1] = TransperencyAndDistortionManager.Instance.AddAfterImage(e.GetGameModel(), new Vector3(_EndPosition.X + direction.X, 0f, _EndPosition.Y + direction.Y), new Vector3(0f, rotation, 0f), velocity, totalTime, 0f, false);
            direction = MathUtil.RotateVector2(direction, MathHelper.PiOver2);
            Images[2] = TransperencyAndDistortionManager.Instance.AddAfterImage(e.GetGameModel(), new Vector3(_EndPosition.X + direction.X, 0f, _EndPosition.Y + direction.Y), new Vector3(0f, rotation, 0f), velocity, totalTime, 0f, false);

            // Each image gets a distortion burst and is registered as an AI decoy; for the local
            // owner it also gets a dashed line showing the path ahead.
            for (int i = 0; i < Images.Length; i++)
            {
                ParticleCreator.Burst(Images[i].GetPosition2D(), velocity, BurstDataManager.E_DistortSphere, Color.White, e.BoundingSphere.Radius);
                ClientManager.AddAIDecoy(OwnerUID, Images[i], 0.266f, 0.5f, 0.5f);
                if (OwnerUID == ClientManager.LocalShip.UID)
                {
                    LineBatch.AddDirLine(Images[i].GetPosition2D(), ActivationDirection, FlightDistance, 4f,
                        totalTime, e.Faction.BrightTint, LineDataManager.DashForward, 2f, 1f, 1f, true);
                }
            }
        }
        public override void UpdateLocalAbilityLogic()
        {
            // CommonUpdate runs first so an expired field and its images are cleared before the
            // Field check, and that check guards every Images access below.
            CommonUpdate();

            if (Field != null)
            {
                ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
                // Fires at most one volley per update; subtracting the interval keeps the
                // remainder, e.g. an interval of 0.5 and an accumulator of 0.52 fire once and
                // leave 0.02.
                if (ElapsedTickInterval >= TimeBetweenProjectiles)
                {
                    NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
                    ActivationPosition = Images[0].GetPosition2D();
                    ActivationDirection = Images[0].GetFaceDirection();
                    // Written while ActivationPosition and ActivationDirection hold the leader's
                    // values, which is all remote clients need to rebuild the other two launch
                    // points.
                    WriteUpdatePacket();
                    AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
                    ClientManager.AddProjectile(new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
                    // The wingmen's rockets reuse the leader's facing direction.
                    ActivationPosition = Images[1].GetPosition2D();
                    AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
                    ClientManager.AddProjectile(new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
                    ActivationPosition = Images[2].GetPosition2D();
                    AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
                    ClientManager.AddProjectile(new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
                    ElapsedTickInterval -= TimeBetweenProjectiles;
                }
            }
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }
        /// <summary>
        /// Remote counterpart of a volley. It rebuilds the wingmen positions from the leader's
        /// position, using the same backward offset and ±45° rotations as CreateField, and gives
        /// each rocket the next projectile ID and a latency prediction. ActivationPosition is left
        /// at the last wingman's point.
        /// </summary>
        private void DoUpdatePacketLogic(float latency)
        {
            Vector2 sharedPosition = ActivationPosition;

            Vector2 direction;
            direction.X = -ActivationDirection.X * FlightRadius;
            direction.Y = -ActivationDirection.Y * FlightRadius;

            ProjectileID++;
            // IDs wrap, so they stay within 0 to 65534.
            ProjectileID %= 65535;

            AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
            ASPRocket p = new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            p.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            p.ID = ProjectileID;
            ClientManager.AddProjectile(p);
            direction = MathUtil.RotateVector2(direction, MathHelper.PiOver4 * -1);
            ActivationPosition.X = sharedPosition.X + direction.X;
            ActivationPosition.Y = sharedPosition.Y + direction.Y;
            ProjectileID++;
            ProjectileID %= 65535;
            AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
            ASPRocket p2 = new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            p2.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            p2.ID = ProjectileID;
            ClientManager.AddProjectile(p2);
            direction = MathUtil.RotateVector2(direction, MathHelper.PiOver2);
            ActivationPosition.X = sharedPosition.X + direction.X;
            ActivationPosition.Y = sharedPosition.Y + direction.Y;
            ProjectileID++;
            ProjectileID %= 65535;
            AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1f);
            ASPRocket p3 = new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            p3.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            p3.ID = ProjectileID;
            ClientManager.AddProjectile(p3);
        }
        /// <summary>
        /// Runs on the owning and remote clients alike. When IsLive returns 0, each image gets a
        /// closing burst and the field and image references are dropped, which allows activation
        /// again.
        /// </summary>
        private void CommonUpdate()
        {
            if (Field != null && Field.IsLive() == 0)
            {
                for (int i = 0; i < Images.Length; i++)
                {
                    ParticleCreator.Burst(Images[i].GetPosition2D(), Images[i].Velocity, BurstDataManager.E_DistortSphere, Color.White, Images[i].GetRadius());
                    Images[i] = null;
                }
                Field = null;
            }
        }
        /// <summary>
        /// The field order must match ReadActivationPacket.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
        }
        /// <summary>
        /// The order matches ReadUpdatePacket, which reads the projectile ID last and then spawns
        /// the three rockets.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            WriteProjectileID();
        }
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            ReadProjectileID();
            DoUpdatePacketLogic(latency);
        }
        public override Projectiles.Projectile CreateRemoteProjectile()
        {
            // A single rocket built from the current activation position and direction.
            return new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }
        public override float ShouldSetAsActiveProjectileAbility(Entities.Ships.AIShips.AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }
        /// <summary>
        /// With a target, this sets ActivationDirection toward it as a side effect and returns a
        /// weight. The weight becomes 0 at twice MaxDistanceOfProjectile or beyond, and with a
        /// positive exponent it is also 0 when facing straight at the target. Example: dot 0,
        /// target at MaxDistanceOfProjectile and a maneuver multiplier of 1 give 1 × 0.5 × 1 × 1.5
        /// = 0.75.
        /// </summary>
        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                ActivationDirection = ai.NormalizedVectorToSimulatedTarget;
                float faceWeight = (float)Math.Pow(1f - ai.FaceDirectionDotToSimulatedTarget, ai.OneMinusSqrtPiloting * 0.25f) *
        Math.Max(0f, 1f - (ai.DistanceToSimulatedTarget / (MaxDistanceOfProjectile + MaxDistanceOfProjectile)))
        * ai.ManueverResponseMultiplier() * 1.5f;
                return faceWeight;
            }
            return 0f;
        }
        /// <summary>
        /// Passes GlobalCooldown and ID through the protected constructor, which also allocates
        /// Images.
        /// </summary>
        public override Ability Clone()
        {
            return new StealthBomberStrike(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius,
                ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, FlightDistance, FlightTime, FlightRadius, TimeBetweenProjectiles);
        }
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entities.Entity newOwner)
        {
            // originalAbility must be a StealthBomberStrike, otherwise the cast yields null and
            // the next line throws; afterwards both abilities share the same Field and the same
            // Images array.
            StealthBomberStrike sss = originalAbility as StealthBomberStrike;
            Field = sss.Field;
            Images = sss.Images;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
