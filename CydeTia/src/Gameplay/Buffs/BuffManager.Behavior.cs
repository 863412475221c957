using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Buffs
{
    public static partial class BuffManager
    {
        /// <summary>
        /// The scale is applied to status icons; the offset magnitude below is one unit plus this
        /// scale.
        /// </summary>
        private static float StatusIconScale = 0.4959312f;
        private static float StatusIconOffsetMagnitude = 1f + StatusIconScale;
        /// <summary>
        /// Splits the offset magnitude equally over X and Y at 45 degrees, so each component is
        /// magnitude times sqrt(2)/2 (about 1.058 for magnitude 1.496).
        /// </summary>
        private static float StatusIconComponentOffset = MathUtil.SqrtTwo * .5f * StatusIconOffsetMagnitude;

        private static Color DS_BuffTint = new Color(100, 255, 100, 255);
        private static Color DS_DebuffTint = new Color(255, 100, 100, 255);

        #region Buff Behavior

        private static void BS_ConvictionBuffApplyLogic(Entity o, Entity e, Buff b)
        {
            e.PayloadAdjust(1f);
        }


        #region For Never Relenting Warlord

        #region For Conviction Buff

        /// <summary>
        /// Pairs with EndPreventEaseRotation; RotationEaseEnabled is a counter, so every increment
        /// needs a matching decrement elsewhere or ease rotation stays blocked.
        /// </summary>
        private static void StartPreventEaseRotation(Entity e)
        {
            // Stop it from doing ease rotation
            e.RotationEaseEnabled++;

            // Because we're using a spring to control the transition, we need to know what value of stiffness we need to complete
            // a full circle in one second
            e.ZEaseSpeed = MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(1f, MathHelper.TwoPi, 0.01f);
        }

        private static void EndPreventEaseRotation(Entity e)
        {
            e.RotationEaseEnabled--;
        }

        #endregion

        #region For LifeSteal1 - Over Heat

        private static void BS_OverHealApplyLogic(Entity o, Entity e, Buff b)
        {
            // Sets heat just below AbsoluteMax rather than to it, keeping the value strictly under
            // the cap.
            e.Statistics.Heat.Current = e.Statistics.Heat.AbsoluteMax - MathUtil.Epsilon;
        }

        #endregion

        #region For MCG1 - Energy Surplus

        private static void BS_EnergySurplusApplyLogic(Entity o, Entity e, Buff b)
        {
            // Same as the heat case: energy stops one epsilon short of AbsoluteMax.
            e.Statistics.Energy.Current = e.Statistics.Energy.AbsoluteMax - MathUtil.Epsilon;
        }

        #endregion

        #region For AvoidanceGyro - Stealth Charging

        /// <summary>
        /// CanRotate is a counter rather than a flag, so overlapping buffs stack;
        /// BS_CantRotateExpireLogic must run once per apply to restore it.
        /// </summary>
        private static void BS_CantRotateApplyLogic(Entity e)
        {
            e.CanRotate--;
        }

        private static void BS_CantRotateExpireLogic(Entity e)
        {
            e.CanRotate++;
        }

        private static void BS_RotatingToApplyLogic(Entity o, Entity e, Buff b)
        {
            // Turns toward the buff's stored direction at a fixed step each update;
            // BS_RotatingTo2ApplyLogic does the same at 0.025 for a faster turn.
            MathUtil.RotateToDirection(b.Direction, 0.01f, ref e.SimulationState.Rotation);
        }


        private static void BS_RotatingTo2ApplyLogic(Entity o, Entity e, Buff b)
        {
            MathUtil.RotateToDirection(b.Direction, 0.025f, ref e.SimulationState.Rotation);
        }


        /// <summary>
        /// Counter paired with EnableEnvCheck; unbalanced calls leave environment checks disabled.
        /// </summary>
        private static void DisableEnvCheck(Entity e)
        {
            e.CheckEnvironment--;
        }

        private static void EnableEnvCheck(Entity e)
        {
            e.CheckEnvironment++;
        }


        #endregion


        #region For ShipAbilityMinus - Hull Devourer

        /// <summary>
        /// Counter paired with HullDevourerExpire, so stacked applications each need their own
        /// expire.
        /// </summary>
        private static void HullDevourerApply(Entity e)
        {
            e.CanUseShipAbility--;
        }

        private static void HullDevourerExpire(Entity e)
        {
            e.CanUseShipAbility++;
        }

        #endregion

        #region For Death Pulse Heal - Death Pulse

        /// <summary>
        /// Heals only when every non-passive Sage ability is ready; one that is not ready stops all
        /// healing for this tick.
        /// </summary>
        private static void DeathPulseHeal(Entity o, Entity e, Buff b)
        {
            foreach (Ability a in e.Abilities.Values)
            {
                if (a.IsSageAbility)
                { // Is Sage
                    if (!a.IsPassiveAbility)
                    { // Sage Ability is non-passive
                        if (a.IsReady != 1)
                        { // The ability is not ready, so return
                            return;
                        }
                    }
                }
            }
            // If we did not hit return, the healing blast can continue
            // This is what ensures that the Sage Sense will deplete, as opposed to give infinite healing!
            e.Heal(null, 10f * ClientManager.TimeSmoothMultiplier * (1f / 60f), e.UID, true, true);
        }

        #endregion

        #region For Runerecharge - Rune Gift

        private static void CloseTogetherSageSense(Entity o, Entity e, Buff b)
        {
            // Pins the target onto the source's displayed position and velocity each time this
            // runs, so the two move together.
            e.SimulationState.Position = o.DisplayState.Position;
            e.SimulationState.Velocity = o.DisplayState.Velocity;
        }

        #endregion

        #region For Energy Refill

        private static void BS_EnergyRefillApplyLogic(Entity o, Entity e, Buff b)
        {
            // Fills to Max, not AbsoluteMax, unlike the surplus buff above.
            e.Statistics.Energy.Current = e.Statistics.Energy.Max;
        }

        #endregion


        #endregion

        #endregion


        #region Naming Convention - Use this for all new buffs!!!!

        // Apply Logic: "BS_" + name of the file OR the attacking ability + "ApplyLogic" of the buff ID

        // Expire Logic: "BS_" + name of the file OR the attacking ability + "ExpireLogic" of the buff ID
            // the method's name should probably end with the buff ID

        // Update Logic: "BS_" + name of the file OR the attacking ability + "UpdateLogic" of the buff ID
            // the method's name should probably end with the buff ID
        #endregion

        public static ushort BuffID;

        /// <summary>
        /// Damage multipliers exposed as public statics, so other code can change them at runtime.
        /// </summary>
        public static float AvoidanceGyroDmgMultiplier = 0.75f;
        public static float AvoidanceGyroAEDmgMultiplier = 0.5f;

        public static List<Buff> Buffs = new List<Buff>();

    }
}
