/*
 * Holds the tuning constants for many abilities, together with the small static hook methods that
 * the damage, heal, buff and ability-use code calls. Each damage hook takes the damage by ref,
 * scales or reduces it, and returns the same value, so a caller can use either one. The damage
 * hooks find the dealer and receiver through ClientManager.EByID by UID, so both must be present
 * there when a hook runs. Other hooks react to an ability being used, rescale a Buff's
 * DurationLeft, multiply a heal amount, or build field, hull and deploy data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.PowerUps.SubClasses;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Networking;
using CydeTia.Networking.PendingPackets;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;


namespace CydeTia.Gameplay.Abilities
{
    /// <summary>
    /// Class which holds all ability templates and generators
    /// </summary>
    public static partial class AbilityManager
    {
        #region Hooks

        // Phased Perlite
        private static float PhasedPerliteDamageHook(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Only abilities flagged IsAEAbility are scaled, and a null ability passes through
            // unchanged. The factor moves from 1 toward 0.5 as StealthAmountOf for the receiver
            // rises: a value of 1 halves the damage, and 0.5 gives ×0.75.
            if (ability != null && ability.IsAEAbility)
                damage *= MathHelper.Lerp(1f, PhasedPerliteMultiplier, ClientManager.EByID[dealerUID].StealthAmountOf(recieverUID));

            return damage;
        }

        // Solitaire
        private static float SolitaireDamageHook(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The bonus applies only when the dealer's ActiveEntityUIDs list is empty; for
            // example, 100 damage becomes 115.
            if (ClientManager.EByID[dealerUID].ActiveEntityUIDs.Count == 0)
                damage *= SolitaireMultiplier;
            return damage;
        }

        // Firebrand
        private static float FirebrandDamageHook(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The bonus grows with the receiver's heat ratio: 1 gives ×1.2, 0.5 gives ×1.1 and 0
            // leaves the damage unchanged.
            damage *= MathHelper.Lerp(1f, FirebrandMultiplier, ClientManager.EByID[recieverUID].Statistics.Heat.CurrentRatio);
            return damage;
        }

        // Hawk
        private static float HawkDamageHook(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Speed is capped at HawkSpeedMax before it is divided, so the ratio never exceeds 1.
            // A speed of 5 gives ratio 0.5 and ×1.1, while a speed of 20 is capped at 10 and gives
            // ×1.2.
            damage *= MathHelper.Lerp(1f, HawkMax, Math.Min(HawkSpeedMax, ClientManager.EByID[dealerUID].VelocityMagnitude) / HawkSpeedMax);
            return damage;
        }

        // Reinforced Platings
        private static float ReinforcedPlatingDamageHook(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // This subtracts 66% of whatever DamageToHulls reports for this damage. If that call
            // returned the full 100, the damage would drop to 34, and a smaller hull share gives a
            // smaller cut.
            damage -= ClientManager.EByID[recieverUID].DamageToHulls(damage) * ReinforcedPlatingMultiplier;
            return damage;
        }

        // Cloak and Dagger
        private static float CloakAndDaggerDamageHook(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir)
        {
            // The negated dot product is positive only when the hit direction opposes the
            // receiver's face direction, and the clamp zeroes any other case. The fourth root
            // lifts small values: a clamped 0.0625 becomes 0.5, giving ×1.1.
            damage *= MathHelper.Lerp(1f, CloakAndDaggerMultiplier, (float)Math.Pow(MathHelper.Clamp(-Vector2.Dot(ClientManager.EByID[reciever].GetFaceDirection(), dir), 0f, 1f), 0.25));
            return damage;
        }

        // Dominance protocols
        private static void DominanceProtocolsKillHook(Ability ability, Entity killer, Entity dead)
        {
            // Movement and stealth cooldowns are scaled by 1 - rank × 0.2. For example, rank 2
            // gives 0.6, so 40% of the remaining cooldown is removed.
            killer.MultiplySpecificCooldownRemainings(a => a.IsMovementAbility || a.IsStealthAbility, 1 - dead.GetRank() * 0.2f);

            // The killer goes to full stealth, and its Gemini beacons are cleared before the
            // stealth buffs are applied.
            killer.SetStealthAmounts(1f);
            killer.ClearAttachedGeminiBeacons();

            // The duration is the victim's rank minus the ability's EstimatedLatency; for example,
            // rank 3 with a latency of 0.1 gives 2.9.
            BuffManager.State_Stealth.Apply(killer.UID, killer.UID, dead.GetRank() - ability.EstimatedLatency);
            BuffManager.S_StealthRegenStrong.Apply(killer.UID, killer.UID, dead.GetRank() - ability.EstimatedLatency);

            // The sound and the distortion burst both follow the killer, and the burst moves at
            // twice the killer's velocity.
            AudioManager.PlaySmartSound3D(SBType.Ability, "stealth", killer, 1);
            ParticleCreator.Burst(killer.Position2D, killer.Velocity2D * 2f, BurstDataManager.E_DistortSphere, Color.White, killer.BoundingSphere.Radius * 2, 2f, 0, 2f, false);
        }

        /// <summary>
        /// Only movement abilities trigger this hook, and the buff goes to the ability's OwnerUID
        /// rather than to o.
        /// </summary>
        private static void AvoidanceGyrosHook(Entity o, Ability a)
        {
            if (a.IsMovementAbility)
                BuffManager.E_AvoidanceGyros.Apply(a.OwnerUID, a.OwnerUID, AvoidanceGyroDuration);
        }

        /// <summary>
        /// As with Avoidance Gyros, only movement abilities trigger this hook, and the ability
        /// owner gets the heal-over-time buff.
        /// </summary>
        private static void MendingManeuverHook(Entity o, Ability a)
        {
            if (a.IsMovementAbility)
                BuffManager.HoT_MendingManeuver.Apply(a.OwnerUID, a.OwnerUID, MendingManeuverDuration);
        }

        /// <summary>
        /// Only the Time Swell ability triggers this hook, and Chronodrive lasts exactly as long as
        /// the swell's TotalDuration.
        /// </summary>
        private static void TimeSwellChronodriveHook(Entity o, Ability a)
        {
            if (a.ID == Sage_TimeSwell.ID)
            {
                // Apply chronodrive
                BuffManager.S_Chronodrive.Apply(o.UID, o.UID, Sage_TimeSwell.TotalDuration);
            }
        }

        /// <summary>
        /// Both tuning buffs are applied together, with the same duration as Time Swell.
        /// </summary>
        private static void TimeSwellTuningHook(Entity o, Ability a)
        {
            if (a.ID == Sage_TimeSwell.ID)
            {
                // Apply mitigate and amplify
                BuffManager.E_TempTuningMitigate.Apply(o.UID, o.UID, Sage_TimeSwell.TotalDuration);
                BuffManager.E_TempTuningAmplify.Apply(o.UID, o.UID, Sage_TimeSwell.TotalDuration);
            }
        }

        /// <summary>
        /// Only non-passive Sage abilities equipped in the Corona slot trigger this hook, which
        /// applies Swift Soul for 6.
        /// </summary>
        private static void SwiftSoulHook(Entity o, Ability a)
        {
            if (!a.IsPassiveAbility && a.IsSageAbility && a.EquipType == EquipType.Corona)
                BuffManager.E_SwiftSoul.Apply(a.OwnerUID, a.OwnerUID, 6f);
        }

        /// <summary>
        /// The trigger rule matches Swift Soul, but here the heal and the visuals target o rather
        /// than the ability owner.
        /// </summary>
        private static void SalvationHook(Entity o, Ability a)
        {
            if (!a.IsPassiveAbility && a.IsSageAbility && a.EquipType == EquipType.Corona)
            {
                o.Heal(a, SalvationHealAmount, o.UID);

                // audio
                AudioManager.PlaySmartSound3D(SBType.Ability, "salvation", o, 1);

                // Particles
                ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 200, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.ScaleAlphaRotationZero, 0.75f, 0f, 2f, 2f, 0f, 0f, 0f, 0f, 0.175f, o, 0);
                // This is the same whirl sprite as the line above except that the sign of one
                // argument is flipped (0.175 versus -0.175), so the pair is mirrored.
                ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 200, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.ScaleAlphaRotationZero, 0.75f, 0f, 2f, 2f, 0f, 0f, 0f, 0f, -0.175f, o, 0);
                // The cylinder's size argument scales with o's bounding radius, so larger ships
                // get a larger cylinder.
                ClientManager.AddAttachedModel(o, SimpleModelManager.AimCylinder, DrawUtil.TargetReticleGreen, BlendType.Additive, 1f,
                        o.BoundingSphere.Radius * 300f, 0f, 1f, 1f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, false, 0.35f);

                // Bloom
                if (o.UID == ClientManager.LocalShip.UID)
                {
                    PostProcessManager.Bloom.BloomIntensity.AddMultiplier(new PD_Spline(1f, 2f, 0f, 0f, 3f, null, null, true));
                    PostProcessManager.Bloom.BloomSaturation.AddMultiplier(new PD_Spline(1f, 2f, 0f, 0f, 3f, null, null, true));
                }
            }
        }

        /// <summary>
        /// A buff-applied hook that keeps 70% of the remaining duration; for example, 4 becomes
        /// 2.8.
        /// </summary>
        private static void ScaleBuffDurationSeventyPercent(Entity o, Entity e, Buff b)
        {
            b.DurationLeft *= 0.7f;
        }

        /// <summary>
        /// This keeps 75% of the remaining duration, so 4 becomes 3.
        /// </summary>
        private static void ScaleBuffDurationThreeQuarters(Entity o, Entity e, Buff b)
        {
            b.DurationLeft *= 0.75f;
        }

        /// <summary>
        /// This keeps a quarter of the remaining duration, so 4 becomes 1.
        /// </summary>
        private static void ScaleBuffDurationQuarter(Entity o, Entity e, Buff b)
        {
            b.DurationLeft *= 0.25f;
        }

        // Fallback Veer
        private static void FallbackVeerHook(Entity o, Entity e, Buff b)
        {
            // Fallback shielding is given to o for as long as the triggering buff has left, so it
            // reads DurationLeft at the moment the hook runs.
            BuffManager.E_FallbackShielding.Apply(o.UID, o.UID, b.DurationLeft);
        }

        // Security Veer
        private static void SecurityVeerHook(Entity o, Entity e, Buff b)
        {
            // Security shielding is given to o for the triggering buff's remaining duration.
            BuffManager.HoT_SecurityShielding.Apply(o.UID, o.UID, b.DurationLeft);
        }

        // RCS Veer
        private static void RcsVeerHook(Entity o, Entity e, Buff b)
        {
            // This applies the same 0.75 scaling as ScaleBuffDurationThreeQuarters.
            b.DurationLeft *= 0.75f;
        }

        // Entanglement
        private static void EntanglementHook(Entity o, Entity e, Buff b)
        {
            // This scales the remaining duration by EntanglementMultiplier.
            b.DurationLeft *= AbilityManager.EntanglementMultiplier;
        }

        /// <summary>
        /// Returns true only when ClientManager.SameOrOwned says the two UIDs are neither the same
        /// entity nor in an owning relationship.
        /// </summary>
        private static bool IsNotSameOrOwned(Entity dealer, Entity receiver)
        {
            return !ClientManager.SameOrOwned(dealer.UID, receiver.UID);
        }

        #endregion
        #region General Declarations

        private static float EmpoweredWarheadsEnergyRatio = 0f;

        /// <summary>
        /// Static list which holds every ability implemented in the game
        /// </summary>
        public static List<Ability> Abilities = new List<Ability>();

        /// <summary>
        /// Color of an ability shape for a given Allignment
        /// </summary>
        public static Dictionary<AbilityAlignment, Color> AbilityAlignmentColors = new Dictionary<AbilityAlignment, Color>(AbilityAlignmnetEqualityComparer.Default);
        public static ushort AbilityID = 0;

        #endregion
        #region Shroud Declarations

        /// <summary>
        /// Each stack applies the fifth root, so five stacks multiply back to the full value:
        /// 1.75^(1/5) ≈ 1.118 per stack gives 1.75 after five stacks.
        /// </summary>
        public static readonly float ShroudStackDamage = (float)Math.Pow(1.75, 1d / 5);
        /// <summary>
        /// Unlike the multiplicative factors around it, siphon is a flat 0.06 per stack.
        /// </summary>
        public static readonly float ShroudStackSiphon = 0.060000002f;
        /// <summary>
        /// This is 0.7^(1/5) ≈ 0.931 per stack, so five stacks give 0.7.
        /// </summary>
        public static readonly float ShroudStackAvoidance = (float)Math.Pow(0.7f, 1d / 5);

        #endregion
        #region Fort Declarations

        /// <summary>
        /// This is 1.3^(1/5) ≈ 1.054 per stack, reaching 1.3 at five stacks.
        /// </summary>
        public static readonly float FortStackDamage = (float)Math.Pow(1.3f, 1d / 5);
        public static readonly float FortStackMitigate = (float)Math.Pow(0.7f, 1d / 5);

        #endregion
        #region Zeal Declarations
        private static int ZealShieldStacks = 3;
        private static float ZealShieldFullStackMultiplier = 0.7f;
        /// <summary>
        /// Computed once during static initialisation from the two fields above it: 0.7^(1/3) ≈
        /// 0.888, so three stacks give 0.7. Changing those fields later does not update this value.
        /// </summary>
        public static float ZealShieldDamageMultiplier = (float)Math.Pow(ZealShieldFullStackMultiplier, 1f / ZealShieldStacks);

        #endregion
        #region Deployable Declarations
        public static float DeployableAvoidanceDmgMultiplier = 0.34f;

        #endregion
        #region Amplified Beacons Declarations
        private static float AmpBeaconDamagePerBeaconMod = 0.025f;
        #endregion
        #region Plating Equator Declarations
        private static float CollisionPlatingMultiplier = 0.7f;
        private static float InertialPlatingMultiplier = 0.75f;
        private static float CrashPlatingMultiplier = 0.1f;
        #endregion
        #region Phased Perlite Declarations
        private static float PhasedPerliteMultiplier = 0.5f;
        #endregion
        #region Solitaire Declarations
        private static float SolitaireMultiplier = 1.15f;
        #endregion
        #region Phoenix's Grave Declarations
        private static float FirebrandMultiplier = 1.2f;
        #endregion
        #region Speedball Declarations
        private static float HawkMax = 1.2f;
        /// <summary>
        /// This is the speed at which the Hawk bonus reaches its maximum; any faster speed counts
        /// as this one.
        /// </summary>
        private static float HawkSpeedMax = 10f;
        #endregion
        #region Drill Armor Declarations
        private static float ReinforcedPlatingMultiplier = 0.66f;
        #endregion
        #region Wraith Mask Declarations
        private static float CloakAndDaggerMultiplier = 1.2f;
        #endregion
        #region Avoidance Gyros Declarations
        private static float AvoidanceGyroDuration = 1f;
        #endregion
        #region Thrusterloops Declarations
        private static float MendingManeuverDuration = 1f;
        public static float MendingManeuverHeal = 10f;
        #endregion
        #region Selfless Support Declarations
        private static float SelflessSupportReceiveMultiplier = 0.9f;
        private static float SelflessSupportDealMultiplier = 1.5f; 

        private static float SelflessSupportReceiveHook(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
        {
            // This cuts healing received by 10%, so 50 becomes 45.
            amount *= SelflessSupportReceiveMultiplier;
            return amount;
        }

        private static float SelflessSupportDealHook(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
        {
            // This raises outgoing healing by half, so 50 becomes 75.
            amount *= SelflessSupportDealMultiplier;
            return amount;
        }
        #endregion
        #region Mending Perlite Declarations
        private static float MendingPerliteMultiplier = 1.2f;

        private static float MendingPerliteHealHook(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
        {
            // This adds 20% to the heal, so 50 becomes 60.
            amount *= MendingPerliteMultiplier;
            return amount;
        }
        #endregion
        #region Mending Beacons Declarations
        private static float MendingBeaconsHeal = 15f;

        private static void MendingBeaconRemovedHook(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess)
        {
            // The owner is healed by 15 on every call with a null ability, whichever entity was
            // hit and whether or not the removal was due to excess.
            ClientManager.EByID[ownerUID].Heal(null, MendingBeaconsHeal, ownerUID);
        }
        #endregion
        #region Corrosive Beacons Declarations
        private static void CorrosiveBeaconHitHook(ushort ownerUID, ushort hitUID, byte numBeacon)
        {
            // Entities flagged IsWObject are not corroded, while every other hit entity gets
            // corrode for 2.
            if (!ClientManager.EByID[hitUID].IsWObject)
                BuffManager.E_Corrode.Apply(ownerUID, hitUID, 2f);
        }
        #endregion
        #region Ablation Afterburner Declaration
        private static float NotAfterburningRatio(Entity e)
        {
            // IsAfterburning is read through a Ship cast and treated as a number, so a value of 0
            // returns 1 and a value of 1 returns 0.
            return 1 - (e as Ship).IsAfterburning;
        }
        #endregion
        #region Shrapnel Cover Declarations
        private static void ShrapnelCoverDecoyHook(ushort uid, AIDecoy decoy)
        {
            // The owner is healed by 30 for each decoy event, and the decoy itself is not used.
            ClientManager.EByID[uid].Heal(null, 30f, uid);
        }
        #endregion
        #region Reinforce Declarations
        private static void ReinforceRepairEffect(Entity entity)
        {
            // Plays a looping warm-coloured repair sprite on the entity, scaled by
            // PowerUpRepair.AScale so it matches the repair power-up.
            ClientManager.AddAnimatedSprite("repair", AnimationType.Loop, BlendType.Alpha, new Color(255, 195, 90), 255, ref TDManager.ScaleAlphaRotationZero, 
                1f, ref TDManager.ScaleAlphaRotationZero, 2.5f, 0f, PowerUpRepair.AScale, PowerUpRepair.AScale, 0f, -1f, 0f, 0f, 0f, entity, 0);
        }
        #endregion
        #region Wrecking Compiler Declarations
        private static bool IsSmokeName(string s)
        {
            // Only the text before the first underscore is compared. "smoke_big" and "smoke"
            // match, but "smokey" does not, because Split returns the whole string when there is
            // no underscore.
            string[] strNameSplit = s.Split('_');
            return strNameSplit[0] == "smoke";
        }
        #endregion
        #region Projection Lattice
        private static Field CreateProjectionLatticeField(Ability a, Vector2 pos, float rad)
        {
            // The field lasts for float.MaxValue, so it only goes away if something removes it.
            // Its single AbilityFieldEffect ties it to the ability.
            Field fieldOut = new Field(
                    FieldType.Null, // field type
                    true, // should emit an effect when first created
                    false, // should destroy when first created
                    a.OwnerUID, // the uid of the entity which owns this field
                    a.ID, // the ability id of the ability responsible for this feild
                    float.MaxValue, // field life
                    rad, // field radius
                    0, // id of the dock state which this owner is in
                    pos, // position
                    null, // cone
                    EmitterManager.C_Overheat, // emitter Id
                    TempEmitterDataManager.Overheat, // emitter data key
                    Color.White, // color
                    "", // sound
                    new FieldEffect[] { // effects
                                new AbilityFieldEffect(a, 0, 0.25f, 1, 0, 1, 0), // entity stuffs
                            });

            // After construction, the overheat emitter is tuned: emission times ×2.5, velocity
            // halved, scale ×0.4 and a sphere shape.
            fieldOut.Emitter.MultiplyEmissionTimes(2.5f);
            fieldOut.Emitter.Emitter.VelocityMultiplier *= 0.5f;
            fieldOut.Emitter.Emitter.ScaleMultiplier *= 0.4f;
            // Multiplying by zero sets the size multiplier to 0, whatever it was before.
            fieldOut.Emitter.Emitter.SizeMultiplier *= 0;
            fieldOut.Emitter.Emitter.Type = EmitterType.Sphere;
            return fieldOut;
        }
        #endregion
        #region Subject SR89-A Declarations
        private static void ApplyShortStealth(Entity e)
        {
            // Gives the entity half a second of stealth along with the strong stealth regen.
            BuffManager.State_Stealth.Apply(e.UID, e.UID, 0.5f);
            BuffManager.S_StealthRegenStrong.Apply(e.UID, e.UID, 0.5f);
        }
        #endregion
        #region Subject ML60-A Declarations
        /// <summary>
        /// Each getter returns a fixed slot of HullManager.AuxBays from 0 to 3, so that array needs
        /// at least four entries.
        /// </summary>
        private static HullTemplateData GetAuxBay0()
        {
            return HullManager.AuxBays[0];
        }

        private static HullTemplateData GetAuxBay1()
        {
            return HullManager.AuxBays[1];
        }

        private static HullTemplateData GetAuxBay2()
        {
            return HullManager.AuxBays[2];
        }

        private static HullTemplateData GetAuxBay3()
        {
            return HullManager.AuxBays[3];
        }
        #endregion
        #region Void Skipper Declarations
        /// <summary>
        /// All four ship getters return the same procedural ship, and all four DeploysLeft getters
        /// return the template's count without using the AIShip argument.
        /// </summary>
        private static Entity GetProceduralShip0()
        {
            return EntityManager.AI_ProceduralShip;
        }

        private static float GetDeploysLeft0(DeployTemplate a, AIShip ai)
        {
            return a.DeploysLeft;
        }

        private static Entity GetProceduralShip1()
        {
            return EntityManager.AI_ProceduralShip;
        }

        private static float GetDeploysLeft1(DeployTemplate a, AIShip ai)
        {
            return a.DeploysLeft;
        }

        private static Entity GetProceduralShip2()
        {
            return EntityManager.AI_ProceduralShip;
        }

        private static float GetDeploysLeft2(DeployTemplate a, AIShip ai)
        {
            return a.DeploysLeft;
        }

        private static Entity GetProceduralShip3()
        {
            return EntityManager.AI_ProceduralShip;
        }

        private static float GetDeploysLeft3(DeployTemplate a, AIShip ai)
        {
            return a.DeploysLeft;
        }
        #endregion

    }
}
