/*
 * Builds static mission environments by appending GEvents to a caller-supplied list, each event
 * carrying its own clone of the caller's trigger. CreateHermitBelt and CreateDvorakCity lay out
 * fixed scenes: grid-generated level pieces with hull-loading and attach callbacks, world objects
 * scattered on the generated pieces, and, for the city, a CIR outpost with three carriers, a
 * barrier and priority adjustments. CreateRandomEnvironment packs several whole-environment
 * builders into one ARand action, then adds world-object events for every piece type, scaled by
 * objectMultiplier. SetRandomLightIntensity is the lighting step bundled with the trash level
 * inside that random setup.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions {
  /// <summary>
  /// The MissionManager class manages missions that may be played 
  /// in single player as well as multi player.
  /// </summary>
  public static partial class MissionManager {
    #region Methods

    /// <summary>
    /// Adds three events: the single hermit piece, the grid of uninhabited asteroid pieces, and the
    /// asteroid objects placed on them. Each AGenLevel passes rows - 1 as a ushort, so rows of 0
    /// wraps to 65535 in an unchecked context.
    /// </summary>
    private static void CreateHermitBelt( List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows ) {
      Events.Add( new GEvent( null, 0, 1, 
                              trigger.Clone(), new AGenLevel( "hermit", 0, 0, (ushort) ( rows - 1 ), 1, 1, 
                                                              delegate() {
                                                                // Only the hermit generator gets a loading callback;
                                                                // the second AGenLevel below passes null for it.
                                                                HullManager.LoadAndInitAsteroidPieces( true, false, false, false, true, false );
                                                              },
                                                              new ConstructParam<AIShip>( Level.GetHermit ),
                                                              new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>( Level.GenericAsteroidAttachLogic ),
                                                              faction: FactionType.FreeLancers ) ) );

      // Uses the same GenericAsteroidAttachLogic as the hermit but builds its pieces with
      // GetUninhabitedAsteroidPiece, across the given columns and rows - 1.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AGenLevel( "asteroidLevel", 0, 0, 1, columns, (ushort) ( rows - 1 ),
                                                              null,
                                                              new ConstructParam<AIShip>( Level.GetUninhabitedAsteroidPiece ),
                                                              new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>( Level.GenericAsteroidAttachLogic ),
                                                              faction: FactionType.FreeLancers ) ) );

      // Each wrapper targets ETargets.AsteroidLevelPiece, which picks out the asteroid pieces
      // built above by their ArchID.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new EventAction[] {new AWObject( "asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 1 ),
                                                                 new AWObject( "asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, 2 ),
                                                                 new AWObject( "asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 1, 3 )}) );
    }

    /// <summary>
    /// Lays out the city in order: the trailer store, the main factory piece, the trailer factory,
    /// the outskirt trailers and the sign. Then it adds a CIR outpost ringed by three disabled
    /// carriers, a barrier on DvorakMain, and priority changes for CIR and Host.
    /// </summary>
    private static void CreateDvorakCity( List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows ) {
      // city traything
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AGenLevel( "trailerStore", MathHelper.PiOver2, 4, 0, 1, 1,
                                                              delegate() {
                                                                // The trailer hulls and the store "6r" are loaded
                                                                // before any trailer store is built; the
                                                                // superEntParams below points each store at that same
                                                                // key.
                                                                HullManager.LoadAndInitTrailers();
                                                                HullManager.LoadStores( "6r" );
                                                              },
                                                              new ConstructParam<AIShip>( Level.GetTrailerStore ),
                                                              new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>( Level.TrailerAttachLogic ),
                                                              superEntParams: new Dictionary<string, object>() {{ "store", "6r" }},
                                                              faction: FactionType.FreeLancers ) ) );

      // The main building is a factory piece built under the fixed key "dvorakMain".
      // HullManager.LoadFactoryPieces is passed as the loading callback.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AGenLevel( "dvorak", 0, 3, (ushort) ( rows - 1 ), 1, 1,
                                                              HullManager.LoadFactoryPieces,
                                                              new ConstructParam<AIShip>( delegate( Dictionary<string, object> staticPhysics ) { return Level.GetFactoryPiece( staticPhysics, "dvorakMain" ); } ),
                                                              faction: FactionType.FreeLancers ) ) );

      // The trailer factory chains two attach steps in one delegate: the usual trailer attach,
      // then one attachment from HullManager.FactorySingles under "factory".
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AGenLevel( "trailerFactory", 0, 2, 2, 3, 2, null,
                                                              new ConstructParam<AIShip>( Level.GetTrailerFactory ),
                                                              new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(
                                                                  delegate( ASpawnSuperEntity a, Dictionary<string, object> staticPhysics ) {
                                                                    // The trailer attach runs first, so the factory
                                                                    // single is added on top of the trailer attachments.
                                                                    Level.TrailerAttachLogic( a, staticPhysics );
                                                                    Level.GenericAttach( a, HullManager.FactorySingles, "factory", 1 );
                                                                  } ), faction: FactionType.FreeLancers ) ) );

      // trailer stuff
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AGenLevel( "trailerOutskirt", 0, 0, 0, 5, rows,
                                                              null,
                                                              new ConstructParam<AIShip>( Level.GetTrailerOutskirt ),
                                                              new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>( Level.TrailerAttachLogic ),
                                                              faction: FactionType.FreeLancers ) ) );

      // The sign is placed on whatever ETargets.DvorakMain resolves to, with the numeric arguments
      // 0, 1, 1.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AWObject( "dvorakSign", ETargets.DvorakMain, Vector2.Zero, WObjectData.DvorakSign, 0, 1, 1 ) ) );

      // CIR Outpost
      Vector2 position = new Vector2( Boundaries.Right - 3750, Boundaries.Bottom + 3750 );
      // The outpost is set 3750 units in from the right and bottom boundaries and carries a
      // Scanner utility structure. Its position also anchors the carriers below.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ASpawnOutpost( position, 0, FactionType.CIR, 
                                                                  utility: UtilityStructureType.Scanner ) ) );

      // CIR Carriers
      float offset = HullManager.CarrierScale;
      // Each carrier sits at an offset of HullManager.CarrierScale from the outpost. With an
      // offset of 100, the three land at (100, -100), (-100, -100) and (0, 141.4). All three are
      // then 141.4 units from the outpost, since 100·√2 ≈ 141.4.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ASpawnCarrier( position + new Vector2( offset, -offset ), -MathHelper.PiOver4, FactionType.CIR,
                                                                  name: "carrier" ) ) );
      // This carrier mirrors the previous one across the vertical axis, and its rotation flips
      // sign to match.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ASpawnCarrier( position + new Vector2( -offset, -offset ), MathHelper.PiOver4, FactionType.CIR,
                                                                  name: "carrier" ) ) );
      // Scaling by √2 keeps this carrier at the same distance from the outpost as the two diagonal
      // ones.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ASpawnCarrier( position + new Vector2( 0, offset * MathUtil.SqrtTwo ), 0, FactionType.CIR,
                                                                  name: "carrier" ) ) );

      // A float.MaxValue duration keeps the Disable state on every ETargets.CIRCarrier match for
      // the rest of the mission in practice.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ABuff( ETargets.CIRCarrier, float.MaxValue, BuffManager.State_Disable ) ) );

      // barriers
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ABarrier( ETargets.DvorakMain, float.MaxValue, spriteAnim: "circleFilled",
                                                             blend: BlendType.Additive, soundBank: SBType.Ability, soundCue: "shieldUp",
                                                             material: ObstacleMaterialType.SmoothElastic ) ) );

      // Both priority adjustments run together in one event: CIR gets 0, 0 and Host gets 2, 2,
      // each with the flag set to true.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new EventAction[] { new APriorityAdjust( ETargets.CIR, 0, 0, true ),
                                                                   new APriorityAdjust( ETargets.Host, 2, 2, true )}) );
    }

    /// <summary>
    /// Bundles the candidate environments (trash with lighting, asteroids, trailers, city and,
    /// optionally, an arena) into one ARand. It then always adds object-scatter events for the
    /// trash, asteroid, trailer and city pieces, plus arena objects when arena is set. Counts are
    /// computed as (byte)(k·objectMultiplier + 0.5f), which rounds to the nearest integer for
    /// non-negative input. For example, multiplier 1 gives 2 for k = 2 (2.5 → 2), and 0.7 gives 1
    /// (1.9 → 1).
    /// </summary>
    private static void CreateRandomEnvironment( List<GEvent> Events, EventTrigger trigger, ushort startRow, ushort startColumn, ushort rows, ushort columns, float objectMultiplier = 1, bool arena = false ) {
      // The APack keeps the random lighting and the trash level as a single entry of the list, so
      // they are handled as one unit by the ARand. The trash level covers the grid rectangle taken
      // from the start row/column and size.
      List<EventAction> actions = new List<EventAction>() {  new APack( new EventAction[] {new AGen( SetRandomLightIntensity, false ), new ACreateTrashLevel( Level.GetGridRect( Boundaries, startColumn, columns, startRow, rows ) ) }),
                                                             CreateRandomAsteroidEnv( startColumn, startRow, columns, rows ),
                                                             CreateRandomTrailerEnv( startColumn, startRow, columns, rows ),
                                                             CreateCityAction( startColumn, startRow, columns, rows, 1, 1, 1, 1, 1, 0.1f, 0.25f, name: "city" )};
      // The arena is added only as one more entry of the same ARand list. With arena off, the list
      // holds four entries.
      if ( arena )
        actions.Add( new ACreateArena( Vector2.Zero, true, true, true, true, "kruegler", 0, FactionType.FreeLancers, 1, "arena", 20, 40, 60, 12, true, true ) );

      // All candidate environments go into a single event under one ARand, rather than one event
      // per environment.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new ARand( actions.ToArray() ) ) );

      // Uses k = 2 for crates and tumblers and k = 1 for compacted trash. With objectMultiplier 1
      // that is 2, 2 and 1. Multipliers large enough to push a value past 255 fall outside the
      // byte range.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new EventAction[] {new AWObject( null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.Crate, 1250, 0, (byte) ( 2 * objectMultiplier + 0.5f ) ),
                                                                  new AWObject( null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 0, (byte) ( 2 * objectMultiplier + 0.5f ) ),
                                                                  new AWObject( null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.CompactedTrash, 1250, 0, (byte) ( objectMultiplier + 0.5f ) ) } ) );
      // Mirrors the trash scatter: small and medium asteroids use k = 2, big asteroids use k = 1.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new EventAction[] {new AWObject( null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 0, (byte) ( 2 * objectMultiplier + 0.5f ) ),
                                                                  new AWObject( null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, (byte) ( 2 * objectMultiplier + 0.5f ) ),
                                                                  new AWObject( null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, (byte) ( objectMultiplier + 0.5f ) ) } ) );
      // Trailer pieces get crates only, with k = 3. Multiplier 1 gives (byte)3.5 = 3.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AWObject( null, ETargets.TrailerLevelPiece, Vector2.Zero, WObjectData.Crate, 1250, 0, (byte) ( 3 * objectMultiplier + 0.5f ) ) ) );
      // City pieces use a 2500 value instead of 1250, and both count arguments scale. With
      // multiplier 1 they are (byte)4.5 = 4 and (byte)8.5 = 8.
      Events.Add( new GEvent( null, 0, 1,
                              trigger.Clone(), new AWObject( null, ETargets.CityPiece, Vector2.Zero, WObjectData.Crate, 2500, (byte) ( 4 * objectMultiplier + 0.5f ), (byte) ( 8 * objectMultiplier + 0.5f ) ) ) );

      // Arena objects use fixed counts, not scaled by objectMultiplier, and are added only when
      // arena is true.
      if ( arena )
        Events.Add( new GEvent( null, 0, 1,
                                trigger.Clone(), new EventAction[] {new AWObject( null, ETargets.Arena, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 1, 3 ),
                                                                    new AWObject( null, ETargets.Arena, Vector2.Zero, WObjectData.CompactedTrash, 1250, 1, 2 ),
                                                                    new AWObject( null, ETargets.Arena, Vector2.Zero, WObjectData.Crate, 1250, 2, 5 ) } ) );
    }

    /// <summary>
    /// Sets a random light intensity for satellites.
    /// </summary>
    public static void SetRandomLightIntensity() {
      // Without god rays, the random value is drawn with bounds 0.2 and 0.9 and mean 0.75.
      float levelMin = 2f / 10, levelMax = 9f / 10, levelMean = 3f / 4;
      // With god rays enabled, all three parameters are replaced: bounds 0.1 and 0.5 and mean 1.5.
      if ( PostProcessManager.GodRayEnabled ) {
        levelMin = 1f / 10;
        levelMax = 5f / 10;
        levelMean = 3f / 2;
      }

      // One random factor is drawn and applied once through
      // SatelliteManager.MultiplyEntityLighting. Whether repeated calls compound depends on that
      // method.
      SatelliteManager.MultiplyEntityLighting( MathUtil.RandProceduralCreationFloat( levelMin, levelMax, levelMean ) );
    }

    #endregion
  }
}
