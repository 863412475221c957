/*
 * Lists every reason an ability can refuse to activate, with one member for each message the
 * interface can show. No member sets a value, so each gets an implicit integer in declaration
 * order, from AbilityDisarmed as 0 to AbilitySageDisable as 31.
 */
namespace CydeTia.GUI
{
    /// <summary>
    /// The error messages an ability can show; UIManager.Initialize creates one label for each.
    /// </summary>
    public enum ErrorMessage
    {
        /// <summary>
        /// Adding a member anywhere except after AbilitySageDisable renumbers every member below
        /// it.
        /// </summary>
        AbilityDisarmed,
        AbilityInsufficientEnergy,
        AbilityInsufficientHeat,
        AbilityInsufficientHull,
        AbilityInsufficientShields,
        AbilityMissionDisabled,
        AbilityOnCooldown,
        AbilityOverheatProtection,
        AbilityOverloadProtection,
        AbilityPayloadExhausted,
        AbilitySystemsDisabled,
        AbilityAlreadyCharging,
        AbilityNoTargetsFound,
        AbilityMustHaveTarget,
        AbilityTargetOutOfRange,
        AbilityShieldsDisabled,
        AbilityInsufficientBeaconsInRange,
        AbilityInsufficientBeaconsOnTarget,
        AbilityMustBeRunningHot,
        AbilityMustBeOvercharged,
        AbilityCannotTargetAttachedEntity,
        AbilityHullMustBeBelowCertainThreshold,
        AbilityDeploymentObstructed,
        AbilityDeploymentPriorityProtection,
        AbilityCannotDetonateAtThisTime,
        AbilityCannotReleaseAtThisTime,
        AbilityNoValidHologramFound,
        AbilityAlreadyActive,
        AbilityCruiserStrike,
        AbilityInsufficientChroneons,
        AbilityWouldHaveNoEffect,
        AbilitySageDisable
    }
}
