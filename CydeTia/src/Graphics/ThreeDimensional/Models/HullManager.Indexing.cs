using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework.Graphics;
namespace CydeTia.Graphics.ThreeDimensional.Models
{
    /// <summary>
    /// Statically held hull indexing for setting stats, morphs, weapons, animations, etc., while storing hull data for creation of ship models.
    /// </summary>
    public static partial class HullManager
    {
        #region Indexing
        #region static fields
        #region dictionaries
        /// <summary>
        /// A look-up table of hulls as this client sees it. ID specific so hulls can be replaced server-wide using a new ID.
        /// </summary>
        public static List<Hull> Hulls = new List<Hull>();
        /// <summary>
        /// A look-up table of player ship hulls initialized at game executable run time for certain usage. Used for things like ranking.
        /// </summary>
        public static List<PlayerShip> PlayerShips = new List<PlayerShip>();
        /// <summary>
        /// A look-up table of lists of hull IDs by archetype (claymore, trabuchet, etc.); used to create random ships and for faster searching.
        /// </summary>
        public static Dictionary<Archetype, List<ushort>> HullIDsByArchetype = new Dictionary<Archetype, List<ushort>>(ArchetypeEqualityComparer.Default);
        /// <summary>
        /// A look-up table of rank lists of hull IDs by archetype (claymore, trabuchet, etc.); used for faster searching.
        /// First key is an archetype, the second is a rank.
        /// </summary>
        public static Dictionary<Archetype, Dictionary<byte, List<ushort>>> HullIDsByArchetypeAndRank = new Dictionary<Archetype, Dictionary<byte, List<ushort>>>(ArchetypeEqualityComparer.Default);
        /// <summary>
        /// A look-up table of archetypes by string in the case of using strings to assign archetypes.
        /// </summary>
        public static Dictionary<string, Archetype> StringToArchetype = new Dictionary<string, Archetype>();
        /// <summary>
        /// A look-up table of hulls by hull ID that contain string descriptions of the hull.
        /// </summary>
        public static Dictionary<ushort, string> HullDescriptions = new Dictionary<ushort, string>();
        #endregion
        #endregion
        #endregion

        #region Hull stats
        #region hull cost
        /// <summary>
        /// Computed once, during static initialization of HullManager, from whatever
        /// GetPrebuiltCost returns for 15. Changing GetPrebuiltCost later does not update this
        /// value while the program runs, and assigning this field directly bypasses that
        /// calculation. GetPrebuiltCost is in another part of this partial class, so its static
        /// fields are set up in an order that spans files. The method should therefore not read
        /// static fields that may not be set yet.
        /// </summary>
        public static int PrebuiltCostThreshold = GetPrebuiltCost(15);
        #endregion
        #region hull scales
        /// <summary>
        /// The scale of a carrier singleton's visual mesh.
        /// </summary>
        public static float CarrierScale = 800;
        /// <summary>
        /// The mass of the carrier. Relevant because instances inherit from gameplay ships.
        /// </summary>
        public static float CarrierMass = 1000;
        /// <summary>
        /// The manueverability of the carrier.
        /// </summary>
        public static float CarrierManuever = 0.03f;
        /// <summary>
        /// Uniform scale of the ambient tracks.
        /// </summary>
        public static float TrackScale = 1250;
        /// <summary>
        /// The distance from the origin each ambient track is placed.
        /// </summary>
        public static float TrenchSegmentRadius = 1500;
        /// <summary>
        /// Uniform scale of the generic hangar trash.
        /// </summary>
        public static float TrashScale = 1250;
        /// <summary>
        /// Uniform scale of the ship shingle locator.
        /// </summary>
        public static float ShingleScale = 200;
        /// <summary>
        /// Minimum pseudo-AI (really just directional calculation) speed.
        /// </summary>
        public static float TrafficSpeedMin = 180;
        /// <summary>
        /// Maximum pseudo-AI (really just directional calculation) speed.
        /// </summary>
        public static float TrafficSpeedMax = 360;
        /// <summary>
        /// Scale of ambient hangar traffic ship model (4 out at once).
        /// </summary>
        public static float TrafficScale = 18;
        #region traffic colors
        /// <summary>
        /// Tinting palette for the ambient hangar traffic ships. Entries have no fixed count or
        /// order here, so code that picks from this array should index by its Length rather than by
        /// a fixed size. Adding or removing a colour then only changes the odds of each pick.
        /// </summary>
        public static Color[] TrafficColors =
        {
            new Color(253, 255, 75),// Starblaze yellow
            new Color(240, 240, 240),// Claudio Zed white
            new Color(58, 58, 58),// Zeri Valek black
            new Color(118, 199, 255),// Varg blue
            new Color(233, 230, 221),// Ozmian white
            new Color(20, 20, 20),// vS Black
            new Color(250, 250, 250),// vS White
            new Color(180, 160, 100),// Zeri Valek red-gold #1
            new Color(50, 0, 50),// Shezarine body
            new Color(127, 127, 127),// Inevitable grey #1
            new Color(240, 255, 180),// SP 10 yellow
            new Color(250, 250, 200),// Zhee'aa yellow
            new Color(200, 250, 255),// Varg cyan
            new Color(255, 255, 255),// Podracer Anakin
            new Color(80, 80, 80),// Inevitable grey #2
            new Color(200, 200, 200),// Truker grey
        };
        #endregion
        #region traffic emissives
        /// <summary>
        /// Emissive palette for the hangar traffic, kept apart from TrafficColors and of a
        /// different length. A body colour and an emissive chosen for the same ship need not share
        /// an index. Any code that does pair them by one index must stay within the shorter array's
        /// Length.
        /// </summary>
        public static Color[] TrafficEmissives =
        {
            new Color(200, 253, 255),// Varg body (blue)
            new Color(255, 253, 194),// Starblaze body (yellow)
            new Color(255, 234, 194),// Zeri Valek body (yellow-red)
            new Color(250, 211, 255),// Deechi body (blue)
            new Color(228, 255, 211),// version 1 body (yellowish-green)
            new Color(255, 255, 255),// standard emissive (white)
            new Color(120, 255, 255),// standard emissive (blue)
        };
        #endregion
        /// <summary>
        /// The scale of asteroids produced by spawnatrons.
        /// </summary>
        public static float AsteroidScale = 1250;
        /// <summary>
        /// The specular color of spawnatron asteroids in the BRDF.
        /// </summary>
        public static Vector3 AsteroidSpecularColor = new Vector3(0.115f, 0.145f, 0.190f);
        /// <summary>
        /// The specular intensity of spawnatron asteroids in the BRDF.
        /// </summary>
        public static float AsteroidSpecularPower = 12f;
        /// <summary>
        /// The scale of a factory.
        /// </summary>
        public static float FactoryScale = 1250;
        /// <summary>
        /// The scale of a singleton factory.
        /// </summary>
        public static float FactorySingleScale = 800;
        /// <summary>
        /// The specular color of the factory config in the BRDF.
        /// </summary>
        public static Vector3 FactorySpecularColor = new Vector3(0.115f, 0.145f, 0.190f);
        /// <summary>
        /// The specular intensity of factory config in BRDF.
        /// </summary>
        public static float FactorySpecularPower = 12f;
        /// <summary>
        /// The scale of the stores.
        /// </summary>
        public static float StoreScale = 600f;
        /// <summary>
        /// A hull store indexed by name.
        /// </summary>
        public static Dictionary<string, Hull> StoresByName = new Dictionary<string, Hull>();
        /// <summary>
        /// Static specular store color for the store config in BRDF.
        /// </summary>
        public static Vector3 StoreSpecularColor = new Vector3(0.105f, 0.125f, 0.150f);
        /// <summary>
        /// Static specular intensity (power) for the store config in BRDF.
        /// </summary>
        public static float StoreSpecularPower = 12f;
        #region rotations
        /// <summary>
        /// A base yaw radians per 60th of a second for spawnatrons.
        /// </summary>
        public static float SpawnatronAngVel = 0.005f;
        /// <summary>
        /// A base yaw radians per 60th of a second for lighthouses.
        /// </summary>
        public static float LighthouseAngVel = 0.002f;
        #endregion
        /// <summary>
        /// The space a mob store occupies.
        /// </summary>
        public static float MOBAScale = 3750;
        #endregion
        #endregion
        #region delegates
        /// <summary>
        /// A delegate used to write ship information to a GUI window for debugging purposes.
        /// </summary>
        /// <param name="ship">The ship to get string information on.</param>
        /// <returns>A preformatted string to direct to a window.</returns>
        delegate string ShipInformation(Ship ship);
        /// <summary>
        /// A predicate over a ship, paired with ShipInformation for debug display. The name
        /// suggests it decides whether a ship is listed, but nothing shown uses it, so its meaning
        /// rests on the code that supplies it.
        /// </summary>
        delegate bool ShowShip(Ship ship);
        #endregion
    }
}
