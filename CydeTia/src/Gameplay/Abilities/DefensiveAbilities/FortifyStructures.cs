/*
 * Implements a support ability that buffs friendly units within Radius of the owner. Activation
 * requires at least one friendly target that is neither the owner nor an entity with no owner.
 * Locally, each target gets the fortify buff, a glow and a link line, and the position and hits
 * are written to the activation packet. Remote clients read them back in the same order and play a
 * sound. An AI rating scales with nearby enemies.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Audio;
namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    #region FortifyStructures
    public class FortifyStructures : Ability
    {
        /// <summary>
        /// Search radius around the owner's position used to find friendly targets and, for AI
        /// rating, enemies.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Buff length in seconds before the latency adjustment.
        /// </summary>
        public float Duration;
        public FortifyStructures(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Duration = duration;
        }
        protected FortifyStructures(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Duration = duration;
        }
        /// <summary>
        /// Fills HitFriendlyEntityUIDs as a side effect; Activate relies on this list still being
        /// filled when it runs DoLocalHitLogic.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            HitFriendlyEntityUIDs.Clear();
            ClientManager.GetFriendlyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Radius, true, true);
            // Iterates backwards so RemoveAt doesn't shift indices that are still to be visited.
            for (int i = HitFriendlyEntityUIDs.Count - 1; i >= 0; i--)
            {
                // Drops entities whose UIDofOwner is 0 and the caster itself, so only other owned
                // units count as targets.
                if (ClientManager.EByID[HitFriendlyEntityUIDs[i]].UIDofOwner == 0 || HitFriendlyEntityUIDs[i] == OwnerUID)
                {
                    HitFriendlyEntityUIDs.RemoveAt(i);
                }
            }
            if (HitFriendlyEntityUIDs.Count > 0)
            {
                return true;
            }
            // The error message is gated by CanAddErrorMessage, and activation is refused with
            // false either way.
            if (CanAddErrorMessage())
            {
                AddErrorMessage(GUI.ErrorMessage.AbilityNoTargetsFound, null, 0f);
            }
            return false;
        }
        public override void Activate()
        {
            // Order matters: hits are applied, then written into the packet, and only then
            // cleared; clearing first would send an empty hit list.
            DoLocalHitLogic();
            WriteActivationPacket();
            ClearHitLists();
            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            // Only the sound is played here, and buff application isn't repeated.
            CommonActivate();
        }
        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ActivationPosition);
        }
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteOnActivateHitPacket();
        }

        /// <summary>
        /// Reads fields in the same order WriteUniqueActivationData writes them (position, then
        /// hits).
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadHitPacket();
        }
        public override void OnFriendlyHit(ushort entityUID)
        {
            // Shortens the buff by the estimated latency so it lines up across clients.
            float adjustedDuration = Duration - EstimatedLatency;
            BuffManager.E_FortifyStructures.Apply(OwnerUID, entityUID, adjustedDuration);
            // Attaches a glow sprite tinted like the buff to the target for the buff's duration.
            ClientManager.AddAnimatedSprite("radialGrad", AnimationType.Stop, BlendType.Additive, BuffManager.E_FortifyStructures.Tint, 255,
                ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, adjustedDuration,
                MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0f, 0f, 0f, 0f, 0f, ClientManager.EByID[entityUID], 0);
            // Draws a line between caster and target in the buff tint.
            LineBatch.AddDoubleAttachedLine(ClientManager.EByID[OwnerUID], ClientManager.EByID[entityUID],
                3f, 1f, BuffManager.E_FortifyStructures.Tint, LineDataManager.Solid, 1f, 1f, 1f, true, 0f);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float rating = 0f;

            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, Radius, false, true);
            FilterOutWObjectHits(HitEnemyEntityUIDs);
            // Product of friendly and enemy counts times 0.25. Example: 2 friendlies and 4 enemies
            // give 2; with no enemies nearby the rating is 0.
            rating = HitFriendlyEntityUIDs.Count * HitEnemyEntityUIDs.Count * 0.25f;
            // Only the enemy list is cleared after rating.
            HitEnemyEntityUIDs.Clear();
            return rating;
        }
        public override Ability Clone()
        {
            return new FortifyStructures(Name, Type, Alignment,
               Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
               Radius, Duration);
        }
    }
    #endregion
}
