/*
 * Chain strike that dashes the owner through the nearest visible enemy within Range, up to
 * MaxStrikes times. Activate resets the counter and primes ElapsedTime so the first strike happens
 * at once. Each update, CommonUpdate adds elapsed time, and every TimeBetweenStrikes it picks a
 * target, builds a dash vector in SetHitData, runs hit logic and writes a tick hit packet.
 * OnEnemyHit performs the strike: effects, a short hidden, phased, invulnerable and stopped state,
 * Damage to the target, and a teleport to the dash end. If no target is found, the chain ends and
 * the remaining cooldown is set to one second.
 */
#region Using Statements

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using System;
using Microsoft.Xna.Framework;
#endregion

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class RainbowStrike : Ability
    {
        /// <summary>
        /// Multiplier on TimeBetweenStrikes for how long lines, after-images and particles last, so
        /// the effects of one strike overlap the next.
        /// </summary>
        public const float MediaOverlay = 2.5f;
        public float Damage;
        public float Range;
        public float TimeBetweenStrikes;
        /// <summary>
        /// Time gathered toward the next strike.
        /// </summary>
        private float ElapsedTime;

        public int MaxStrikes;
        /// <summary>
        /// Strikes made in the current chain; strikes continue while this is below MaxStrikes.
        /// </summary>
        private int NumStrikes;

        public RainbowStrike(string name, float cooldown, float damage, float range, float timeBetweenStrikes, int maxStrikes)
            : base(name, AbilityType.Sage, AbilityAlignment.Hostile, cooldown, 0, 0, 0, 0, 0)
        {
            Damage = damage;
            Range = range;
            TimeBetweenStrikes = timeBetweenStrikes;
            MaxStrikes = maxStrikes;

            IsSageAbility = true;
            // The cooldown of this ability is kept fixed.
            CanModifyCooldown = false;
        }
        public RainbowStrike(string name, float cooldown, float damage, float range, float timeBetweenStrikes, int maxStrikes, ushort id)
            : base(name, AbilityType.Sage, AbilityAlignment.Hostile, cooldown, 0, 0, 0, 0, 0,0, id)
        {
            Damage = damage;
            Range = range;
            TimeBetweenStrikes = timeBetweenStrikes;
            MaxStrikes = maxStrikes;
            // A cloned instance starts with its chain finished, so it does not strike until
            // activated.
            NumStrikes = MaxStrikes;
        }

        #region Special logic
        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.GetEnemyCircleCollisions(this,owner.Position2D, Range, true, true);
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, 
                owner.GetHull().DefaultScale, Obstacles.ObstructType.Laser);
            if (HitEnemyEntityUIDs.Count > 0)
            {
                // The hits only prove that a target exists; CommonUpdate runs its own search for
                // each strike.
                HitEnemyEntityUIDs.Clear();
                return true;
            }
            if (CanAddErrorMessage())
                AddErrorMessage(GUI.ErrorMessage.AbilityNoTargetsFound);

            return false;
        }
        #endregion
        #region Activation logic
        public override void Activate()
        {
            NumStrikes = 0;
            // Starting at TimeBetweenStrikes makes the first CommonUpdate call strike at once.
            ElapsedTime = TimeBetweenStrikes;
            CooldownRemaining -= .01f;
            
            base.Activate();
            // The first strike happens within the activation call itself.
            CommonUpdate();
        }
        public override void ActivateRemote(float latency)
        {
            // Remote copies only reset the chain state here.
            NumStrikes = 0;
            ElapsedTime = TimeBetweenStrikes;
            
        }

        #endregion
        #region Update
        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            
            base.UpdateLocalAbilityLogic();
        }
        private void CommonUpdate()
        {
            if (NumStrikes < MaxStrikes)
            {
                ElapsedTime += ClientManager.ElapsedGameTimeSeconds;
                if (ElapsedTime >= TimeBetweenStrikes)
                {
                    Entity owner = ClientManager.EByID[OwnerUID];
                    // Each strike searches from the owner's current position, which earlier
                    // strikes have moved.
                    ActivationPosition = owner.Position2D;
                    //we do local hit collision test
                    ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Range, true, true);
                    //we filter out hits that are obstructed
                    FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type,
                        ActivationPosition, owner.GetHull().DefaultScale, Obstacles.ObstructType.Laser);
                    FilterOutPrioritySmart(HitEnemyEntityUIDs, .01f);
                    // The strike target is then taken from the first entry of the list.
                    GetNearestHit(HitEnemyEntityUIDs, ActivationPosition);
                    if (HitEnemyEntityUIDs.Count > 0)
                    {
                        SetHitData(HitEnemyEntityUIDs[0]);
                        DoLocalHitLogic();
                        WriteTickHitPacket();
                        HitEnemyEntityUIDs.Clear();
                    }
                    else
                    {
                        // Finding no target ends the chain early.
                        NumStrikes = MaxStrikes;
                        CooldownRemaining = 1;
                    }
                    // Subtracting instead of zeroing keeps leftover time, so 0.27 s gathered with
                    // 0.25 s spacing leaves 0.02 s toward the next strike.
                    ElapsedTime -= TimeBetweenStrikes;
                }
            }
        }
        private void SetHitData(ushort uid)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[uid];

            ActivationPosition = owner.Position2D;

            Vector2 dir = target.Position2D - owner.Position2D;
            // Epsilon keeps the division finite when owner and target share a position.
            float origDist = dir.Length() + MathUtil.Epsilon;
            dir /= origDist;
            ActivationDirection = dir;

            // The dash length is a random point between the target's distance and Range, so the
            // owner lands at or past the target. With the target at 200, Range 500 and a random
            // 0.5, the length is 350, then replaced by the distance CheckLineOfSightDistance
            // returns for that ray.
            float magnitude = MathHelper.Lerp(origDist, Range, ClientManager.Rand.NextFloat());
            magnitude = ClientManager.CheckLineOfSightDistance(owner.Faction.Type, owner.Position2D, owner.GetHull().DefaultScale,
                owner.Position2D + dir * magnitude, Obstacles.ObstructType.Laser, OwnerUID);

            // ActivationDirection now holds the whole dash vector, direction times length, which
            // is the form the packet carries.
            ActivationDirection *= magnitude;


        }
        #endregion
        #region Inteded for local usage

        public override void WriteOnActivateHitPacket()
        {
            WriteActivationPosition();
            // Sent at half precision after the activation position; ReadHitPacket reads in the
            // same order.
            NetManager.WriteAsHalfVector2(ActivationDirection);
            base.WriteOnActivateHitPacket();
        }
        public override void ReadHitPacket()
        {
            ReadActivationPosition();
            ActivationDirection = NetManager.Reader.ReadHalfVector2();
            base.ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity target = ClientManager.EByID[entityUID];
            Entity local = ClientManager.EByID[OwnerUID];
            float rot = MathUtil.GetRotationFromDirection(ActivationDirection);

            Vector2 start = ActivationPosition;
            Vector2 end = start + ActivationDirection;
            float magnitude = ActivationDirection.Length();
            // Normalised in place for the effects, damage direction and facing, and multiplied
            // back at the end.
            ActivationDirection /= magnitude + MathUtil.Epsilon;

            //Visual effects
            for (int i = 0, len = 3; i < len; i++)
                LineBatch.AddLine(end, start, local.GetHull().DefaultScale * .50f * (i + 1) / len, TimeBetweenStrikes*MediaOverlay,
                    DrawUtil.SetAlpha(DrawUtil.GetRandomColor(0, 360, .35f, .45f, 1, 1), .33f),
                    LineDataManager.Solid);

            //We create after images
            Vector2[] afterImageLocs = MathUtil.CreatePointsOnLine(start, end, 6);
            // After-images later along the line get a larger fade value, from (1/6)^.25 up to 1.
            for (int i = 0; i < afterImageLocs.Length; i++)
            {
                TransperencyAndDistortionManager.Instance.AddAfterImage(local.GetGameModel(),
                    MathUtil.ToV3(afterImageLocs[i]), new Vector3(0, rot, 0), Vector3.Zero, TimeBetweenStrikes * (float)MediaOverlay, .5f, false,
                    (float)Math.Pow((i + 1) / (float)(afterImageLocs.Length), .25f )).SetScale(local.GetHull().DefaultScale);
            }
            //We create particles
            for (int i = 0, len = 6; i < len; i++)
            {
                ParticleCreator.Burst(start, end - start, BurstDataManager.L_RostrumRectCollision,
                    DrawUtil.GetRandomColor(0, 360, .30f, .4f, 1, 1), MathHelper.Lerp(5, 9, ClientManager.Rand.NextFloat()), TimeBetweenStrikes * MediaOverlay * 1.75f, 1, magnitude / Range * .15f);
            }
            //We do some audio and visual effects
            AudioManager.PlaySoundOnRay(SBType.Ability, "rainbowStrike", start, end, 1);
            // For one strike interval the owner is scaled to zero, phased, invulnerable and
            // stopped.
            BuffManager.S_ScaleTo0.Apply(OwnerUID, OwnerUID, TimeBetweenStrikes, 0, 0);
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, TimeBetweenStrikes, 0, 0);
            BuffManager.E_Invulnerability.Apply(OwnerUID, OwnerUID, TimeBetweenStrikes, 0, 0);
            BuffManager.F_FullStop.Apply(OwnerUID, OwnerUID, TimeBetweenStrikes, 0, 0);
            // Shrinks the model at once instead of waiting for the scale buff.
            local.ScaleMultiplier = MathUtil.Epsilon;

            //Actual game mechanics
            target.DealDirectDamage(this, Damage, OwnerUID, -ActivationDirection, true);
            // The simulation stores the 2D Y coordinate in Position.Z.
            local.SimulationState.Stop();
            local.SimulationState.Position.X = end.X;
            local.SimulationState.Position.Z = end.Y;
            local.SimulationState.Rotation = rot;
            local.SimulationState.FaceDirection = ActivationDirection;
            // Applies the position set directly on the simulation state.
            local.ResolveTeleport();

            for (int i = 0, len = 5; i < len; i++)
            ParticleCreator.Burst(end, ActivationDirection*MediaOverlay, BurstDataManager.E_LaserHit, 
                DrawUtil.GetRandomColor(0,360, .30f, .4f, 1, 1), 60, 1, 1, .125f);

            // Each completed strike counts toward MaxStrikes.
            NumStrikes++;

            // Restores the full dash vector so ActivationDirection means the same thing between
            // calls.
            ActivationDirection *= magnitude;
        }
        #endregion


        public override Ability Clone()
        {
            return new RainbowStrike(Name, Cooldown, Damage, Range, TimeBetweenStrikes, MaxStrikes, ID);
        }
    }
}
