/*
 * Holds tuning values for a rostrum grid: resolution and scale, three HSV colour vectors, and
 * force, friction, spring and dark-energy values, with Default built from every default constant.
 * The shorter constructor takes the colours from the defaults and lets the remaining values be
 * overridden by name.
 */
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.Rostrum
{
    public class RostrumData
    {
        //Grid data
        public const ushort DefaultGridResolution = 256;
        public const float DefaultGridScale = 2f;
        
        //Colors
        public static readonly Vector4 DefaultLowHSV = new Vector4(0f, 1f, 1f, 1f);
        public static readonly Vector4 DefaultMidHSV = new Vector4(0f, 0f, 0f, 0f);
        public static readonly Vector4 DefaultHighHSV = new Vector4(221f, 1f, 1f, 1f);

        //Gameplay values
        public const ushort DefaultNumDarkEnergy = 500;
        public const float DefaultNonBurstEMForceMultiplier = 1f;
        public const float DefaultEMForceMultiplier = 125f;
        public const float DefaultFriction = .985f;
        public const float DefaultSpringConstant = .0105f;

        /// <summary>
        /// Static readonly fields initialise in textual order, so Default must stay below the three
        /// HSV defaults; placed above them, it would copy unset vectors.
        /// </summary>
        public static readonly RostrumData Default = new RostrumData(DefaultLowHSV, DefaultMidHSV, DefaultHighHSV, DefaultGridResolution, DefaultGridScale, DefaultEMForceMultiplier, DefaultNonBurstEMForceMultiplier, DefaultFriction, DefaultSpringConstant, DefaultNumDarkEnergy);

        //Grid data
        public ushort GridResolution;
        public float GridScale;

        //Colors
        public Vector4 LowHSV;
        public Vector4 MidHSV;
        public Vector4 HighHSV;

        //Gameplay values
        public ushort NumDarkEnergy;
        public float NonBurstEMForceMultiplier;
        public float EMForceMultiplier;
        public float Friction;
        public float SpringConstant;

        /// <summary>
        /// Integer arguments are cast to ushort without a check, so values above 65535 wrap: 65536
        /// becomes 0 under C#'s default unchecked conversion.
        /// </summary>
        public RostrumData(Vector4 lowTint, Vector4 midTint, Vector4 highTint, int gridResolution, float gridScale, float emForceMultiplier, float nonBurstEMForceMultiplier, float friction, float springConstant, int numDarkEnergy)
        {
            GridResolution = (ushort)gridResolution;
            GridScale = gridScale;
            EMForceMultiplier = emForceMultiplier;
            NonBurstEMForceMultiplier = nonBurstEMForceMultiplier;
            Friction = friction;
            SpringConstant = springConstant;
            
            //Colors
            LowHSV = lowTint;
            MidHSV = midTint;
            HighHSV = highTint;

            NumDarkEnergy = (ushort)numDarkEnergy;
        }

        /// <summary>
        /// Every parameter is optional, so new RostrumData(friction: .99f) keeps all other defaults
        /// and the default colours.
        /// </summary>
        public RostrumData(int gridResolution = DefaultGridResolution, float gridScale = DefaultGridScale, float emForceMultiplier = DefaultEMForceMultiplier, float nonBurstEMForceMultiplier = DefaultNonBurstEMForceMultiplier, float friction = DefaultFriction, float springConstant = DefaultSpringConstant, int numDarkEnergy = DefaultNumDarkEnergy)
            : this(RostrumData.DefaultLowHSV, RostrumData.DefaultMidHSV, RostrumData.DefaultHighHSV, gridResolution, gridScale, emForceMultiplier, nonBurstEMForceMultiplier, friction, springConstant, numDarkEnergy)
        { }
    }
}
