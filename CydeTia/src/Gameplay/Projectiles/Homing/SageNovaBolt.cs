/*
 * Homing bolt that starts at its speed cap, wears its owner's faction tint and hits only enemies.
 * It carries two lens-streak sprites and an engine-style emitter. Only on the owner's local
 * client, every 0.75 seconds while more than 1.25 seconds of life remain, it searches for enemies
 * within 1000 units of itself. It filters those hits, retargets to the nearest one and sends an
 * update packet. That packet holds only TargetUID, and remote copies read it back in
 * ReadUpdatePacket, so the write and the read must stay one ushort each.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    public class SageNovaBolt : HomingProjectile
    {
        #region Fields and Properties
        /// <summary>
        /// Seconds between retarget searches.
        /// </summary>
        protected const float TimeBetweenTargetUpdates = 0.75f;
        /// <summary>
        /// Accumulates elapsed game time since the last search. Initialize resets it to 0.
        /// </summary>
        protected float TimeSinceLastTargetUpdate;
        #endregion


        #region Constructors
        public SageNovaBolt(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            // This uses the raw direction argument, so its length scales the start speed. A unit
            // direction gives exactly SpeedCap.
            Velocity = direction * SpeedCap;

            //Sage bolts can track untargettable enemies
            CanTrackUntargetable = true;
        }
        #endregion





        #region Methods

        #region Initialization
        protected override void Initialize()
        {
            //Sprite/color parameters
            BlendMode = BlendType.Additive;
            // The owner must still be present in EByID when Initialize runs.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            //Only hits enemy entities
            HitsFriendly = 0;
            HitsEnemy = 1;

            //Angular velocity
            AngularVelocity = 0.4f;

            //Physics data
            Mass = float.MaxValue; //Bodies can't stop it

            //Audio
            if (ClientManager.EByID[OwnerUID].CurrentProjectileID % 3 == 0)
                AudioManager.PlaySmartSound3D(SBType.Loop, "sageNova", this, 1f); 

            //VFX particle stream
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Pendulum, BlendType.Additive,
                TintColor, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 
                0.2f, Lifetime, 3.0f, 3.0f, 0f, 0f, 0f, 0f, 0.3f, this, 0);

            // The second streak uses a size of 4 against the first's 3, and the opposite sign for
            // the final float.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Pendulum, BlendType.Additive,
                TintColor, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero,
                0.2f, Lifetime, 4.0f, 4.0f, 0f, 0f, 0f, 0f, -0.175f, this, 0);

            // This emitter lasts the bolt's Lifetime and uses the Engine stream data with
            // TintColor for both colours.
            VStreamBatch.AddEmitter(Lifetime, 0.275f, "gradiantInverse", BlendType.Additive, this, TintColor, TintColor, 0f, VStreamData.Engine, 0.4f,
                0f, 10f, 0f, 0f, 0f, -1f, 1f, -0.2f, .5f, .5f, 1f, 1f, 0f, true, true);

            //Init timers
            TimeSinceLastTargetUpdate = 0f;
        }
        #endregion


        #region Update
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //Resync target every interval (Mostly so projectiles can avoid invalid targets)
            if (ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                // The timer advances by the client's elapsed game time rather than by timeSmooth.
                TimeSinceLastTargetUpdate += ClientManager.ElapsedGameTimeSeconds;
                // No retargeting happens in the last 1.25 seconds of life. The timer keeps growing
                // then, but nothing reads it.
                if (LifetimeRemaining > 1.25f && TimeSinceLastTargetUpdate >= TimeBetweenTargetUpdates)
                {
                    //Get owner and abilities
                    Ability ra = ClientManager.EByID[OwnerUID].Abilities[AbilityID];

                    //Slightly huge cast range so the sage bolts and home onto targets much more consistently. When it's actually time to use this ability still requires precise user aim.
                    ClientManager.GetEnemyCircleCollisions(ra, Position, 1000f, true, true);
                    // Each filter narrows ra.HitEnemyEntityUIDs in place. These lists belong to
                    // the owner's ability, so every bolt from that ability shares them.
                    ra.FilterOutPrioritySmart(ra.HitEnemyEntityUIDs, PeriodicUpdatePacketVelocityDeltaSquared);
                    ra.FilterOutWObjectHitsSmart(ra.HitEnemyEntityUIDs);
                    ra.FilterHitsByLOS(ra.HitEnemyEntityUIDs, ClientManager.EByID[OwnerUID].Faction.Type, Position, BoundingSphere.Radius, ObstructType.Projectile);
                    // Index 0 is read below as the chosen target, so this call is relied on to put
                    // the nearest hit first.
                    ra.GetNearestHit(ra.HitEnemyEntityUIDs, Position);
                    if (ra.HitEnemyEntityUIDs.Count > 0)
                    {
                        // The target changes only when a hit survives the filters. Otherwise the
                        // bolt keeps its current target.
                        TargetUID = ra.HitEnemyEntityUIDs[0];
                        // The new target is sent over the network at once, so remote copies steer
                        // toward the same UID.
                        WriteUpdatePacket();
                        ra.ClearHitLists();
                    }
                    // Subtracting keeps the overshoot. For example, a timer of 0.8 leaves 0.05
                    // toward the next search, so searches average one per 0.75 seconds instead of
                    // drifting later.
                    TimeSinceLastTargetUpdate -= TimeBetweenTargetUpdates; //Note: Don't set to 0 here
                }
            }

            // The base update runs after retargeting, so it already sees a TargetUID changed in
            // this call.
            return base.Update(timeSmooth, isPredictionUpdate);
        } 
        #endregion


        #region Network
        protected override void WriteUniqueUpdatePacket()
        {
            // Writes one ushort. This must match the ReadUInt16 in ReadUpdatePacket.
            NetManager.Writer.Write(TargetUID);
        }

        public override void ReadUpdatePacket(float latency)
        {
            // Latency is ignored, and the received UID replaces the target directly.
            TargetUID = NetManager.Reader.ReadUInt16();
        }
        #endregion


        #region Misc
        protected override void OnDeathMedia()
        {
            // A white burst at 1.25 times the bolt's scale, with 0.175 where other bursts pass an
            // amount multiplier.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit, Color.White, Scale * 1.25f, 1f, 1, 0.175f, false);
        }
        #endregion

        #endregion
    }
}
