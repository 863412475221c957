/*
 * Fires a pair of parallel laser bolts from just ahead of the owner ship, either locally or when
 * an activation packet arrives, and scores the weapon for AI ships. Activate places the bolts on
 * either side of the aim line, a hull-scaled distance forward, adds them to ClientManager and
 * writes one activation packet. ActivateRemote repeats the same placement from the read packet,
 * numbers the bolts ProjectileID and the next ID, and applies prediction. Both paths end in
 * DoSoundLogic, which plays a shot cue every time and a loop cue throttled by
 * TimeOfLastSmartSound. WriteUniqueActivationData and ReadActivationPacket must handle fields in
 * the same order.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary> Cyclone laser </summary>
    public class FireDualCannon : ProjectileAbility
    {
        /// <summary>
        /// Cue played on every volley, whether the volley is fired locally or rebuilt from a
        /// packet.
        /// </summary>
        public string ShotSoundCueName;
        /// <summary>
        /// Looping cue, which DoSoundLogic plays only when TimeBetweenSmartSounds has passed since
        /// TimeOfLastSmartSound.
        /// </summary>
        public string SmartSoundCueName;
        /// <summary>
        /// Held in seconds; the public constructor derives it from a projectile count and Cooldown,
        /// while the protected one takes it already in seconds.
        /// </summary>
        public float TimeBetweenSmartSounds;
        /// <summary>
        /// Game time of the last loop sound, kept per instance. Because it starts at 0, the first
        /// shot plays the loop once game time has reached TimeBetweenSmartSounds. Clone does not
        /// copy it, so each clone starts at 0.
        /// </summary>
        private float TimeOfLastSmartSound = 0;
        /// <summary>
        /// Distance of each bolt from the aim line, so the two bolts end up twice this apart; e.g.
        /// 6 gives 12 units between them.
        /// </summary>
        public float PerpDistanceBetweenBolts;
        /// <summary>
        /// Multiplied by the hull's DefaultScale to get how far ahead of ActivationPosition both
        /// bolts spawn; e.g. 0.5 on a hull of scale 40 gives 20 units.
        /// </summary>
        public float ForwardOffsetRatio;

        /// <summary>
        /// Template overload: it takes a skip count instead of seconds for the loop sound, and no
        /// max distance, global cooldown or ID, which only the protected overload receives.
        /// </summary>
        public FireDualCannon( string name, AbilityType type, AbilityAlignment alignment, 
                                float pLifetime,
                                float pAcceleration,
                                float pMaxSpeed,
                                float pScale,
                                float pDamage,
                                ushort pImpactRadius,
                                string pAnimationName,
                                float cooldown,
                                float energyCost,
                                float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                string shotSoundCueName, string smartSoundCueName, int numProjectilesToSkipBetweenSmartSounds,
                                float perpDistanceBetweenBolts, float forwardOffsetRatio )
            : base( name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            ActivationState = CydeTia.Gameplay.Input.ButtonWrapperState.Pressed;
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            // Adds half a cooldown so float timing jitter cannot skip a loop; skipping 2
            // projectiles with a 0.1 s cooldown gives 0.25 s.
            TimeBetweenSmartSounds = (numProjectilesToSkipBetweenSmartSounds + 0.5f) * Cooldown;
            PerpDistanceBetweenBolts = perpDistanceBetweenBolts;
            ForwardOffsetRatio = forwardOffsetRatio;
            IsLaserAbility = true;
        }

        /// <summary>
        /// Used by Clone. It takes TimeBetweenSmartSounds already in seconds, so the value is
        /// copied rather than derived again from a count.
        /// </summary>
        protected FireDualCannon( string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, 
                                  float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, 
                                  float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                                  string shotSoundCueName, string smartSoundCueName, float timeBetweenSmartSounds, 
                                  float perpDistanceBetweenBolts, float forwardOffsetRatio )
            : base ( name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, 
                     cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID )
        {
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            TimeBetweenSmartSounds = timeBetweenSmartSounds;
            PerpDistanceBetweenBolts = perpDistanceBetweenBolts;
            ForwardOffsetRatio = forwardOffsetRatio;
        }

        /// <summary>
        /// Local firing path. Both bolts share one velocity, forward offset and perpendicular
        /// offset, and differ only in the sign of the perpendicular term.
        /// </summary>
        public override void Activate()
        {
            Gameplay.Entities.Entity owner = ClientManager.EByID[OwnerUID];
            // Because the offset uses the hull's DefaultScale, the spawn point moves further
            // forward on larger hulls.
            float radius = owner.GetHull().DefaultScale;
            float forwardOffsetLength = radius * ForwardOffsetRatio;
            // Both bolts start at MaxSpeedOfProjectile along the aim, scaled by the length of
            // ActivationDirection.
            Vector2 projectileVelocity = new Vector2(ActivationDirection.X * MaxSpeedOfProjectile, ActivationDirection.Y * MaxSpeedOfProjectile);
            
            // Perpendicular to the aim direction (Y, -X), so the bolts sit
            // PerpDistanceBetweenBolts on each side of centre.
            Vector2 perpVector = new Vector2(ActivationDirection.Y * PerpDistanceBetweenBolts, -ActivationDirection.X * PerpDistanceBetweenBolts);
            Vector2 forwardOffset = new Vector2(ActivationDirection.X * forwardOffsetLength, ActivationDirection.Y * forwardOffsetLength);
            Vector2 position = new Vector2();

            // The first bolt takes the + side of perpVector, and ActivateRemote builds its first
            // bolt on the same side.
            position.X = ActivationPosition.X + forwardOffset.X + perpVector.X;
            position.Y = ActivationPosition.Y + forwardOffset.Y + perpVector.Y;
            Projectile proj1 = new GattlingLaserBeam(OwnerUID, ref position, ref ActivationDirection, this, projectileVelocity);
            ClientManager.AddProjectile(proj1);

            // The packet carries the ProjectileID at this point, between the two bolts; remote
            // clients give bolt two the next ID.
            WriteActivationPacket();

            // The second bolt mirrors the first across the aim line.
            position.X = ActivationPosition.X + forwardOffset.X - perpVector.X;
            position.Y = ActivationPosition.Y + forwardOffset.Y - perpVector.Y;
            Projectile proj2 = new GattlingLaserBeam(OwnerUID, ref position, ref ActivationDirection, this, projectileVelocity);
            ClientManager.AddProjectile(proj2);

            // Only the first bolt drives the sounds, so a volley of two bolts produces one shot
            // sound.
            DoSoundLogic(proj1);
        }

        /// <summary>
        /// Remote path: it rebuilds the same two bolts from the values ReadActivationPacket stored,
        /// gives them IDs and predicts them forward. It sends no packet.
        /// </summary>
        public override void ActivateRemote( float latency )
        {
            Gameplay.Entities.Entity owner = ClientManager.EByID[OwnerUID];
            float radius = owner.GetHull().DefaultScale;
            float forwardOffsetLength = radius * ForwardOffsetRatio;
            Vector2 projectileVelocity = new Vector2(ActivationDirection.X * MaxSpeedOfProjectile, ActivationDirection.Y * MaxSpeedOfProjectile);

            Vector2 perpVector = new Vector2(ActivationDirection.Y * PerpDistanceBetweenBolts, -ActivationDirection.X * PerpDistanceBetweenBolts);
            Vector2 forwardOffset = new Vector2(ActivationDirection.X * forwardOffsetLength, ActivationDirection.Y * forwardOffsetLength);
            Vector2 position = new Vector2();

            position.X = ActivationPosition.X + forwardOffset.X + perpVector.X;
            position.Y = ActivationPosition.Y + forwardOffset.Y + perpVector.Y;
            Projectile proj1 = new GattlingLaserBeam(OwnerUID, ref position, ref ActivationDirection, this, projectileVelocity);
            // The first bolt takes ProjectileID exactly as read.
            proj1.ID = ProjectileID;
            // Both bolts get the same activation time, latency and 0.2 argument, so they are
            // predicted alike.
            proj1.ApplyPrediction( NetworkActivationTime, latency, 0.2f );
            ClientManager.AddProjectile(proj1);

            position.X = ActivationPosition.X + forwardOffset.X - perpVector.X;
            position.Y = ActivationPosition.Y + forwardOffset.Y - perpVector.Y;
            // The second bolt takes the following ID, wrapping so it stays within the ushort range
            // (0 to 65534).
            ProjectileID++;
            // e.g. an ID of 65534 becomes 65535 and then wraps to 0. After this call, ProjectileID
            // holds the second bolt's ID.
            ProjectileID %= 65535;

            Projectile proj2 = new GattlingLaserBeam(OwnerUID, ref position, ref ActivationDirection, this, projectileVelocity);
            proj2.ID = ProjectileID;
            proj2.ApplyPrediction( NetworkActivationTime, latency, 0.2f );
            ClientManager.AddProjectile(proj2);

            DoSoundLogic(proj1);
        }

        /// <summary>
        /// Shared by Activate and ActivateRemote, so local and remote volleys draw on the same loop
        /// throttle of this instance.
        /// </summary>
        private void DoSoundLogic(CydeTia.Gameplay.Projectiles.Projectile projectile)
        {
            // The loop sound plays at most once per TimeBetweenSmartSounds; the per-shot sound
            // always plays.
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSmartSound >= TimeBetweenSmartSounds)
            {
                // The loop cue is given the projectile itself, while the shot cue below is given
                // only its position.
                AudioManager.PlaySmartSound3D(SBType.Loop, SmartSoundCueName, projectile);
                // This is updated only when the loop plays, so the gap is measured from the last
                // loop, not from the last shot.
                TimeOfLastSmartSound = ClientManager.TotalElapsedGameTimeSeconds;
            }
            AudioManager.PlaySound3D(SBType.Shot, ShotSoundCueName, ref projectile.Position, 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // Write order must match ReadActivationPacket.
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
            // ProjectileID is written last; the receiver gives the second bolt this value plus
            // one.
            WriteProjectileID();
        }

        /// <summary>
        /// Reads position, time, direction and ID, which are the inputs ActivateRemote and
        /// CreateRemoteProjectile use.
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadActivationDirection();
            ReadProjectileID();
        }

        /// <summary>
        /// Builds a single bolt at ActivationPosition, with no forward or perpendicular offset.
        /// </summary>
        public override CydeTia.Gameplay.Projectiles.Projectile CreateRemoteProjectile()
        {
            // The final argument passes the direction scaled by the muzzle speed, as in Activate.
            return new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, ActivationDirection * MaxSpeedOfProjectile);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Weighted 2.5 times the base so the AI prefers this weapon as its active projectile.
            return base.ShouldSetAsActiveProjectileAbility(ai)*2.5f;
        }

        public override float ShouldActivateUniqueLogic( AIShip ai )
        {
            // Seconds since ActivationTime, the time of the last activation.
            float diff = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;
            // A gap of zero, a negative gap or one of a second or more falls through, so the
            // division never runs with diff at zero.
            if (diff < 1 && diff > 0)
            {
                // Within one second of the last shot, the weight is divided by diff squared, which
                // strongly raises it to keep firing; e.g. at 0.5 s it is multiplied by 4.4.
                return base.ShouldActivateUniqueLogic(ai) / (diff * diff) * 1.1f;
            }

            // Outside that window, the base weight is raised by only 10%.
            return base.ShouldActivateUniqueLogic( ai )*1.1f;
        }

        /// <summary>
        /// Copies the settings but not TimeOfLastSmartSound, which restarts at 0 on the clone.
        /// </summary>
        public override Ability Clone()
        {
            return new FireDualCannon( Name, Type, Alignment,
                                            LifetimeOfProjectile,
                                            AccelerationRateOfProjectile,
                                            SpeedCapOfProjectile,
                                            MaxDistanceOfProjectile,
                                            ProjectileScale,
                                            ProjectileDamage,
                                            ProjectileImpactRadius,
                                            ProjectileAnimationName,
                                            Cooldown,
                                            EnergyCost,
                                            HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                                            ShotSoundCueName, SmartSoundCueName, TimeBetweenSmartSounds,
                                            PerpDistanceBetweenBolts, ForwardOffsetRatio );
        }
    }
}
