/*
 * A melee cone ability that damages each hit entity at the point where the owner's facing ray,
 * widened into a rectangle, first meets the entity's bounding sphere. It then bursts plasma
 * particles at that point. The local and remote activation paths play the same laser sound at the
 * owner. Width and Tint are derived from the cone in the private constructor that Clone uses.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class MiningLaser : ConeAbility
    {
        public float Damage;

        private float Width;
        private Color Tint;

        public MiningLaser(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            PersistentCone cone, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, "", cone)
        {
            Damage = damage;
            // Flags it as melee and explicitly not area-effect, unlike the area abilities that set
            // IsAEAbility.
            IsMeleeAbility = true;
            IsAEAbility = false;

            // Activation is tied to the Pressed button state instead of the base default.
            ActivationState = ButtonWrapperState.Pressed;
        }
        private MiningLaser(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, "", cone, id)
        {
            Damage = damage;

            // Width is the cone's spread at its far end. For example, Length 400 and ConeAngle 0.1
            // rad give 400 × tan(0.1) ≈ 40.1.
            Width = Cone.Length * (float)Math.Tan(Cone.ConeAngle);
            // Takes the tint from the first additive cone layer, so the cone needs at least one
            // entry in AdditiveConeData.
            Tint = new Color(Cone.AdditiveConeData[0].HighTint);
        }

        public override void Activate()
        {
            base.Activate();

            AudioManager.PlaySmartSound3D(SBType.Ability, SoundCueNamesV2.miningLaser, ClientManager.EByID[OwnerUID]);
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);

            AudioManager.PlaySmartSound3D(SBType.Ability, SoundCueNamesV2.miningLaser, ClientManager.EByID[OwnerUID]);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity entity = ClientManager.EByID[entityUID];

            // The distance along the owner's facing direction at which the rectangle ray of length
            // Cone.Length and width Width first touches the target's sphere.
            float contactDist = MathUtil.RectangleRayBallIntersection(new RectangleRay(ref owner.Position2D, ref owner.DisplayState.FaceDirection, Cone.Length, Width), ref entity.BoundingSphere);
            // Converts that distance into a world point by stepping from the owner along its
            // facing.
            Vector2 contactPos = owner.Position2D + owner.DisplayState.FaceDirection * contactDist;

            // The damage direction is the contact point relative to the target's centre.
            entity.DealDirectDamage(this, Damage, OwnerUID, contactPos - entity.Position2D, false);

            // The burst is sized to twice Width, so wider cones leave larger hit flashes.
            ParticleCreator.Burst(contactPos, Vector2.Zero, BurstDataManager.E_PlasmaHit, Tint, Width * 2f, 1f, 1, .25f);
        }

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            // Makes the AI favour this ability by a third over the base score. For example, a base
            // score of 0.6 becomes 0.798.
            return base.ShouldActivateUniqueLogic(ai) * 1.33f;
        }

        public override Ability Clone()
        {
            return new MiningLaser(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID,
                Damage);
        }
    }
}
