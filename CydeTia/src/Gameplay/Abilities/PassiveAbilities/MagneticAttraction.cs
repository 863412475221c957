/*
 * Passive that activates once when its local owner spawns and attaches an unending gravity field
 * to the owner, with a gravity effect of strength Mass and a looping visual. Local activation runs
 * CommonActivate and then base.Activate. Remote copies build the same field and sprite through
 * ActivateRemote without the base step. The spawn hookup is made only in the protected constructor
 * used by Clone and is removed in Dispose.
 */
using Microsoft.Xna.Framework;


using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;
using CydeTia.Interfaces;

using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class MagneticAttraction : Ability
    {
        public float Mass;

        public MagneticAttraction(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float mass)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Mass = mass;
        }
        protected MagneticAttraction(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float mass)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Mass = mass;
            // Activation comes from OnSpawn rather than from a player action, so the cost step is
            // turned off.
            this.DoActivationCostLogic = false;
            this.DisabledActivateEnabled = true;
            EventManager.OnSpawn += OnSpawn;
        }

        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            // The owner is both the field's anchor and the gravity target; the zero position and
            // full duration ratio passed here are not read by CreateField.
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1);
        }

        /// <summary>
        /// Of its parameters, only target is used. The field follows the owner, takes the owner's
        /// bounding-sphere radius and lasts float.MaxValue seconds, so it effectively never times
        /// out.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, float.MaxValue, ClientManager.EByID[OwnerUID].BoundingSphere.Radius, 1, ClientManager.EByID[OwnerUID], null, null, null, Color.White, "", new FieldEffect[] 
            {
                new SGravityFieldEffect(Mass, 1, 0, target)
            }));
            
            // Looping additive sprite attached to the owner, also with a float.MaxValue lifetime,
            // so it stays for as long as the field.
            ClientManager.AddAnimatedSprite("attract", AnimationType.Loop, BlendType.Additive, new Color(120, 200, 225), 180,
                        ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, float.MaxValue, 3.5f, 3.5f, 0, 0, 0, 0, 0.02f, ClientManager.EByID[OwnerUID]);
        }

        public void OnSpawn(ushort spawnUID)
        {
            // Only the owner's own spawn matters, and only the owning client calls TryActivate.
            if (OwnerUID == spawnUID)
            {
                Entity entity = ClientManager.EByID[OwnerUID];
                if (entity.IsLocal == 1)
                {
                    TryActivate(false);
                }
            }
        }

        public override Ability Clone()
        {
            return new MagneticAttraction(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.Mass);
        }

        public override void Dispose()
        {
            EventManager.OnSpawn -= OnSpawn;
            base.Dispose();
        }
    }
}
