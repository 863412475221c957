/*
 * Holds the ability name tables and the per-effect hooks of the static ability manager. Display
 * names are saved as a ushort count followed by legacy-name/current-name pairs. On load, those
 * names are matched to list indices through the legacy names, and then alias abilities copy names
 * from their base abilities, so the override must run after the loop. Next come a two-letter
 * prefix table per ability type, targeting checks, and hull, AI and score providers for
 * deployables. A long run of predicates then accepts abilities by category, equip type or
 * alignment, or accepts entities by mobility or world-object status. The on-hit, on-projectile and
 * damage-modifier hooks that follow look entities up in ClientManager.EByID by UID and change
 * their health, energy, heat or stealth, and several of them use a hit list as scratch space that
 * they fill and then clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Managers;
using CydeTia.Interfaces;
using CydeTia.Audio;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Abilities.MovementAbilities;
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using System.IO;

namespace CydeTia.Gameplay.Abilities
{
    /// <summary>
    /// Do not add more abilities through this class, it breaks the inheritance tree.
    /// Here to class abilities depending on the selects. This is required to perform switch statments, since
    /// meleeing is more specific in how it is executed (requires inject of cockpit model matrix)
    /// </summary>
    public static partial class AbilityManager
    {
        /// <summary>
        /// Builds a new type-to-prefix table on each call, so a second call replaces the old
        /// dictionary instead of failing on keys already present; within one call, Dictionary.Add
        /// throws if a type were listed twice.
        /// </summary>
        private static void InitPrefixes()
        {
            // Passing AbilityTypeEqualityComparer.Default makes every key comparison in this table
            // go through that comparer instead of the default one for the enum.
            AbilityTypePrefixes = new Dictionary<AbilityType, string>( AbilityTypeEqualityComparer.Default );
            // Thirteen types get a two-character code; a type not listed here has no entry, so
            // reading it through the indexer throws KeyNotFoundException.
            AbilityTypePrefixes.Add( AbilityType.Melee, "AT" );
            AbilityTypePrefixes.Add( AbilityType.Cloaking, "CO" );
            AbilityTypePrefixes.Add( AbilityType.Decoy, "DF" );
            AbilityTypePrefixes.Add( AbilityType.Deploy, "DP" );
            AbilityTypePrefixes.Add( AbilityType.FMG, "FD" );
            AbilityTypePrefixes.Add( AbilityType.GodGiven, "GG" );
            AbilityTypePrefixes.Add( AbilityType.GuildsGift, "GC" );
            AbilityTypePrefixes.Add( AbilityType.Laser, "LZ" );
            AbilityTypePrefixes.Add( AbilityType.MathZeroGuns, "MS" );
            AbilityTypePrefixes.Add( AbilityType.Movement, "MV" );
            AbilityTypePrefixes.Add( AbilityType.Passive, "PA" );
            AbilityTypePrefixes.Add( AbilityType.Projectile, "PR" );
            AbilityTypePrefixes.Add( AbilityType.ShieldBuster, "SB" );
        }

        /// <summary>
        /// To provide backwards compatiblity for the abiliyt dictionary. This method will allow
        /// the ability name to be represented. There is no need to use this method for each ability
        /// since ability appearances will be target specific. This is a blanket setter through
        /// ability ids.
        /// </summary>
        #region Ability Name Set Methods
        public static void SetAbilityName( ushort abilityID, string newName )
        {
            // PT(1) : Fail safe
            if( newName == null || newName == "" ) { return; }
            // Returns without change if any ability, the target included, already carries newName,
            // so names set through this method stay unique; the scan is linear over the whole
            // list.
            for( int i = 0; i < Abilities.Count; i++ )
            {
                if( Abilities[i].Name.CompareTo( newName ) == 0 ) { return; }
            }
            // abilityID is used directly as a list index, so it must be the ability's position in
            // Abilities, and an out-of-range value throws; the name is assigned directly, while
            // the loader goes through SetName.
            Abilities[abilityID].Name = newName;
        }
        private static void WriteAbilityLegacyNamesBaseOnCriteria( InstanceBool<Ability> criteria )
        {
            // Invokes criteria once on each ability in list order; any work is done inside the
            // delegate.
            for( int i = 0; i < Abilities.Count; i++ )
            {
                criteria( Abilities[i] );
            }
        }
        /// <summary>
        /// With Conditional("DEBUG"), calls to this method are dropped from any build where the
        /// calling code does not define DEBUG, so none of its effects occur there.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteAbilityData( InstanceBool<Ability> validAbility, ToStringDelegate<Ability> data, string dataInfo = "" )
        {
            // Invokes validAbility once per ability, in list order.
            for( int i = 0; i < Abilities.Count; i++ )
            {
                validAbility( Abilities[i] );
            }
        }
        public static bool IsCasterMathAbility( Ability a )
        {
            // Matches exactly five abilities by ID; the Entropic predicates below rely on this so
            // their effects apply only to these abilities.
            return a.ID == P_SuperSineShot.ID ||
                a.ID == P_SpiralShot.ID ||
                a.ID == P_ConvergingShot.ID ||
                a.ID == P_BlossomShot.ID ||
                a.ID == P_ContraNova.ID;
        }
        /// <summary>
        /// Conditional("DEV") drops calls unless DEV is defined. BinaryWriter.Write(string)
        /// prefixes each string with its length, which is the format ReadString in LoadAbilityNames
        /// expects.
        /// </summary>
        [System.Diagnostics.Conditional("DEV")]
        public static void SaveAbilityNames()
        {
            // FileMode.Truncate opens an existing file and empties it, so the file must already
            // exist, or File.Open throws FileNotFoundException.
            FileStream stream = File.Open( StorageManager.DevContentDirectory + @"\Data\abilityNames.bin", FileMode.Truncate );
            BinaryWriter b = new BinaryWriter( stream );

            // The count is cast to ushort, so with more than 65535 abilities it would wrap and the
            // loader would read the wrong number of pairs.
            b.Write( (ushort)Abilities.Count );
            for( int i = 0; i < Abilities.Count; i++ )
            {
                // Each pair is written legacy name first, then current name; the loader reads them
                // in that order.
                b.Write( Abilities[i].LegacyName );
                b.Write( Abilities[i].Name );
            }

            b.Close(); //closing BinaryWriter b, also closes stream.
            stream.Close();
        }
		/// <summary>
		/// Reads the data written by SaveAbilityNames through the content pipeline. An empty stream
		/// returns at once, which also skips OverrideLoadedAbilityNames.
		/// </summary>
		public static void LoadAbilityNames( Microsoft.Xna.Framework.Content.ContentManager content )
        {
            BinaryReader b = content.Load<BinaryReader>( @"Data\abilityNames");
            if( b.BaseStream.Length == 0 ) { return; }

            // Maps each ability's LegacyName to its list index; Dictionary.Add throws if two
            // abilities share a legacy name.
            Dictionary<string, ushort> legacyNames = new Dictionary<string,ushort>( Abilities.Count );
            for( int i = 0; i < Abilities.Count; i++ )
            {
                legacyNames.Add( Abilities[i].LegacyName, (ushort)i );
            }
            // Both strings of every stored pair are read even when the legacy name is unknown,
            // which keeps the reader aligned on the next pair. Unknown names are skipped, and
            // abilities with no stored pair keep their names. Example: if the pair ("A", "B") is
            // stored and the ability at index 7 has legacy name "A", index 7 is renamed "B".
            ushort count = b.ReadUInt16();
            for( int i = 0; i < count; i++ )
            {
                string legacyName = b.ReadString();
                string newName = b.ReadString();
                if( legacyNames.ContainsKey( legacyName ) )
                {
                    Abilities[legacyNames[legacyName]].SetName( newName );
                }
            }

            // Must follow the loop, because the aliases copy names such as P_Longbow.Name, and
            // running the override first would copy the names from before the load.
            OverrideLoadedAbilityNames();
        }
        /// <summary>
        /// Gives variant abilities the display name of their base ability, or a fixed literal. Each
        /// call reads the base names as they are at that moment, so calling it again after a rename
        /// propagates the new names.
        /// </summary>
        public static void OverrideLoadedAbilityNames()
        {
            // Example: once P_Longbow has its loaded name, P_InfiniteLongbow takes the same label.
            P_InfiniteLongbow.SetName( P_Longbow.Name );
            P_InfiniteASPRocket.SetName( P_ASPRocket.Name );
            P_MN_DualCannon.SetName( P_DualCannon.Name );
            F_MN_StaticDischarge.SetName( F_StaticDischarge.Name );
            // These literal names replace whatever the file held for these abilities, since this
            // runs after the load loop.
            MN_BarrelDeath.SetName( "Explosion" );
            MN_BebopNonPen.SetName( L_BebopBeam.Name );
            MN_MissleSalvoHalfRange.SetName( P_MissleSalvo.Name );
            MN_RocketOnARopeDeath.SetName( M_RocketOnARope.Name );
            MN_SLOD.SetName( "Spinning Lasers of Doom" );
            MN_BEVOCharge.SetName( "Charge" );
            MN_TowerLaser.SetName( "Tower Laser" );
        }
        #endregion

        private static bool IsNotInStealth( Entity o, Entity e )
        {
            // Only e is inspected and o is ignored; InStealth works as a count, so any value of 1
            // or more counts as stealthed.
            return e.InStealth < 1;
        }
        #region Validates
        private static bool IsTargetableOrScanned( Entity o, Entity e )
        {
            // World objects always pass. Other entities pass when they are not stealthed and
            // IsTargetable is at least 1.
            if( !e.IsWObject )
            {
                if( e.InStealth >= 1 || e.IsTargetable < 1 )
                {
                    // A hidden or untargetable entity passes only if it carries the scanner-buoy
                    // detect debuff credited to o's UID, so a scan by another entity does not
                    // reveal it to o. Example: a ship with InStealth 2 scanned by o passes, and
                    // the same ship scanned only by someone else fails.
                    return e.HasDebuff( BuffManager.S_ScannerBuoyDetect.ID, o.UID );
                }
            }
            return true;
        }
        /// <summary>
        /// Applies the same rule as IsTargetableOrScanned: world objects pass, and stealthed or
        /// untargetable entities pass only when scanned by o.
        /// </summary>
        private static bool IsVisibleOrScanned( Entity o, Entity e )
        {
            // ignore scanner buoys
            if( !e.IsWObject )
            {
                // ignore scanner busted buoys
                if( e.InStealth >= 1 || e.IsTargetable < 1 )
                {
                    return e.HasDebuff( BuffManager.S_ScannerBuoyDetect.ID, o.UID );
                }
            }
            return true;
        }
        #endregion

        #region Damage Deployable Specific
        private static HullTemplateData GetScannerBuoyHull()
        {
            // Reads the "Scanner" template under the Vortop hull's ID in DevHullTemplates.
            return HullManager.DevHullTemplates[HullManager.T_Vortop.ID]["Scanner"];
        }
        private static Entity GetScannerBuoyAI()
        {
            return EntityManager.AI_DummyCCW;
        }
        /// <summary>
        /// Scores a scanner buoy at the AI ship's position from the entities within
        /// EffectiveRadius: enemy count times friendly count times 0.25. Example: 4 enemies and 2
        /// friendlies give 2, and with no enemies or no friendlies the score is 0.
        /// </summary>
        private static float ScoreScannerBuoy(DeployTemplate a, AIShip ai)
        {
            // These queries write into the template's own hit lists, so both calls fill a, and the
            // lists are what the score is read from.
            ClientManager.GetEnemyCircleCollisions( a, ai.Position2D, a.EffectiveRadius, true, true );
            ClientManager.GetFriendlyCircleCollisions( a, ai.Position2D, a.EffectiveRadius, true, true );
            float score = a.HitEnemyEntityUIDs.Count * a.HitFriendlyEntityUIDs.Count * 0.25f;
            // Clears the lists so the next scoring or use of this template does not start with
            // these hits.
            a.ClearHitLists();
            return score;
        }
        private static HullTemplateData GetDecoyProjectorHull()
        {
            // Reads the "DecoyProjector" template under the Vortop hull's ID in DevHullTemplates.
            return HullManager.DevHullTemplates[HullManager.T_Vortop.ID]["DecoyProjector"];
        }
        private static Entity GetDecoyProjectorAI()
        {
            return EntityManager.AI_Dummy;
        }
        private static void OnDecoyProjectorDeployed(Entity e)
        {
            // Only entities that the local ship does not treat as enemies get the effect. For
            // them, a looping additive "thornLines" sprite is added in the entity's faction tint,
            // with e passed to it, and the release sound is played at e.
            if( !ClientManager.LocalShip.EntityIsEnemySmart( e ) )
            {
                ClientManager.AddAnimatedSprite( "thornLines", AnimationType.Loop, BlendType.Additive, e.Faction.Tint, 255, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleAlphaRotationZero, 0.25f, 
                    float.MaxValue, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, 0, 0, e, 0 );
                AudioManager.PlaySmartSound3D( SBType.Ability, "decoyBuoyRelease", e, 1 );
            }
        }
        /// <summary>
        /// Same product score as the scanner buoy, but world objects are removed from both lists
        /// before counting. Example: 3 enemy hits of which 1 is a world object, plus 2 friendlies,
        /// give 2 × 2 × 0.25 = 1.
        /// </summary>
        private static float ScoreDecoyProjector( DeployTemplate a, AIShip ai )
        {
            ClientManager.GetEnemyCircleCollisions( a, ai.Position2D, a.EffectiveRadius, true, true );
            ClientManager.GetFriendlyCircleCollisions( a, ai.Position2D, a.EffectiveRadius, true, true );
            // Filtering has to come after both queries and before the counts are read, or world
            // objects would inflate the score.
            a.FilterOutWObjectHits( a.HitEnemyEntityUIDs );
            a.FilterOutWObjectHits( a.HitFriendlyEntityUIDs );
            float score = a.HitEnemyEntityUIDs.Count * a.HitFriendlyEntityUIDs.Count * 0.25f;
            a.ClearHitLists();
            return score;
        }
        private static HullTemplateData GetDronebeeHull()
        {
            // Looks the hull up by the name "Drone MK I" through HullManager.DH.
            return HullManager.DH( HullManager.D_Dronebee, "Drone MK I" );
        }
        private static Entity GetDronebeeAI()
        {
            return EntityManager.AI_MOBA;
        }
        #endregion
        #region Additional Effects
        #region Math Zero Guns

        /// <summary>
        /// Each Valid predicate from here on takes an ability and returns whether it matches a
        /// category flag (laser, melee, mine, rocket, AE and so on), an equip type or an alignment;
        /// the ones that return true accept any ability.
        /// </summary>
        private static bool MathZeroGunsValid( Ability ability )
        {
            return ability.IsLaserAbility;
        }
        #endregion
        #region Mining Dreno Rig
        private static bool MiningDrenoRigValid( Ability ability )
        {
            // Matches on EquipType alone, so any ability equipped as a mining rig qualifies,
            // whatever its category flags.
            return ability.EquipType == EquipType.MiningRig;
        }
        #endregion
        #region Plasma Tracker
        private static bool PlasmaTrackerValid( Ability ability )
        {
            return  ability.IsLaserAbility;
        }
        #endregion
        #region Plasma Drape
        private static bool PlasmaDrapeValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Solar Flare
        private static bool SolarFlareValid( Ability ability )
        {
            return ability.IsAEAbility;
        }
        #endregion
        #region Hateveil
        private static bool HateveilValid( Ability ability )
        {
            // Accepts every ability, including ones with no category flag set.
            return true;
        }
        #endregion
        #region Nullsphere
                private static bool NullsphereValid( Ability ability )
                {
                    return true;
                }
        #endregion
        #region Penetration Fields
        private static bool PenetrationFieldsValid( Ability ability )
        {
            return ability.IsLaserAbility;
        }
        #endregion
        #region Singularity Fields
                private static bool SingularityFieldsValid( Ability ability )
                {
                    return ability.IsAEAbility;
                }
        #endregion
        #region Wormhole Injectors
                private static bool WormholeInjectorsValid( Ability ability )
                {
                    return ability.IsAEAbility;
                }
        #endregion
        #region Bonanza Beacons
        private static bool BonanzaBeaconsValid( Ability ability )
        {
            return ability.IsMovementAbility;
        }
        #endregion
        #region WhizBang Chamber 
        private static bool WhizBangChamberValid( Ability ability )
        {
            // Only fixed-cannon equip types qualify; the same test is repeated for Projectile
            // Collider and Whizbang.
            return ability.EquipType == EquipType.FixedCannon;
        }
        #endregion
        #region MiningBooster Circuit
        private static bool MiningBoosterCircuitValid( Ability ability )
        {
            return ability.EquipType == EquipType.MiningRig;
        }
        #endregion
        #region Spireal Orbitals
        private static bool SpirealOrbitalsValid( Ability ability )
        {
            // Only abilities with Hostile alignment qualify; every other alignment value is
            // rejected.
            return ability.Alignment == AbilityAlignment.Hostile;
        }
        #endregion
        #region Ampleplant Field
        private static bool AmpleplantFieldValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Sonic Screamer
        private static bool SonicScreamerValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Waveskimmers
        private static bool WaveskimmersValid( Ability ability )
        {
            return ability.IsAEAbility;
        }
        #endregion
        #region Siege Zone
        private static bool SiegeZoneValid( Ability ability )
        {
            return ability.IsAEAbility;
        }
        #endregion
        #region Thermic Lance
        private static bool ThermicLanceValid( Ability ability )
        {
            return ability.IsLaserAbility;
        }
        #endregion
        #region Projectile Dispersal
        private static bool ProjectileDispersalValid( Ability ability )
        {
            return ability.IsProjectileAbility;
        }
        #endregion
        #region Personal Space Bubble
        private static bool PersonalSpaceBubbleValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Assault Rigger
        private static bool AssaultRiggerValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Projectile Collider
        private static bool ProjectileColliderValid( Ability ability )
        {
            return ability.EquipType == EquipType.FixedCannon;
        }
        #endregion
        #region Mini Mining Backlink
        private static bool MiniMiningBacklinkValid( Ability ability )
        {
            return ability.EquipType == EquipType.MiningRig;
        }
        #endregion
        #region Transparent Warheads
        private static bool TransparentWarheadsValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Rocket Revokers
        private static bool RocketRevokersValid( Ability ability )
        {
            return ability.IsMovementAbility;
        }
        #endregion
        #region Displaced Position
        private static bool DisplacedPositionValid( Ability ability )
        {
            // Qualifies only abilities flagged as impulse abilities.
            return ability.IsImpulseAbility;
        }
        #endregion
        #region Inversion Bulbs
        private static bool InversionBulbsValid( Ability ability )
        {
            return true;
        }
        #endregion
        #region Aggro Reallocaters
        private static bool AggroReallocatersValid( Ability ability )
        {
            return ability.Alignment == AbilityAlignment.Hostile;
        }
        #endregion
        #region Paralytic Montage 
        private static bool ParalyticMontageValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion 
        #region Hacking CodeWorm
        private static bool HackingCodeWormValid( Ability ability )
        {
            // Qualifies only abilities flagged as sage abilities.
            return ability.IsSageAbility;
        }
        #endregion
        #region Mimic Molecules
        private static bool MimicMoleculesValid( Ability ability )
        {
            // Qualifies only abilities flagged as hologram abilities.
            return ability.IsHologramAbility;
        }
        #endregion
        #region Synthetic Dimensions
        private static bool SyntheticDimensionsValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Spectral Payload
        private static bool SpectralPayloadValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Artificial Intelligence
        private static bool ArtificialIntelligenceValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region MomentumPatcher
        private static bool MomentumPatcherValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Vacuum Dynamics
        /// <summary>
        /// The EntityValid predicates filter entities rather than abilities. This one, like
        /// Containment Seals, Momentum Sync and Negative Dipole, rejects immovable entities.
        /// </summary>
        private static bool VacuumDynamicsEntityValid( Entity entity )
        {
            return !entity.IsImmovable;
        }
        #endregion
        #region Pocket Dimensions
        private static bool PocketDimensionsValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Containment Seals
        private static bool ContainmentSealsEntityValid( Entity entity )
        {
            return !entity.IsImmovable;
        }
        #endregion
        #region Photonic Frictionless Gel
        private static bool PhotonicFrictionlessGelValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Momentum Lock
        private static bool MomentumLockEntityValid( Entity entity )
        {
            // Accepts every entity, immovable ones and world objects included.
            return true;
        }
        #endregion
        #region Static Lock
        private static bool StaticLockValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Momentum Sync
        private static bool MomentumSyncEntityValid( Entity entity )
        {
            return !entity.IsImmovable;
        }
        #endregion
        #region Dragon Molds
        private static bool DragonMoldsValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Negative Dipole
        private static bool NegativeDipoleEntityValid( Entity entity )
        {
            return !entity.IsImmovable;
        }
        #endregion
        #region Trapped Space
        private static bool TrappedSpaceValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Trance Lock
        private static bool TranceLockEntityValid( Entity entity )
        {
            return true;
        }
        #endregion
        #region Ore Claimer
        private static bool OreClaimerValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Trance Induction
        private static bool TranceInductionEntityValid( Entity entity )
        {
            // Rejects world objects but, unlike the mobility filters, keeps immovable entities.
            return !entity.IsWObject;
        }
        #endregion
        #region Etherium Trap
        private static bool EtheriumTrapValid( Ability ability )
        {
            return true;
        }
        #endregion
        #region Graviton Trap
        private static bool GravitonTrapEntityValid( Entity entity )
        {
            return !entity.IsWObject;
        }
        #endregion
        #region Scramble Shield
        private static void ScrambleShieldOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Heals the dealer, not the receiver, by damage × ShieldScrambleSiphon, passing a null
            // ability and the dealer's own UID as the source; both UIDs must be present in EByID.
            ClientManager.EByID[dealerUID].Heal( null, damage * ShieldScrambleSiphon, dealerUID, true, true );
        }
        #endregion
        #region Whizbang
        private static bool WhizbangValid( Ability ability )
        {
            return ability.EquipType == EquipType.FixedCannon;
        }
        #endregion
        #region NM Blade
        private static bool NMBladeValid( Ability ability )
        {
            return ability.IsMeleeAbility;
        }
        #endregion
        #region Bonus Cores
        private static bool BonusCoresValid( Ability a )
        {
            return true;
        }
        #endregion
        #region Processing Power
        private static bool ProcessingPowerValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region AssaultPower Charager
        private static bool AssaultPowerChargerValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Percussive Stabilizers
        private static bool PercussiveStabilizersValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Ampleload Backlink
        private static bool AmpleloadBacklinkValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Offshoot Mechanics
        private static bool OffshootMechanicsValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Blast Radius Optimizer
        private static bool BlastRadiusOptimizerValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Rumble Dome
        private static bool RumbleDomeValid( Ability ability )
        {
            return ability.IsLaserAbility;
        }
        #endregion
        #region Charge Plume
        private static bool ChargePlumeValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Sear Proof Ejectors
        private static void SearProofEjectorsOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Adds a second hit on the receiver worth 20% of the damage, as direct damage credited
            // to the same ability and dealer. Example: a 150-damage hit adds 30.
            ClientManager.EByID[recieverUID].DealDirectDamage( ability, damage * 0.20f, dealerUID, hitDirection );
        }
        /// <summary>
        /// Used to charge up Internal power cells.
        /// </summary>
        private static void ChargePowerCellsOnProjectile( Projectile projectile )
        {
            // Gives the owner energy equal to the projectile's damage times
            // EmpoweredWarheadsEnergyRatio; the owner's UID must still be in EByID when the
            // projectile triggers this.
            ClientManager.EByID[projectile.OwnerUID].EffectStatistic( StatType.Energy, projectile.Damage * EmpoweredWarheadsEnergyRatio, projectile.OwnerUID, false );
         }
        #endregion
        #region Heat Booster
        private static bool HeatBoosterValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Thermal Envelope re:Heat Envelope
        private static void ThermalEnvelopeOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Adds heat to the receiver at 1.5 times the Passive_ThermalWarheads conversion ratio,
            // credited to the dealer. Example: with a ratio of 0.2, a 100-damage hit adds 30 heat.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Heat, damage * Passive_ThermalWarheads.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Overheat Charger
        private static bool OverheatChargerValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Heat Gradient Refractor
        private static void HeatGradientRefractorOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Same pattern as Sear Proof Ejectors at 25%: an 80-damage hit adds 20 direct damage.
            ClientManager.EByID[recieverUID].DealDirectDamage( ability, damage * 0.25f, dealerUID, hitDirection );
        }
        private static void HeatGradientRefractorOnProjectile( Projectile projectile )
        {
            ClientManager.EByID[projectile.OwnerUID].EffectStatistic( StatType.Energy, projectile.Damage * 0, projectile.OwnerUID, false );
        }
        #endregion
        #region Heat Condenser re:Thermal Booster
        private static bool HeatCondenserValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        private static void HeatCondenserOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Uses the same 1.5 × ratio heat formula, but with the Passive_ThermalMineCores ratio.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Heat, damage * Passive_ThermalMineCores.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Energy Retardants
        private static bool EnergyRetardantsValid( Ability ability )

        {
            return ability.IsRocketAbility;
        }
        private static void EnergyRetardantsOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Changes the receiver's energy by damage × the Passive_SappingWarheads ratio × 1.5;
            // whether energy goes up or down depends on the sign of that ratio.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Energy, damage * Passive_SappingWarheads.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Energy Accelerators re:Energy Retardants
        private static bool EnergyAcceleratorsValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        private static void EnergyAcceleratorsOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Same formula with the Passive_ChargedWarheads ratio, so this effect and Energy
            // Retardants differ only in which passive's ratio they scale.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Energy, damage * Passive_ChargedWarheads.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Energy Dampeners
        private static bool EnergyDampenersValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        private static void EnergyDampenersOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Mine counterpart of Energy Retardants, scaling the Passive_SappingMineCores ratio by
            // 1.5.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Energy, damage * Passive_SappingMineCores.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Energy Conductors re:Energy Dampeners
        private static bool EnergyConductorsValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        private static void EnergyConductorsOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Mine counterpart of Energy Accelerators, scaling the Passive_ChargedMineCores ratio
            // by 1.5.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Energy, damage * Passive_ChargedMineCores.DamageToStatConversionRatio * 1.5f, dealerUID, false );
        }
        #endregion
        #region Multiplication Heals
        private static bool MultiplicationHealsValid( Ability ability )
        {
            // Any ability with a positive BasePayload qualifies; zero or negative payloads are
            // rejected.
            return ability.BasePayload > 0;
        }
        private static void MultiplicationHealsOnProjectile( Projectile p )
        {
            // Heals the owner a flat 5 per projectile, whatever the projectile's damage, crediting
            // the ability at index p.AbilityID in the owner's own Abilities list.
            ClientManager.EByID[p.OwnerUID].Heal( ClientManager.EByID[p.OwnerUID].Abilities[p.AbilityID], 5, p.OwnerUID, true, true );
        }
        #endregion
        #region Entropic Hitscans
        private static bool EntropicHitscansValid( Ability ability )
        {
            return IsCasterMathAbility( ability );
        }
        private static void EntropicHitscansOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Deals a flat 30 direct damage, independent of the hit's own damage.
            ClientManager.EByID[recieverUID].DealDirectDamage( ability, 30, dealerUID, hitDirection );
        }
        #endregion
        #region Entropic Energy Sucker
        private static bool EntropicEnergySuckerValid( Ability ability )
        {
            return IsCasterMathAbility( ability );
        }
        private static void EntropicEnergySuckerOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // The receiver loses 25 energy and the dealer gains 12.5, half of the amount taken;
            // the dealer's UID is given as the source of both changes.
            ClientManager.EByID[recieverUID].EffectStatistic( StatType.Energy, -25, dealerUID, false );
            ClientManager.EByID[dealerUID].EffectStatistic( StatType.Energy, 12.5f, dealerUID, false );
        }
        #endregion
        #region Entropic Bullet Vampirism
        private static bool EntropicBulletVampirismValid( Ability ability )
        {
            return IsCasterMathAbility( ability );
        }
        private static void EntropicBulletVampirismOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Heals the dealer a flat 10 per hit, credited to the ability.
            ClientManager.EByID[dealerUID].Heal( ability, 10, dealerUID, true, true );
        }
        #endregion
        #region Entropic Multiplication
        private static bool EntropicMultiplicationValid( Ability ability )
        {
            return IsCasterMathAbility( ability );
        }
        /// <summary>
        /// Spreads half of the hit's damage to each enemy found within MultiplicationModuleRange of
        /// the receiver and draws a line to each. Example: a 100-damage hit deals 50 to every enemy
        /// in range.
        /// </summary>
        private static void EntropicMultiplicationOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            Entity recieverEntity = ClientManager.EByID[recieverUID];
            Entity dealerEntity = ClientManager.EByID[dealerUID];

            // Fills the ability's own hit lists with enemies around the receiver's position;
            // because those lists are shared, they are cleared at the end.
            ClientManager.GetEnemyCircleCollisions( ability, recieverEntity.Position2D, MultiplicationModuleRange, true, true );
            float halfDamage = damage * 0.5f;
            for( int i = 0; i < ability.HitEnemyEntityUIDs.Count; ++i )
            {
                Entity e = ClientManager.EByID[ability.HitEnemyEntityUIDs[i]];
                // The hit direction passed is the receiver's position minus the hit entity's
                // position, so it points from each entity toward the receiver.
                e.DealDirectDamage( ability, halfDamage, dealerUID, recieverEntity.Position2D - e.Position2D );
                float width = 1.5f;
                // Draws a line attached to both entities in the dealer's bright faction tint; its
                // third argument grows by 0.11 per point of spread damage, 5.5 for a 50-point
                // share.
                LineBatch.AddAttachedLine( recieverEntity, e, halfDamage * 0.11f, 0.2f, dealerEntity.Faction.BrightTint, LineDataManager.Solid, 1, 1, width );
            }
            // Clearing here keeps these hits out of the ability's next collision query.
            ability.ClearHitLists();

        }
        #endregion
        #region Entropic Cloak Drain
        private static bool EntropicCloakDrainValid( Ability ability )
        {
            return ability.IsMineAbility;
        }
        #endregion
        #region Power Boost Empowernas
        private static bool PowerBoostEmpowernasValid( Ability ability )
        {
            return ability.IsRocketAbility;
        }
        #endregion
        #region Power Boost Empowermines
        private static bool PowerBoostEmpowerminesValid(Ability ability)
        {
            return ability.IsMeleeAbility;
        }
        private static void PowerBoostEmpowerminesOnHit( Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDir )
        {
            // Adjusts the dealer's stealth by 0.5% of the damage dealt. Example: 200 damage gives
            // 1.0.
            ClientManager.EByID[dealerUID].AdjustStealthAmounts( damage * 0.005f );
        }
        #endregion
        #region Amplifier Beacon
        private static float AmplifierBeaconDamageModifier( Ability ability,ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Scales damage by 1 plus the dealer's beacon count on the receiver times
            // AmpBeaconDamagePerBeaconMod, then writes it back through ref and returns it.
            // Example: 2 beacons at 0.15 each turn 100 into 130, and with no beacons the damage is
            // unchanged.
            damage = damage * (1 + (ClientManager.EByID[dealerUID].GetNumberOfBeaconsOnTarget(recieverUID)*AmpBeaconDamagePerBeaconMod));
            return damage;
        }
        #endregion
        #region Armor Plating
        private static float CollisionPlatingDamageModifier( Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // A null ability marks damage with no ability source; only that damage is multiplied,
            // and all other damage is returned unchanged.
            if( ability == null ) { damage = damage * CollisionPlatingMultiplier;}
            return damage;
        }
        private static float InertialPlatingDamageModifier( Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Scales sourceless damage and impulse-ability damage. The null test comes first, so
            // IsImpulseAbility is never read on a null ability.
            if( ability == null || ability.IsImpulseAbility ) { damage = damage * InertialPlatingMultiplier; }
            return damage;
        }
        private static float CrashPlatingDamageModifier( Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection )
        {
            // Follows the same rule as collision plating but uses CrashPlatingMultiplier; like the
            // other modifiers, it updates damage in place and returns the new value.
            if( ability == null ) { damage = damage * CrashPlatingMultiplier; }
            return damage;
        }

        #endregion
        #endregion
    }
}
