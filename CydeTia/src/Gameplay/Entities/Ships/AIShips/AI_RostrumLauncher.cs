/*
 * Stationary AI ship that waits briefly and then stays aggressive for good, firing abilities from
 * where it stands. Its ability selection asks every normal and charging ability for a priority and
 * fires the highest one that reaches 1. It also swaps the active projectile ability when a
 * charging ability wraps a projectile ability. The private constructor, reached through both clone
 * methods, puts the ship to sleep for one unit and makes it immobile. It is drawn with a shared
 * emissive tint.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Abilities;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using System.IO;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    public class AI_RostrumLauncher: AIShip
    {
        public AI_RostrumLauncher(Hull hull, params Equipment[] equipment) : base(hull, equipment)
        {
        }

        private AI_RostrumLauncher(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs) : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            // Starts in Sleep for 1, so a newly cloned launcher waits before it acts.
            SetStrategy(AIStrategy.Sleep, 1);
            IsMobile = false;
        }

        /// <summary>
        /// float.MaxValue makes the aggressive strategy effectively permanent once the sleep ends.
        /// </summary>
        protected override void DecideCurrentStrategy()
        {
            //If we finished sleeping, become aggressive
            if (StrategyTimeRemaining <= 0)
                SetStrategy(AIStrategy.Aggressive, float.MaxValue);
        }

        /// <summary>
        /// Zero acceleration and no afterburner keep the ship in place while it is aggressive.
        /// </summary>
        protected override void AggressiveStrategyLogic()
        {
            DesiredEngineAccelerationRatio = 0;
            IsAfterburning = 0;
        }

        public override void DoAutomaticAbilityActivations()
        {
            //Is controlling activation of charging ability
            if (ActiveChargingAbility != null && ActiveChargingAbility.ShouldActivate(this) >= 1)
            {
                // Once an active charging ability reaches priority 1 it is forced to fire. If it
                // wraps a projectile ability, the projectile ability saved before charging is
                // restored.
                ActiveChargingAbility.ForceActivation = 1;

                //If the charging ability is a projectile ability
                if (ActiveChargingAbility.ModifiedAbility.IsProjectileAbility)
                    ActiveProjectileAbility = PreviousProjectileAbility;
            }
            else
            {
                //AI will prioritize highest ability
                float maxPriority = 0;
                // maxPriority starts at 0, so an ability returning 0 or less is never picked.
                float curPriority = 0;

                Ability activateAbility = null;

                //Loop through standard abilities
                for (int i = 0; i < NormalAbilities.Count; i++)
                {
                    // Strict > means that on equal priorities the earlier ability wins, and normal
                    // abilities win over charging ones. Example: normal 0.5 and charging 1.2 pick
                    // the charging ability.
                    curPriority = NormalAbilities[i].ShouldActivate(this);
                    if (curPriority > maxPriority)
                    {
                        activateAbility = NormalAbilities[i];
                        maxPriority = curPriority;
                    }
                }

                //Loop through charging abilities this time to see if any are top priority
                for (int i = 0; i < ChargingAbilities.Count; i++)
                {
                    curPriority = ChargingAbilities[i].ShouldActivate(this);
                    if (curPriority > maxPriority)
                    {
                        activateAbility = ChargingAbilities[i];
                        maxPriority = curPriority;
                    }
                }

                //If we found an ability, try to activate it
                if (activateAbility != null && maxPriority >= 1)
                {
                    //If a projectile ability, also set the previous ability
                    if (activateAbility.IsChargingAbility && ((activateAbility as Abilities.ChargedAbilities.ChargingAbility).ModifiedAbility.IsProjectileAbility))
                    {
                        // The current projectile ability is saved so it can be restored when the
                        // charge fires.
                        PreviousProjectileAbility = ActiveProjectileAbility;
                        ActiveProjectileAbility = (activateAbility as Abilities.ChargedAbilities.ChargingAbility).ModifiedAbility as Abilities.ProjectileAbilities.ProjectileAbility;
                    }

                    activateAbility.TryActivate(false);
                }
            }
        }

        /// <summary>
        /// Drawn only while both ShouldDraw and Live are 1.
        /// </summary>
        public override void Draw()
        {
            if (ShouldDraw == 1 && Live == 1)
            {
                Hull.Model.DrawEmissiveTint(RostrumManager.EmissiveTint);
            }
        }

        /// <summary>
        /// Reads the hull ID from the stream and builds a non-local copy; CloneAsLocal reuses this
        /// ship's hull and marks the copy local.
        /// </summary>
        public override Entity Clone(BinaryReader reader)
        {
            return new AI_RostrumLauncher(HullManager.Hulls[reader.ReadUInt16()], 0, ID, DefaultEquipmentIDs);
        }
        public override Entity CloneAsLocal()
        {
            return new AI_RostrumLauncher(Hull, 1, ID, DefaultEquipmentIDs);
        }
    }
}
