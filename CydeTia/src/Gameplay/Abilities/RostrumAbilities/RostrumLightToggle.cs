/*
 * Implements a light-toggling puzzle move on WObject entities. Activation takes the WObject picked
 * near the owner by GetNearestHit, gathers the entities within one grid space of it, and toggles a
 * lit buff on each, also toggling a separate clicked buff on the picked object itself. The picked
 * object is held in Clicked while the hit logic runs, because OnEnemyHit reads it. When the owner
 * spawns, the same toggle is applied at a random subset of WObjects to scramble the board.
 * Instances made by the protected constructor, clones included, listen for spawns until Dispose.
 */
using System;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Buffs;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Audio;
using CydeTia.Gameplay.Input;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.RostrumAbilities
{
    public class RostrumLightToggle : Ability
    {
        #region Fields
        /// <summary>
        /// The entity at the centre of the current toggle; set before DoLocalHitLogic and read by
        /// OnEnemyHit to draw lines from it and to recognise its own hit.
        /// </summary>
        private Entity Clicked;
        #endregion

        #region Func Fields
        /// <summary>
        /// True only for WObject entities; used when looking for something within reach to click.
        /// </summary>
        private static InstanceBool<Entity> FilterOutNonWObjects =
            new InstanceBool<Entity>((Entity e) =>
            {
                return e.IsWObject;
            });

        private static InstanceBool<Entity> FilterOutRandomWallHalf =
            new InstanceBool<Entity>((Entity e) =>
            {
                // The coin is flipped afresh on every call, so each WObject passes with
                // probability one half and the set differs from spawn to spawn.
                return e.IsWObject && ClientManager.Rand.NextDouble() > .5;
            });
        #endregion

        #region Constructors
        public RostrumLightToggle(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.DisabledActivateEnabled = true;
        }
        protected RostrumLightToggle(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.ActivationState = ButtonWrapperState.JustPressed;
            // Each clone built here listens for spawns; the event keeps this instance referenced
            // until Dispose removes the handler.
            EventManager.OnSpawn += OnSpawn;
        }
        #endregion

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The list is cleared first so only this query counts; Activate then takes its first
            // entry as the click target, so it relies on this check having just run with a
            // non-empty result.
            this.ClearHitLists();
            ClientManager.GetEnemyCircleCollisions(this, owner.Position2D, 100f, true, true);
            this.FilterOutHits(HitEnemyEntityUIDs, FilterOutNonWObjects);
            this.GetNearestHit(HitEnemyEntityUIDs, owner.Position2D);
            return HitEnemyEntityUIDs.Count > 0;
        }

        public override void Activate()
        {
            this.Clicked = ClientManager.EByID[HitEnemyEntityUIDs[0]];
            
            this.ClearHitLists();
            // Centred on the clicked object with a radius of one grid space; the hits can include
            // the clicked object itself, which OnEnemyHit handles separately.
            ClientManager.GetEnemyCircleCollisions(this, Clicked.Position2D, RostrumManager.LightsOutGridSpace, true, true);
            DoLocalHitLogic();

            this.ClearHitLists();
            // Cleared so no later hit reads a stale object.
            this.Clicked = null;
        }

        public void OnSpawn(ushort uid)
        {
            if (uid == this.OwnerUID)
            {
                // A circle at the origin with radius float.MaxValue takes in the whole map.
                ClientManager.GetEnemyCircleCollisions(this, Vector2.Zero, float.MaxValue, true, true);
                FilterOutHits(HitEnemyEntityUIDs, FilterOutRandomWallHalf);

                // Copied to an array because each simulated click below clears and refills
                // HitEnemyEntityUIDs.
                ushort[] arr = HitEnemyEntityUIDs.ToArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    this.Clicked = ClientManager.EByID[arr[i]];

                    this.ClearHitLists();

                    ClientManager.GetEnemyCircleCollisions(this, Clicked.Position2D, RostrumManager.LightsOutGridSpace, true, true);

                    DoLocalHitLogic();

                    this.ClearHitLists();
                }
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity other = ClientManager.EByID[entityUID];

            // Play the media
            float lineLength = 7f;
            float lineWidth = .175f;
            // A lit object loses RostrumLightsOn with a red line and snap sound; an unlit one
            // gains it, with a duration of float.MaxValue, a tinted line and absorb sound.
            if (other.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID, 0) > 0)
            {
                other.RemoveBuffsByID(BuffManager.RostrumLightsOn.ID, 99999, 0);
                LineBatch.AddAttachedLine(Clicked, other, lineLength, lineWidth, Color.Red, LineDataManager.BebopBeam, 1f, 1f, 0, 1f);
                AudioManager.PlaySound3D(SBType.Ability, "snap", ref other.Position2D);
            }
            else
            {
                BuffManager.RostrumLightsOn.Apply(other.UID, other.UID, float.MaxValue, 0f, 0f);
                LineBatch.AddAttachedLine(Clicked, other, lineLength, lineWidth, RostrumManager.LightsOnTint, LineDataManager.BebopBeam, 1f, 1f, 0, 1f);
                AudioManager.PlaySound3D(SBType.Rostrum, "absorb", ref other.Position2D);
            }

            // Also toggle the clicked object's buff
            if (Clicked.UID == entityUID)
            {
                if (Clicked.GetNumberOfBuffsByID(BuffManager.RostrumLightsClicked.ID, 0) > 0)
                {
                    Clicked.RemoveBuffsByID(BuffManager.RostrumLightsClicked.ID, 99999, 0);
                }
                else
                {
                    BuffManager.RostrumLightsClicked.Apply(Clicked.UID, Clicked.UID, float.MaxValue, 0f, 0f);
                }
            }
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, so the clone subscribes to spawns and starts with
            // the JustPressed activation state.
            return new RostrumLightToggle(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.BasePayload, this.GlobalCooldown, this.ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the handler added in the protected constructor.
            EventManager.OnSpawn -= OnSpawn;
        }
    }
}
