/*
 * Gives each listed ability a ShouldEquipDelegate predicate that answers whether that ability
 * should be picked. Most predicates read static flags on AutoEquipTracker. Some also ask s whether
 * it already holds a given ability ID, and one makes a random draw. None of them reads its first
 * parameter. Because the lambdas only read those flags and s when they are invoked, the flags must
 * be current at call time, not when this method runs. Passive_AnchorDeployables and seven other
 * abilities each refuse to be equipped next to the other side, so whichever is in s first blocks
 * the rest.
 */
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities
{
    public static partial class AbilityManager
    {
        /// <summary>
        /// Assigns a fresh lambda to every listed ability, so calling it again simply overwrites
        /// the earlier predicates. It must have run before any ShouldEquipDelegate listed here is
        /// invoked.
        /// </summary>
        private static void SetAbilityShouldEquipLogic()
        {
            // Needs two tracker flags at once. With HasGeminiBuilder true and HasStealthAbility
            // false the && yields false, so neither flag alone is enough.
            P_BlackNeedle.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder
                    && AutoEquipTracker.HasStealthAbility;
            };
            // Follows the most common pattern in this method: true exactly when HasGeminiBuilder
            // is set. P_SmartGatling, M_Displace, M_SpookSwoop, every G_ ability and
            // Passive_AmpBeacons use the same test.
            P_GeminiSeekers.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            // Negated counterpart of the HasGeminiBuilder rule. Whenever P_GeminiSeekers is
            // allowed this one is refused, and the reverse, for the same flag value.
            P_GeminiTrail.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !AutoEquipTracker.HasGeminiBuilder;
            };
            // Stealth group: these P_ abilities, D_StealthFieldGenerator and several passives
            // further down return HasStealthAbility unchanged.
            P_ASPRocket.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasStealthAbility;
            };
            P_StealthBomb.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasStealthAbility;
            };
            P_StealthSentinels.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasStealthAbility;
            };
            P_StealthMine.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasStealthAbility;
            };
            // Always false, so this check never selects P_ChemicalWarhead, whatever the tracker
            // flags or s hold.
            P_ChemicalWarhead.ShouldEquipDelegate = (a, s) =>
            {
                return
                    false;
            };
            P_SmartGatling.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            // One side of the anchor exclusion. It returns false as soon as s already holds
            // Passive_AnchorDeployables. Passive_AnchorDeployables's own predicate refuses when s
            // holds P_VaultFlail, so the two never both pass against the same s.
            P_VaultFlail.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            // Same negated HasGeminiBuilder test as P_GeminiTrail. L_Gemini below repeats it.
            C_GeminiLash.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !AutoEquipTracker.HasGeminiBuilder;
            };
            L_Gemini.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !AutoEquipTracker.HasGeminiBuilder;
            };
            // True only when HasHologramAbility is set. M_Holoport, Passive_Healograms and
            // Passive_AuxProjectors use the same flag.
            F_DetonateDecoys.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasHologramAbility;
            };
            // Both F_Combust and F_DistantIgnition return a constant false, like
            // P_ChemicalWarhead.
            F_Combust.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            F_DistantIgnition.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            M_Displace.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            // Combines a tracker flag with the anchor exclusion. With HasDeployAbility true but
            // Passive_AnchorDeployables already in s, the second operand makes the result false.
            M_GatherDeployed.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasDeployAbility
                    && !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            M_SpookSwoop.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            // Only the deploy flag is checked here. Unlike M_GatherDeployed, this one is not in
            // the anchor exclusion and can pass alongside Passive_AnchorDeployables.
            M_SwapWithDeployed.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasDeployAbility;
            };
            M_Holoport.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasHologramAbility;
            };
            // Member of the anchor exclusion. The check depends only on s, not on any tracker
            // flag.
            M_RocketOnARope.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            // The G_ block from here to G_FractionalCannon shares one rule: each predicate returns
            // HasGeminiBuilder and nothing else.
            G_DampeningBeams.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_DetonateBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_SabotageShields.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_Attract.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_SabotageSystems.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_SabotageWeapons.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_SabotageHeatSink.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_SiphonShields.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_GrappleChain.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            G_FractionalCannon.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasGeminiBuilder;
            };
            // Follows the stealth rule shared by the P_ stealth abilities above.
            D_StealthFieldGenerator.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasStealthAbility;
            };
            // Last non-passive member of the anchor exclusion. It is matched by the D_ForkedPath
            // test inside Passive_AnchorDeployables's predicate.
            D_ForkedPath.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            // Allowed only when HasDeployAbility is set.
            Def_FortifyStructures.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasDeployAbility;
            };
            // The only predicate that depends on chance rather than state. The strict > means a
            // draw of exactly .5 refuses, while a draw of 0.73 accepts. Two calls with the same s
            // can give different answers.
            Def_SolidifyShields.ShouldEquipDelegate = (a, s) =>
            {
                return ClientManager.Rand.NextDouble() > .5;
            };
            // The only predicate keyed on HasPayloadAbility.
            Restock.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasPayloadAbility;
            };
            // A_FlickFlail and A_ElectricFlail both carry the anchor exclusion test. Each is
            // matched by its own clause in Passive_AnchorDeployables.
            A_FlickFlail.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            A_ElectricFlail.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            // True only when HasStealthAbility is false, the inverse of the stealth group.
            Sage_SageSurge.ShouldEquipDelegate = (a, s) =>
            {
                return !AutoEquipTracker.HasStealthAbility;
            };
            // Passive_Salvation and Passive_SwiftSoul need HasSageAbility, while
            // Passive_Transcendence below needs it false. A given flag value therefore admits
            // either the first two or the third, never all three.
            Passive_Salvation.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasSageAbility;
            };
            Passive_SwiftSoul.ShouldEquipDelegate = (a, s) =>
            {
                return
                    AutoEquipTracker.HasSageAbility;
            };
            Passive_Transcendence.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !AutoEquipTracker.HasSageAbility;
            };
            // From here the passive modifiers are keyed to one weapon family each. Mine cores read
            // HasMineAbility, warheads and salvos read HasRocketAbility, strikes read
            // HasMeleeAbility, and photocell or cannon passives read HasLaserAbility.
            Passive_AdvancedChargedMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_AdvancedChargedWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_ArachnidWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_AdvancedSappingMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_AdvancedSappingWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_AdvancedThermalMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_AdvancedThermalWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_ImprovedPhotocell.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_ChargedMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_ChargedWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_DampeningMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_DampeningStrikes.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMeleeAbility;
            };
            Passive_DampeningWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            // Beacon passives such as this one, Passive_MigrateBeacons, Passive_PiercingBeacons
            // and Passive_RecycleBeacons need both HasGeminiBuilder and HasGeminiConsumer. If
            // either flag is false, the whole && is false.
            Passive_DeadlyBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder
                    && AutoEquipTracker.HasGeminiConsumer;
            };
            // Manoeuvre-style passives here and below follow HasMovementAbility alone.
            Passive_DeadlyManuevers.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            Passive_DeceptiveWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_DisablingMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_EfficientManuevers.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            Passive_EmpoweredMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_EmpoweredWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_GrapplingStrikes.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMeleeAbility;
            };
            Passive_HarvestMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_MigrateBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder
                    && AutoEquipTracker.HasGeminiConsumer;
            };
            Passive_MobileCannon.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_PiercingBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder
                    && AutoEquipTracker.HasGeminiConsumer;
            };
            Passive_PiercingStrikes.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMeleeAbility;
            };
            Passive_QuickenCannon.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_ReplaySalvo.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_SappingMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_SappingWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            // Although named as a beacon passive, this one follows the stealth flag rather than
            // the Gemini flags.
            Passive_ShedBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            Passive_ThermalMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_ThermalWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_KineticHarvest.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            Passive_PeriliumPhasing.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            Passive_OpportuneBlows.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            // Passive_UnstableBarrier, Passive_Overkill and Passive_Overcharger all return a
            // constant false, so this check never selects them.
            Passive_UnstableBarrier.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            Passive_Overkill.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            Passive_Overcharger.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            // Deploy-keyed passives from here on pass whenever HasDeployAbility is set.
            Passive_SHARE.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            Passive_AgileDeployment.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            Passive_BattleHardenedDeployables.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            // The only passive besides Passive_AnchorDeployables that takes part in the anchor
            // exclusion. It also needs HasDeployAbility, like M_GatherDeployed.
            Passive_DeployableAuxThrusters.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility
                    && !s.HasAbility(Passive_AnchorDeployables.ID);
            };
            Passive_RapidGyros.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            // The only predicate keyed on HasImpulseAbility.
            Passive_RapidImpulses.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasImpulseAbility;
            };
            Passive_RecycleBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder
                    && AutoEquipTracker.HasGeminiConsumer;
            };
            // Needs HasGeminiConsumer together with a weapon-family flag. Passive_GeminiWarheads
            // pairs it with rockets, and Passive_GeminiStrikes further down pairs it with melee.
            Passive_GeminiMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiConsumer
                    && AutoEquipTracker.HasMineAbility;
            };
            Passive_GeminiWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiConsumer
                    && AutoEquipTracker.HasRocketAbility;
            };
            Passive_DisruptingWeaponry.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            // Constant false, like the other never-selected passives.
            Passive_ThermalConduction.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            Passive_LaserAmp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_MeleeAmp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMeleeAbility;
            };
            // Passive_AEAmp, Passive_AdvancedAEAmp and Passive_Ultimamp are the only predicates
            // keyed on HasAEAbility.
            Passive_AEAmp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasAEAbility;
            };
            Passive_FocusedBeams.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_QuickenDeployables.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            Passive_AmpBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder;
            };
            Passive_AdvancedLaserAmp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasLaserAbility;
            };
            Passive_AdvancedAEAmp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasAEAbility;
            };
            Passive_MendingManeuvers.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            Passive_SiphonWarheads.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasRocketAbility;
            };
            Passive_SiphonMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            Passive_MercurialMineCores.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMineAbility;
            };
            // Other side of the anchor exclusion: true only if s holds none of the seven listed
            // IDs. If s holds M_RocketOnARope, the chain stops at that clause and returns false.
            // Each listed ability's own predicate checks for Passive_AnchorDeployables in turn.
            // Any ability added to this list needs that reverse check in its own predicate to keep
            // the exclusion two-sided.
            Passive_AnchorDeployables.ShouldEquipDelegate = (a, s) =>
            {
                return
                    !s.HasAbility(M_GatherDeployed.ID)
                    && !s.HasAbility(Passive_DeployableAuxThrusters.ID)
                    && !s.HasAbility(M_RocketOnARope.ID)
                    && !s.HasAbility(P_VaultFlail.ID)
                    && !s.HasAbility(A_ElectricFlail.ID)
                    && !s.HasAbility(A_FlickFlail.ID)
                    && !s.HasAbility(D_ForkedPath.ID);
            };
            // Decided by s alone: true only when s already holds Sage_TimeSwell, with no tracker
            // flag involved. Passive_TempralTuning uses the same test.
            Passive_Chronodrive.ShouldEquipDelegate = (a, s) =>
            {
                return s.HasAbility(Sage_TimeSwell.ID);
            };
            // Constant false.
            Passive_Entanglement.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            Passive_Healograms.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasHologramAbility;
            };
            Passive_GeminiStrikes.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiConsumer && AutoEquipTracker.HasMeleeAbility;
            };
            // The three module passives share s.HasCasterMathAbility(). They pass or fail together
            // for the same s.
            Passive_AdditionModule.ShouldEquipDelegate = (a, s) =>
            {
                return s.HasCasterMathAbility();
            };
            Passive_DivisionModule.ShouldEquipDelegate = (a, s) =>
            {
                return s.HasCasterMathAbility();
            };
            Passive_SubtractionModule.ShouldEquipDelegate = (a, s) =>
            {
                return s.HasCasterMathAbility();
            };
            Passive_CorrosiveBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiBuilder;
            };
            Passive_BlackSnake.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            // The only predicate in this method that uses ||. Either HasMovementAbility or
            // HasLaserAbility alone is enough.
            Passive_Economizer.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility || AutoEquipTracker.HasLaserAbility;
            };
            Passive_FlyingFortress.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            Passive_SelflessSupport.ShouldEquipDelegate = (a, s) =>
            {
                return false;
            };
            // Complement of Passive_Mothership and Passive_FlyingFortress. For any value of
            // HasDeployAbility, either this one passes or those two do.
            Passive_Solitaire.ShouldEquipDelegate = (a, s) =>
            {
                return !AutoEquipTracker.HasDeployAbility;
            };
            Passive_Mothership.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasDeployAbility;
            };
            Passive_BouncePlating.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMovementAbility;
            };
            // Same Sage_TimeSwell test on s as Passive_Chronodrive.
            Passive_TempralTuning.ShouldEquipDelegate = (a, s) =>
            {
                return s.HasAbility(Sage_TimeSwell.ID);
            };
            Passive_Ultimamp.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasAEAbility;
            };
            Passive_CorrosiveStrikes.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasMeleeAbility;
            };
            // Unlike the other beacon passives, this one needs only HasGeminiConsumer. It can pass
            // while HasGeminiBuilder is false.
            Passive_MendingBeacons.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasGeminiConsumer;
            };
            Passive_AuxProjectors.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasHologramAbility;
            };
            // Passive_PrismPlating and Passive_PhasedPerlite close the method with the plain
            // stealth rule.
            Passive_PrismPlating.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
            Passive_PhasedPerlite.ShouldEquipDelegate = (a, s) =>
            {
                return AutoEquipTracker.HasStealthAbility;
            };
        }
    }
}
