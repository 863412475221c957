/*
 * Passive with no cost or cooldown that gives each of its owner's Gemini beacons a chance to be
 * reattached when the beacon is removed. OnGeminiRemove queues the target in HitEnemyEntityUIDs.
 * The next local update runs DoLocalHitLogic over that queue, writes the tick hit packet and
 * clears the queue. OnEnemyHit attaches a fresh beacon from the owner and plays a whirl effect on
 * the target.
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
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;

using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class RecycleBeacons : Ability
    {
        /// <summary>
        /// Compared against NextDouble in [0, 1): 0.3 recycles about 30% of removals, 0 recycles
        /// none and 1 recycles all.
        /// </summary>
        public float RecycleChance;

        public RecycleBeacons(string name, float recycleChance) : 
            base(name, AbilityType.None, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            this.RecycleChance = recycleChance;
        }
        protected RecycleBeacons(string name, float globalCooldown, ushort id, float recycleChance) : 
            base(name, AbilityType.None, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, globalCooldown, id)
        {
            this.RecycleChance = recycleChance;
            this.DoActivationCostLogic = false;
            EventManager.OnGeminiRemove += OnGeminiRemove;
        }

        public override void UpdateLocalAbilityLogic()
        {
            DoLocalHitLogic();

            WriteTickHitPacket();

            // Clearing after the packet is written keeps each queued UID from being hit again on
            // the next update.
            this.HitEnemyEntityUIDs.Clear();

            base.UpdateLocalAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            ClientManager.EByID[OwnerUID].AttachGeminiBeaconTo(entityUID);

            ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 100,
                                                    ref TDManager.AlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 1.5f, 1.0f / 30, MathUtil.SqrtTwo, MathUtil.SqrtTwo,
                                                    0, 0, 0, 0, 0.16666f, ClientManager.EByID[entityUID]);
        }

        public void OnGeminiRemove(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess)
        {
            // Beacons removed for excess are not recycled. Only the owning client rolls, and only
            // for a target that is still alive.
            if (!removedDueToExcess && ownerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1 && ClientManager.EByID[hitUID].Live == 1 &&
                    ClientManager.Rand.NextDouble() < RecycleChance)
            {
                HitEnemyEntityUIDs.Add(hitUID);
            }
        }

        public override Ability Clone()
        {
            return new RecycleBeacons(this.Name, this.GlobalCooldown, this.ID, this.RecycleChance);
        }

        public override void Dispose()
        {
            EventManager.OnGeminiRemove -= OnGeminiRemove;
            base.Dispose();
        }
    }
}
