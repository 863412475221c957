/*
 * Spawns a decoy afterimage of the owner where one of its rocket projectiles hit an enemy, with a
 * DecoyChance probability per hit. The hit handler stores the position, velocity and rotation,
 * then tries to activate. The activation writes them to the network, and remote clients read them,
 * move the position forward by latency and spawn the same decoy. Only Clone-built instances listen
 * for projectile hits.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class DeceptiveWarheads : Ability
    {
        public float DecoyChance;
        private Vector2 ProjectilePosition;
        private Vector2 ActivationVelocity;
        private float ActivationRotation;
        public DeceptiveWarheads(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float decoyChance)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DecoyChance = decoyChance;
            IsHologramAbility = true;
        }
        protected DeceptiveWarheads(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float decoyChance)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DecoyChance = decoyChance;
            // Only Clone-built instances subscribe to OnProjectileHit; Dispose unsubscribes.
            EventManager.OnProjectileHit += OnProjectileHit;
        }
        public override void Activate()
        {
            // The activation position is taken from the stored hit point before the decoy is built
            // and before base activation runs.
            ActivationPosition = ProjectilePosition;
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            Entity clone = ClientManager.EByID[OwnerUID];

            // The decoy moves with ActivationVelocity, faces ActivationRotation about the vertical
            // axis and lives for 3 seconds minus latency.
            ClientManager.AddAIDecoy(OwnerUID, TransperencyAndDistortionManager.Instance.AddAfterImage(clone.GetGameModel(),
                new Vector3(ActivationPosition.X, 0, ActivationPosition.Y), new Vector3(0, ActivationRotation, 0),
                new Vector3(ActivationVelocity.X, 0, ActivationVelocity.Y), 3f - EstimatedLatency, 0.5f, true, 1f), 0.675f, 0.5f, 1f);

            // The sound plays only on the client whose own ship owns the ability.
            if (clone == ClientManager.LocalShip)
                AudioManager.PlaySound(SBType.Ability, "haunt");
        }
        public void OnProjectileHit(Projectile projectile, ushort hitUID, bool isEnemy)
        {
            // Only hits on enemies by this owner's projectiles count, and only when the ability
            // that fired the projectile is a rocket ability.
            if (isEnemy && projectile.OwnerUID == OwnerUID)
            {
                Entity entity = ClientManager.EByID[OwnerUID];
                if (entity.Abilities[projectile.AbilityID].IsRocketAbility)
                {
                    Entity hit = ClientManager.EByID[hitUID];
                    // NextDouble is in [0,1), so a DecoyChance of 0.25 fires about a quarter of
                    // the time, 1 always fires and 0 never does.
                    if (DecoyChance > ClientManager.Rand.NextDouble())
                    {
                        Vector2 directionToPlayer = hit.Position2D - projectile.Position;

                        // The decoy keeps the hit entity's direction of travel, but its speed is
                        // capped at the owner's max speed.
                        ActivationVelocity = hit.VelocityDirection * MathHelper.Min(entity.Statistics.Speed.Max, hit.VelocityMagnitude);
                        // The Y component is negated before Atan2, and the angle is taken along
                        // the line from the projectile to the hit entity.
                        ActivationRotation = (float)Math.Atan2(-directionToPlayer.Y, directionToPlayer.X);
                        ProjectilePosition = projectile.Position;
                        TryActivate(false);
                    }
                }
            }
        }
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            NetManager.WriteAsHalfVector2(ActivationVelocity); // 4 bytes - 12 bytes
            NetManager.WriteAsHalfSingle(ActivationRotation); // 2 bytes - 14 bytes
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ActivationVelocity = NetManager.ReadHalfVector2();
            ActivationRotation = NetManager.ReadHalfSingle();
            // The position is advanced by velocity times latency so the remote decoy starts where
            // it would be by now; velocity (10,0) with 0.1 seconds of latency moves it 1 unit.
            ActivationPosition += ActivationVelocity * EstimatedLatency;
        }
        public override Ability Clone()
        {
            return new DeceptiveWarheads(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, DecoyChance);
        }
        public override void Dispose()
        {
            EventManager.OnProjectileHit -= OnProjectileHit;
            base.Dispose();
        }
    }
}
