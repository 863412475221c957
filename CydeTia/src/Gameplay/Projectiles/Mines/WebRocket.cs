/*
 * Defines a stealthy rocket projectile that accelerates along its facing and trails a particle
 * emitter with a looping sound. When it dies, only the owner's local client resolves hits. That
 * client gathers enemies inside ImpactRadius around the death position, drops those blocked from
 * it by movement obstacles, applies and sends the hits, then restarts the ability's cooldown.
 * Every client then plays a burst, an explosion sound and a crosshair model, each lasting the
 * FireWebRocket ability's Duration.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Projectiles.Mines
{
    public class WebRocket : Projectile
    {
        public WebRocket(ushort ownerUID, ProjectileAbility ability) : base(ownerUID, ability)
        { }
        public WebRocket(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability)
        { }
        public WebRocket(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability)
        { }
        protected override void Initialize()
        {
            TintColor = new Color(255, 255, 255, 255);
            HitsEnemy = 1;
            WritesDeathPacket = true;
            // Acceleration follows the facing direction, and the rotation is then aligned to that
            // acceleration.
            Acceleration = FaceDirection * AccelerationRate;
            RotateToAccelerationDirection();
            IsStealth = true;
            // The emitter's lifetime is twice the projectile's Lifetime.
            TempEmitter em = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSurge, Lifetime + Lifetime, TempEmitterDataManager.SageSurge, ClientManager.EByID[OwnerUID].Faction.BrightTint, this, Scale, UpdatePacketLifetimeRemainingCutOff);
            em.Emitter.OffsetLength = -Scale;
            em.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["orb"];
            em.Emitter.BlendType = BlendType.Additive;
            AudioManager.PlaySmartSound3D(SBType.Loop, "dampeningRing", this, 1f);
            // Runs after IsStealth is set so the stealth alpha is applied from the start.
            DoStealthAlphaLogic();
        }
        protected override void OnDeathMedia()
        {
            Entity ownEnty = ClientManager.EByID[OwnerUID];
            Ability ownAbil = ownEnty.Abilities[AbilityID];
            // Hit detection and the hit packet come only from the owner's own client; other
            // clients only show the effects below.
            if (ownEnty.IsLocal == 1)
            {
                // Clears earlier entries so only targets found at this detonation are hit.
                ownAbil.ClearHitLists();
                ClientManager.GetEnemyCircleCollisions(ownAbil, Position, ImpactRadius, true, false);
                ownAbil.FilterHitsByLOS(ownAbil.HitEnemyEntityUIDs, ownEnty.Faction.Type, Position, 1f, ObstructType.Movement);
                ownAbil.DoLocalHitLogic();
                ownAbil.WriteTickHitPacket();
                // Empties the lists again once the packet is written.
                ownAbil.ClearHitLists();
                ownAbil.CooldownRemaining = ownAbil.Cooldown;
            }
            // The owner's ability at AbilityID must be a FireWebRocket, or this cast throws.
            float duration = ((FireWebRocket)ownAbil).Duration;
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SolarFlare[1], new Color(255, 255, 255, 160), ImpactRadius, duration, 0, 0.5f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
            ClientManager.AddAttachedModel(
                ClientManager.AddIANode(Position, new Vector2(), new Vector2(), 1f, duration),
                SimpleModelManager.CrossHair,
                ownEnty.Faction.BrightTint,
                BlendType.Additive,
                duration,
                ImpactRadius,
                ImpactRadius,
                1f,
                1f,
                0f, 1f, 0f, 0f, 0f, 0f,
                0.10471976f / duration,
                0,
                1f,
                false,
                0.35f);
        }
    }
}
