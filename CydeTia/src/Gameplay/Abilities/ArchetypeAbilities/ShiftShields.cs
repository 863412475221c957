/*
 * Gives the owner a directional shield. Each activation strips any earlier shift-shield buff and
 * debuff, applies a fresh shift-shield buff facing ActivationDirection plus a short fade buff,
 * then fires three forward-moving shield models and a sound. On the local path, Activate takes the
 * direction from the button, runs the shared effects, then the base activation. On the remote
 * path, ActivateRemote runs only the shared effects, using the direction that ReadActivationPacket
 * supplied. The activation packet carries only that direction, and AI ships aim it at their target
 * and score it through the generic avoidance logic.
 */
using System;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class ShiftShields : Ability
    {
        public ShiftShields(string name, AbilityType type, AbilityAlignment alignment,
                         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {

        }

        protected ShiftShields(string name, AbilityType type, AbilityAlignment alignment,
                         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                         float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {

        }

        public override void Activate()
        {
            if(Button != null)
            {
                // The button's Y is negated before use; with no button, the previous
                // ActivationDirection is kept.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }
            // The shared effects run before base.Activate, so they use the direction just set.
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity manager = ClientManager.EByID[OwnerUID];
            // Clearing both the old buff and the old debuff first leaves only the newest shield;
            // the float.MaxValue duration below means it does not run out on its own.
            manager.RemoveBuffsByID(BuffManager.DSP_ShiftShield.ID, int.MaxValue, 0);
            manager.RemoveDebuffsByID(BuffManager.DSN_ShiftShield.ID, int.MaxValue, 0);
            BuffManager.DSP_ShiftShield.Apply(OwnerUID, OwnerUID, float.MaxValue, ActivationDirection.X,
                                          ActivationDirection.Y);
            // The fade buff is shortened by EstimatedLatency, e.g. 0.1 s of latency leaves 0.9 s.
            BuffManager.DSP_VeryStrong_StrongSpread_WithFade.Apply(OwnerUID, OwnerUID, 1 - EstimatedLatency, ActivationDirection.X, ActivationDirection.Y);

            float lifetime = 0.5f;
            Color faction = DrawUtil.TargetReticleGreen;
            Vector2 direction = ActivationDirection;
            Vector2 position = manager.Position2D;
            float rotationRate = MathUtil.Epsilon;
            float distance = 100;
            
            const float fullTheta = (float)Math.PI / 4;
            // 100 × π/4 × 2 × 1/√2 ≈ 111, used as the model length.
            float length = distance * fullTheta * 2 * MathUtil.OneOverRootTwo;
            for(int i = 0; i < 3; i++)
            {
                // Speed is distance over lifetime in 60ths of a second, e.g. 100 / (0.5 × 60) ≈
                // 3.33, plus the owner's velocity so the models travel with the ship; it is
                // recomputed on each pass because lifetime changes.
                IANode node = ClientManager.AddIANode(position, direction * ((distance / (lifetime * 60.0f))) + manager.Velocity2D, Vector2.Zero,
                                                   1, lifetime);
                ClientManager.AddAttachedModel(node, SimpleModelManager.Shield, faction, BlendType.Additive, lifetime,
                                           rotationRate, length, 1, 1, 0,
                                           2, 0, (float)Math.Atan2(-direction.Y, direction.X), -3 * MathHelper.Pi / 8, 0, 0, 0, 0, false, .35f);

                // Each of the three models gets a lifetime scaled by GlobalCooldownMedium from the
                // one before, which also changes its speed on the next pass.
                lifetime *= GlobalCooldownMedium;
            }

            AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ActivationPosition);
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationDirection();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationDirection();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Without a target the score is 0; with one, the direction is pointed at the target
            // before scoring, so a later activation uses it.
            if(ai.TargetUID != 0)
            {
                ActivationDirection = ai.NormalizedVectorToTarget;
                return AIShip.DoGenericAvoidanceLogic(this, ai, 300, false, false, false, 1);
            }

            return 0;
        }

        public override Ability Clone()
        {
            // Goes through the protected constructor so GlobalCooldown and ID carry over.
            return new ShiftShields(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
