/*
 * Collects the program's shared math helpers as static methods. Most geometry works on the game
 * plane, where a Vector2's Y stands for world Z (see ToV2 and ToV3), direction arguments are
 * expected to be unit length, and float.MinValue is the usual "no hit" result. The main groups are
 * intersection tests and times of impact for balls, rectangles, rays, circles and cones; collision
 * response and push-out correction; waypoint course correction around obstacles; A* pathfinding
 * over nodes built from polygon vertices; camera and screen projections; and frame-based easing,
 * friction and spring formulas. The pathfinding group shares static working lists, so the list
 * FindPath returns is reused and overwritten by the next call. CreatePolyPathNodes builds the node
 * graph, and FindPath adds and then removes temporary start and end nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.Cameras;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Util
{
  
    
    /// <summary>
    /// Every member is static and the class has no instance state apart from the A* working lists
    /// and the lookup tables. Methods with a "this" parameter are extension methods on Vector2,
    /// Vector3, BoundingBox, float and int.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// Use extremely sparingly
        /// </summary>
        public const float LargeNumber = 100000000;
        
        /// <summary>
        /// Angles in radians, converted once when the type is first used; RotateToDirection and
        /// GetDirectionalAngleBetweenPoints use the small ones as probe rotations.
        /// </summary>
        public static readonly float Degrees89 = MathHelper.ToRadians(89);
        public static readonly float Degrees80 = MathHelper.ToRadians(80);
        public static readonly float OneDegree = MathHelper.ToRadians(1.0f);
        public static readonly float HalfDegree = MathHelper.ToRadians(0.5f);
                
        /// <summary>
        /// Derived constants are static readonly rather than const because they come from method
        /// calls, which a const initializer cannot contain.
        /// </summary>
        public static readonly float SqrtTwo = (float)Math.Sqrt(2);
        public static readonly float OneOverRootTwo = 1.0f / MathUtil.SqrtTwo;
        public static readonly float OneOverPi = 0.3183098861837906715377675267451f;
        public static readonly float OneOver255 = 1.0f / 255.0f;
        /// <summary>
        /// Computed in double and narrowed to float once. CosOneDegree and SinOneDegree are passed
        /// as a pair to RotateVector2(cos, sin) in RotateToDirection to probe a one-degree turn
        /// without calling Math.Cos each frame.
        /// </summary>
        public static readonly float CosEighthDegree = (float)Math.Cos(0.002181661564992912d);
        public static readonly float CosOneDegree   = (float)Math.Cos(0.017453292519943295d);
        public static readonly float Cos179Degrees = (float)Math.Cos(3.12413936106985d);
        public static readonly float CosPi = -1;
        public static readonly float CosPiOver2 = 0;
        public static readonly float CosPiOver3 = (float)Math.Cos((double)MathHelper.Pi / 3.0d);
        public static readonly float CosPiOver4 = (float)Math.Cos((double)MathHelper.Pi / 4.0d);
        public static readonly float CosPiOver6 = (float)Math.Cos((double)MathHelper.Pi / 6.0d);
        public static readonly float CosPiOver12 = (float)Math.Cos((double)MathHelper.Pi / 12.0d);
        public static readonly float Cos5PiOver6 = (float)Math.Cos(5.0D * (double)MathHelper.Pi / 6.0d);
        public static readonly float SinOneDegree   = (float)Math.Sin(0.017453292519943295d);
        public static readonly float SinEighthDegree = (float)Math.Sin(0.002181661564992912d);
        public static readonly float FourThirdsPi = MathHelper.Pi * 4.0f / 3.0f;
        public static readonly float FourPi = MathHelper.Pi * 4.0f;
        /// <summary>
        /// Equals 2^-24. It is added to divisors so that zero lengths do not divide by zero, used
        /// as a minimum magnitude, and returned as the smallest positive hit distance by
        /// RectangleRayBallIntersection when the ray starts inside the circle.
        /// </summary>
        public static readonly float Epsilon = (float)Math.Pow(2, -24);
        public static readonly float RadianToDegreeMultiplier = 180.0f / MathHelper.Pi;

        #region Instance Properties
        /// <summary>
        /// These are compile-time constants, so their values are copied into any assembly that
        /// references them.
        /// </summary>
        public const float PiOver3 = (float)(MathHelper.Pi / 3.0);
        public const float PiOver6 = (float)(MathHelper.Pi / 6.0);
        public const float PiOver12 = (float)(MathHelper.Pi / 12.0);
        public const float OneOver60 = 1.0f / 60.0f;
        public const float OneOver30 = 1.0f / 30.0f;
        public const float OneOverTwo = 1.0f / 2.0f;
        public const float OneOverFour = 1.0f / 4.0f;
        public const float TwoPi = MathHelper.TwoPi;
        /// <summary>
        /// A position far outside any normal play area, with the same magnitude as LargeNumber,
        /// used to park objects where no camera or collision test will reach them.
        /// </summary>
        public static readonly Vector2 OffScreen = new Vector2(100000000, 100000000);
        public static readonly Vector3 OffScreen3 = new Vector3(100000000, 100000000, 100000000);

        #endregion

        #region Private Fields
        /// <summary>
        /// Used for A* vertex traversal
        /// </summary>
        static List<PathNode> OpenList = new List<PathNode>();
        /// <summary>
        /// The A* working sets for FindPath. They are static, so only one FindPath may run at a
        /// time. FindPath clears OpenList and ClosedList before it returns. PathNodeStack reverses
        /// the parent chain, and ShortestPath is the list handed back to the caller.
        /// </summary>
        static List<PathNode> ClosedList = new List<PathNode>();
        static Stack<PathNode> PathNodeStack = new Stack<PathNode>();
        static List<PathNode> ShortestPath = new List<PathNode>();

        /// <summary>
        /// These two arrays are index-aligned and in descending value order, including the
        /// subtractive pairs (900 "CM", 4 "IV" and so on). The greedy loop in NumberToRoman depends
        /// on that order.
        /// </summary>
        static int[] RomanNumeralValues = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        static string[] RomanNumeralStrings = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        /// <summary>
        /// Ordinal words for places 1 through 20. NumberToPlace clamps its index into this array.
        /// </summary>
        static string[] NumToPlace = new string[] { "First", "Second", "Third", "Fourth", "Fifth", "Sixth", "Seventh", 
                                             "Eighth", "Ninth", "Tenth", "Eleventh", "Twelfth", "Thirteenth", "Fourteenth",
                                             "Fifteenth", "Sixteenth", "Seventeenth", "Eighteenth", "Ninteenth", "Twentieth"};
        #endregion
        #region Instance Methods
        /// <summary>
        /// Rounds inValue up to the next multiple of multipleOf when it is not already one.
        /// Example: 13 and 5 give a remainder of 3, so 2 is added and the result is 15, while 15 is
        /// returned unchanged. A multipleOf of zero throws DivideByZeroException from the %
        /// operator.
        /// </summary>
        public static int InsureMultipleOf(int inValue, int multipleOf)
        {
            if (inValue % multipleOf != 0)
            {
                // multipleOf minus the remainder is the distance to the next multiple up for
                // non-negative inputs.
                inValue += multipleOf - inValue % multipleOf;
            }
            return inValue;
        }

        /// <summary>
        /// Float remainder that truncates the quotient through an int cast, so the result has the
        /// numerator's sign, like C#'s % operator. Example: 7.5 and 2 give 3.75, then 0.75, then
        /// 1.5; -7.5 gives -0.75 and then -1.5.
        /// </summary>
        public static float FloatModulus(float numerator, float denomenator)
        {
            float div = numerator / denomenator;

            // Drops the whole part of the quotient, keeping only the fraction of one denominator.
            div = div - (int)div;

            return div * denomenator;
        }

        /// <summary>
        /// Returns a random value between min and max drawn from the satellite manager's Rand
        /// stream, so procedural content has its own sequence. Raising the uniform sample to power
        /// skews it: with power 2, a sample of 0.5 becomes 0.25, which biases results toward min,
        /// while a power below 1 biases them toward max.
        /// </summary>
        public static float RandProceduralCreationFloat(float min, float max, float power = 1)
        {
            double power2 = Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.Rand.NextDouble();
            power = (float)Math.Pow(power2, power);
            return MathHelper.Lerp(min, max, power);
        }

        /// <summary>
        /// Same skewed interpolation as RandProceduralCreationFloat, but it draws from
        /// ClientManager.Rand, the gameplay random stream.
        /// </summary>
        public static float RandFloat(float min, float max, float power = 1)
        {
            double power2 = Gameplay.ClientManager.Rand.NextDouble();
            power = (float)Math.Pow(power2, power);
            return MathHelper.Lerp(min, max, power);
        }

        /// <summary>
        /// Dir must be unit vector, does not work with non-uniform rect scaling
        /// Ugly code is for performance reasons
        /// </summary>
        /// <param name="aPos"></param>
        /// <param name="aDir"></param>
        /// <param name="aLength"></param>
        /// <param name="aWidth"></param>
        /// <param name="bPos"></param>
        /// <param name="bDir"></param>
        /// <param name="bLength"></param>
        /// <param name="bWidth"></param>
        /// <returns></returns>
        public static bool RectRectIntersects(Vector2 aPos, Vector2 aDir, float aLength, float aWidth, 
                                              Vector2 bPos, Vector2 bDir, float bLength, float bWidth)
        {
            // Treats rectangle a as its center segment, starting at aPos and running aLength along
            // aDir, and finds where that segment crosses the infinite line through b. It then
            // measures the perpendicular distance from that point to b's axis. n is bDir rotated
            // by 90 degrees, so the dot product of aDir and n is the sine of the angle between the
            // two axes.
            Vector2 n;
            n.X = -bDir.Y;
            n.Y = bDir.X;

            float denom = aDir.X * n.X + aDir.Y * n.Y;
            float time;
            // Parallel axes have no crossing, so a's starting point is used as the candidate
            // closest point.
            if (denom == 0.0f)
            {
                time = 0.0f;
            }
            else
            {
                Vector2 diff;

                diff.X = bPos.X - aPos.X;
                diff.Y = bPos.Y - aPos.Y;

                // Solves for the distance along a at which a's segment meets b's line, using the
                // component of bPos - aPos along b's normal divided by the sine.
                time = (n.X * diff.X + n.Y * diff.Y) / denom;
            }
            // Clamping keeps the candidate point on a's finite segment. For example, if the
            // crossing lies behind aPos, aPos itself is tested.
            time = MathHelper.Clamp(time, 0.0f, aLength);
            Vector2 closestMyPointToRect;
            closestMyPointToRect.X = aPos.X + aDir.X * time;
            closestMyPointToRect.Y = aPos.Y + aDir.Y * time;
            Vector2 closestDiff;
            closestDiff.X = closestMyPointToRect.X - bPos.X;
            closestDiff.Y = closestMyPointToRect.Y - bPos.Y;
            // yOffset is how far along b's axis the candidate point lies, and vector is its
            // perpendicular offset from that axis.
            float yOffset = closestDiff.X * bDir.X + closestDiff.Y * bDir.Y;
            Vector2 closestPointOnRect;
            closestPointOnRect.X = bDir.X * yOffset;
            closestPointOnRect.Y = bDir.Y * yOffset;
            Vector2 vector;
            vector.X = closestDiff.X - closestPointOnRect.X;
            vector.Y = closestDiff.Y - closestPointOnRect.Y;

            float dot = aDir.X * bDir.X + aDir.Y * bDir.Y;
            // Splits a's half-width between the two axes of b. The sine share widens the allowed
            // range along b's length, and the cosine share is added to the radius across it. When
            // the rectangles are perpendicular, the dot product is 0, so aWidth drops out of the
            // radius and all of it extends the length range.
            float originalAWidth = Math.Abs(denom) * aWidth;
            aWidth *= Math.Abs(dot);
            // The candidate must project within b's length, padded at both ends by a's half-width
            // share, before the distance test runs.
            if (yOffset >= -originalAWidth && yOffset <= bLength + originalAWidth)
            {
                float magSquared = vector.X * vector.X + vector.Y * vector.Y;
                // The test compares squared distances, so no square root is needed. Touching
                // counts as intersecting because the comparison is <=.
                float radiusSquared = bWidth + aWidth;
                radiusSquared *= radiusSquared;
                if (magSquared <= radiusSquared)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Separating-axis test for two oriented rectangles. Each runs from its pos along its dir
        /// for its length, with width as a half-width on both sides. The corners of each are
        /// projected onto four axes: aDir, a's perpendicular, bDir and b's perpendicular. If any
        /// axis shows a gap, the rectangles are apart, and the method returns false as soon as it
        /// finds one.
        /// </summary>
        public static bool RectRectSAT(Vector2 aPos, Vector2 aDir, float aLength, float aWidth,
                                      Vector2 bPos, Vector2 bDir, float bLength, float bWidth)
        {
            // Data

            Vector2 dir1 = new Vector2(aDir.Y, -aDir.X);
            // Builds corners from the start center v1 and v2 (aPos plus and minus the
            // perpendicular offset) and the end center v3, which gives v4 and v5. v3 itself is not
            // projected.
            Vector2 vert1 = new Vector2(dir1.X * aWidth, dir1.Y * aWidth);
            Vector2 v1 = new Vector2(aPos.X + vert1.X, aPos.Y + vert1.Y);
            Vector2 v2 = new Vector2(aPos.X - vert1.X, aPos.Y - vert1.Y);
            Vector2 v3 = new Vector2(aPos.X + aDir.X * aLength, aPos.Y + aDir.Y * aLength);
            Vector2 v4 = new Vector2(v3.X + vert1.X, v3.Y + vert1.Y);
            Vector2 v5 = new Vector2(v3.X - vert1.X, v3.Y - vert1.Y);

            // Rectangle b's corners are built the same way, from dir2, which is bDir rotated by 90
            // degrees.
            Vector2 dir2 = new Vector2(bDir.Y, -bDir.X);
            Vector2 vert2 = new Vector2(dir2.X * bWidth, dir2.Y * bWidth);
            Vector2 v21 = new Vector2(bPos.X + vert2.X, bPos.Y + vert2.Y);
            Vector2 v22 = new Vector2(bPos.X - vert2.X, bPos.Y - vert2.Y);
            Vector2 v23 = new Vector2(bPos.X + bDir.X * bLength, bPos.Y + bDir.Y * bLength);
            Vector2 v24 = new Vector2(v23.X + vert2.X, v23.Y + vert2.Y);
            Vector2 v25 = new Vector2(v23.X - vert2.X, v23.Y - vert2.Y);

            float dot1;
            float dot2;
            float min1;
            float max1;
            float min2;
            float max2;

            // aDir

            dot1 = v1.X * aDir.X + v1.Y * aDir.Y;
            dot2 = v2.X * aDir.X + v2.Y * aDir.Y;
            float dot3 = v4.X * aDir.X + v4.Y * aDir.Y;
            float dot4 = v5.X * aDir.X + v5.Y * aDir.Y;
            // Reduces the four projections to one interval per rectangle with chained ternaries,
            // which avoids array and Math.Min calls.
            min1 = dot1 < dot2 ? dot1 : dot2;
            min1 = min1 < dot3 ? min1 : dot3;
            min1 = min1 < dot4 ? min1 : dot4;
            max1 = dot1 > dot2 ? dot1 : dot2;
            max1 = max1 > dot3 ? max1 : dot3;
            max1 = max1 > dot4 ? max1 : dot4;

            dot1 = v21.X * aDir.X + v21.Y * aDir.Y;
            dot2 = v22.X * aDir.X + v22.Y * aDir.Y;
            dot3 = v24.X * aDir.X + v24.Y * aDir.Y;
            dot4 = v25.X * aDir.X + v25.Y * aDir.Y;
            min2 = dot1 < dot2 ? dot1 : dot2;
            min2 = min2 < dot3 ? min2 : dot3;
            min2 = min2 < dot4 ? min2 : dot4;
            max2 = dot1 > dot2 ? dot1 : dot2;
            max2 = max2 > dot3 ? max2 : dot3;
            max2 = max2 > dot4 ? max2 : dot4;

            // Whichever interval starts lower must reach the other's start. A strictly positive
            // gap separates the rectangles, so intervals that only touch still count as overlap.
            if (min1 < min2)
            {
                if ((min2 - max1) > 0.0f)
                {
                    return false;
                }
            }
            else
            {
                if ((min1 - max2) > 0.0f)
                {
                    return false;
                }
            }

            // dir1

            dot1 = v1.X * dir1.X + v1.Y * dir1.Y;
            // The second axis is perpendicular to a, and it catches rectangles that sit side by
            // side across a's width.
            dot2 = v2.X * dir1.X + v2.Y * dir1.Y;
            dot3 = v4.X * dir1.X + v4.Y * dir1.Y;
            dot4 = v5.X * dir1.X + v5.Y * dir1.Y;
            min1 = dot1 < dot2 ? dot1 : dot2;
            min1 = min1 < dot3 ? min1 : dot3;
            min1 = min1 < dot4 ? min1 : dot4;
            max1 = dot1 > dot2 ? dot1 : dot2;
            max1 = max1 > dot3 ? max1 : dot3;
            max1 = max1 > dot4 ? max1 : dot4;

            dot1 = v21.X * dir1.X + v21.Y * dir1.Y;
            dot2 = v22.X * dir1.X + v22.Y * dir1.Y;
            dot3 = v24.X * dir1.X + v24.Y * dir1.Y;
            dot4 = v25.X * dir1.X + v25.Y * dir1.Y;
            min2 = dot1 < dot2 ? dot1 : dot2;
            min2 = min2 < dot3 ? min2 : dot3;
            min2 = min2 < dot4 ? min2 : dot4;
            max2 = dot1 > dot2 ? dot1 : dot2;
            max2 = max2 > dot3 ? max2 : dot3;
            max2 = max2 > dot4 ? max2 : dot4;

            if (min1 < min2)
            {
                if ((min2 - max1) > 0.0f)
                {
                    return false;
                }
            }
            else
            {
                if ((min1 - max2) > 0.0f)
                {
                    return false;
                }
            }

            // bDir

            dot1 = v1.X * bDir.X + v1.Y * bDir.Y;
            // Third axis: b's own direction, which is needed when b is rotated relative to a.
            dot2 = v2.X * bDir.X + v2.Y * bDir.Y;
            dot3 = v4.X * bDir.X + v4.Y * bDir.Y;
            dot4 = v5.X * bDir.X + v5.Y * bDir.Y;
            min1 = dot1 < dot2 ? dot1 : dot2;
            min1 = min1 < dot3 ? min1 : dot3;
            min1 = min1 < dot4 ? min1 : dot4;
            max1 = dot1 > dot2 ? dot1 : dot2;
            max1 = max1 > dot3 ? max1 : dot3;
            max1 = max1 > dot4 ? max1 : dot4;

            dot1 = v21.X * bDir.X + v21.Y * bDir.Y;
            dot2 = v22.X * bDir.X + v22.Y * bDir.Y;
            dot3 = v24.X * bDir.X + v24.Y * bDir.Y;
            dot4 = v25.X * bDir.X + v25.Y * bDir.Y;
            min2 = dot1 < dot2 ? dot1 : dot2;
            min2 = min2 < dot3 ? min2 : dot3;
            min2 = min2 < dot4 ? min2 : dot4;
            max2 = dot1 > dot2 ? dot1 : dot2;
            max2 = max2 > dot3 ? max2 : dot3;
            max2 = max2 > dot4 ? max2 : dot4;

            if (min1 < min2)
            {
                if ((min2 - max1) > 0.0f)
                {
                    return false;
                }
            }
            else
            {
                if ((min1 - max2) > 0.0f)
                {
                    return false;
                }
            }

            // bDir1

            dot1 = v1.X * dir2.X + v1.Y * dir2.Y;
            // Fourth axis: b's perpendicular. Two 2D rectangles have only four distinct edge
            // normals, so passing all four axes proves overlap.
            dot2 = v2.X * dir2.X + v2.Y * dir2.Y;
            dot3 = v4.X * dir2.X + v4.Y * dir2.Y;
            dot4 = v5.X * dir2.X + v5.Y * dir2.Y;
            min1 = dot1 < dot2 ? dot1 : dot2;
            min1 = min1 < dot3 ? min1 : dot3;
            min1 = min1 < dot4 ? min1 : dot4;
            max1 = dot1 > dot2 ? dot1 : dot2;
            max1 = max1 > dot3 ? max1 : dot3;
            max1 = max1 > dot4 ? max1 : dot4;

            dot1 = v21.X * dir2.X + v21.Y * dir2.Y;
            dot2 = v22.X * dir2.X + v22.Y * dir2.Y;
            dot3 = v24.X * dir2.X + v24.Y * dir2.Y;
            dot4 = v25.X * dir2.X + v25.Y * dir2.Y;
            min2 = dot1 < dot2 ? dot1 : dot2;
            min2 = min2 < dot3 ? min2 : dot3;
            min2 = min2 < dot4 ? min2 : dot4;
            max2 = dot1 > dot2 ? dot1 : dot2;
            max2 = max2 > dot3 ? max2 : dot3;
            max2 = max2 > dot4 ? max2 : dot4;

            if (min1 < min2)
            {
                if ((min2 - max1) > 0.0f)
                {
                    return false;
                }
            }
            else
            {
                if ((min1 - max2) > 0.0f)
                {
                    return false;
                }
            }

            // No separating axis was found, so the rectangles overlap.
            return true;
        }

        /// <summary>
        /// Finds the distance along a RectangleRay at which its swept strip first reaches a sphere,
        /// with the sphere's X and Z used as plane coordinates. The result is the hit distance,
        /// Epsilon if the ray starts inside the circle, or float.MinValue on a miss. Taking the
        /// sphere by ref avoids copying the BoundingSphere struct.
        /// </summary>
        public static float RectangleRayBallIntersection(RectangleRay rect, ref BoundingSphere circle)
        {
            Vector2 diff;
            diff.X = circle.Center.X - rect.Position.X;
            diff.Y = circle.Center.Z - rect.Position.Y;
            // This is the 2D cross product of the offset and the unit direction, which gives the
            // perpendicular distance from the sphere center to the ray's center line, not a
            // distance along the ray.
            float distanceFromFrontEdge = (float)Math.Abs(diff.X * rect.Direction.Y - rect.Direction.X * diff.Y);
            if (distanceFromFrontEdge <= circle.Radius + rect.Width)
            {
                float circleRadiusSquared = circle.Radius * circle.Radius;

                // The projection onto the ray minus the half-chord gives the entry distance. When
                // the center line misses the circle but the strip's width still reaches it,
                // Math.Max stops the square root from going negative, and the entry falls back to
                // the projection. Example: a ray from the origin along +X and a circle at (5, 0)
                // with radius 2 give a distance of 3.
                float d = diff.X * rect.Direction.X + diff.Y * rect.Direction.Y 
                            - (float)Math.Sqrt(Math.Max(circleRadiusSquared - distanceFromFrontEdge * distanceFromFrontEdge, 0.0f));
                // An entry ahead of the origin counts only within Length + Radius. A negative
                // entry counts only when the origin lies inside the circle, and in that case
                // Epsilon is returned, so callers' >= 0 test treats it as a hit at the start.
                if (d >= 0.0f)
                {
                    if (d <= rect.Length + circle.Radius)
                    {
                        return d;
                    }
                }
                else if (diff.X * diff.X + diff.Y * diff.Y <= circleRadiusSquared)
                {
                    return Epsilon;
                }
            }
            // float.MinValue marks a miss; callers test the result with >= 0.
            return float.MinValue;
        }

        /// <summary>
        /// By-value copy of the ref overload with the same arithmetic and return codes; changes to
        /// one should be made to both.
        /// </summary>
        public static float RectangleRayBallIntersection(RectangleRay rect, BoundingSphere circle)
        {
            Vector2 diff;
            diff.X = circle.Center.X - rect.Position.X;
            diff.Y = circle.Center.Z - rect.Position.Y;
            float distanceFromFrontEdge = (float)Math.Abs(diff.X * rect.Direction.Y - rect.Direction.X * diff.Y);
            if (distanceFromFrontEdge <= circle.Radius + rect.Width)
            {
                float circleRadiusSquared = circle.Radius * circle.Radius;

                float d = diff.X * rect.Direction.X + diff.Y * rect.Direction.Y
                            - (float)Math.Sqrt(Math.Max(circleRadiusSquared - distanceFromFrontEdge * distanceFromFrontEdge, 0.0f));
                if (d >= 0.0f)
                {
                    if (d <= rect.Length + circle.Radius)
                    {
                        return d;
                    }
                }
                else if (diff.X * diff.X + diff.Y * diff.Y <= circleRadiusSquared)
                {
                    return Epsilon;
                }
            }
            return float.MinValue;
        }

        /// <summary>
        /// Intersects a ray with a circle grown by the ray's width, or shrunk by it when the ray
        /// starts inside. It solves |diff + t*dir|^2 = r^2 with a unit direction, so the t^2
        /// coefficient is 1. The result is the nearest non-negative t, or float.MinValue when there
        /// is no root or the hit lies beyond rect.Length.
        /// </summary>
        public static float RectangleRayCirlceIntersection(RectangleRay rect, BoundingSphere circle)
        {
            float d = float.MinValue;
            Vector2 diff;
            diff.X = rect.Position.X - circle.Center.X;
            diff.Y = rect.Position.Y - circle.Center.Z;
            float diffMagSquared = diff.X * diff.X + diff.Y * diff.Y;
            // Choosing the radius by whether the origin is inside keeps the strip's edge, not its
            // center line, as the contact surface in both cases.
            float newRadius = diffMagSquared < circle.Radius * circle.Radius ? circle.Radius - rect.Width
                                                                             : circle.Radius + rect.Width;
            // Quadratic coefficients with a = 1. Example: an origin at (0, 0) heading +X, a circle
            // at (10, 0) with radius 3 and width 1 give newRadius 4, b = -20 and c = 84, so the
            // discriminant is 64.
            float b = 2.0f * (diff.X * rect.Direction.X + diff.Y * rect.Direction.Y);
            float c = diffMagSquared - newRadius * newRadius;
            float discrimminant = b * b - 4.0f * c;

            if (discrimminant >= 0.0f)
            {
                float sqrtTerm = (float)Math.Sqrt(discrimminant) * 0.5f;
                float inverseDenomenator = b * -0.5f;
                // The roots are -b/2 plus or minus sqrt(disc)/2. In the example, d1 = 14 is the
                // exit and d2 = 6 is the entry.
                float d1 = inverseDenomenator + sqrtTerm;
                float d2 = inverseDenomenator - sqrtTerm;
                
                // Picks the smaller non-negative root, so a ray starting inside the circle gets
                // its exit distance. If both roots are negative, float.MinValue comes back and
                // passes through the length check unchanged.
                d = GetMinumumPositiveDistance(d1, d2);

                // Hits beyond the ray's length are reported as misses.
                if (d > rect.Length)
                {
                    d = float.MinValue;
                }
            }

            return d;
        }

        /// <summary>
        /// Plain circle version with no width adjustment. It takes the circle as a 2D position and
        /// radius and uses the same unit-direction quadratic as the overload above.
        /// </summary>
        public static float RectangleRayCirlceIntersection(RectangleRay rect, Vector2 circlePos, float radius)
        {
            float d = float.MinValue;
            Vector2 diff;
            diff.X = rect.Position.X - circlePos.X;
            diff.Y = rect.Position.Y - circlePos.Y;
            float b = 2.0f * (diff.X * rect.Direction.X + diff.Y * rect.Direction.Y);
            float c = diff.X * diff.X + diff.Y * diff.Y - radius * radius;
            float discrimminant = b * b - 4.0f * c;

            if (discrimminant >= 0.0f)
            {
                float sqrtTerm = (float)Math.Sqrt(discrimminant) * 0.5f;
                float inverseDenomenator = b * -0.5f;
                float d1 = inverseDenomenator + sqrtTerm;
                float d2 = inverseDenomenator - sqrtTerm;

                d = GetMinumumPositiveDistance(d1, d2);

                if (d > rect.Length)
                {
                    d = float.MinValue;
                }
            }

            return d;
        }

        /// <summary>
        /// Overlap of an axis-aligned RectangleF, whose Top has the larger Y than its Bottom, with
        /// a circle. The rectangle is widened by the radius horizontally and then vertically to
        /// form a cross shape, and the four corner circles fill in the rounded corners. All
        /// comparisons are strict, so exact tangency does not count.
        /// </summary>
        public static bool RectBallOverlaps(RectangleF rect, Vector2 cPos, float radius)
        {
            float radiusSquared = radius * radius;
            // Horizontal arm of the cross: inside the rectangle's vertical span and within radius
            // of its left or right edge.
            if (cPos.X > rect.Left - radius && cPos.X < rect.Right + radius
                && cPos.Y > rect.Bottom && cPos.Y < rect.Top)
            {
                return true;
            }
            // Vertical arm: inside the horizontal span and within radius of the top or bottom
            // edge.
            if (cPos.Y > rect.Bottom - radius && cPos.Y < rect.Top + radius
                && cPos.X > rect.Left && cPos.X < rect.Right)
            {
                return true;
            }
            Vector2 diff;
            Vector2 vec;
            //Top Left
            vec = rect.TopLeft;
            // The remaining region is near a corner, so the test is the circle containing that
            // corner. The four corner tests differ only in which corner they load.
            diff.X = vec.X - cPos.X;
            diff.Y = vec.Y - cPos.Y;
            if (diff.X * diff.X + diff.Y * diff.Y < radiusSquared)
            {
                return true;
            }
            //Top Right
            vec = rect.TopRight;
            diff.X = vec.X - cPos.X;
            diff.Y = vec.Y - cPos.Y;
            if (diff.X * diff.X + diff.Y * diff.Y < radiusSquared)
            {
                return true;
            }
            //Bottom Left
            vec = rect.BottomLeft;
            diff.X = vec.X - cPos.X;
            diff.Y = vec.Y - cPos.Y;
            if (diff.X * diff.X + diff.Y * diff.Y < radiusSquared)
            {
                return true;
            }
            //Bottom Right
            vec = rect.BottomRight;
            diff.X = vec.X - cPos.X;
            diff.Y = vec.Y - cPos.Y;
            if (diff.X * diff.X + diff.Y * diff.Y < radiusSquared)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns both roots of the unit-direction ray and circle quadratic, with X as the nearer
        /// (entry) distance and Y as the farther (exit) distance, or (float.MinValue,
        /// float.MinValue) on a miss. The roots are not clamped to the ray's length or to zero;
        /// GetSliceChordLengthBasedOnIntersectionDistances does that clipping.
        /// </summary>
        public static Vector2 RectangleRayCirlceIntersectionDistances(ref RectangleRay rect, Vector2 circlePos, float radius)
        {
            Vector2 distance = new Vector2(float.MinValue, float.MinValue);
            Vector2 diff;
            diff.X = rect.Position.X - circlePos.X;
            diff.Y = rect.Position.Y - circlePos.Y;
            float b = 2.0f * (diff.X * rect.Direction.X + diff.Y * rect.Direction.Y);
            float c = diff.X * diff.X + diff.Y * diff.Y - radius * radius;
            float discrimminant = b * b - 4.0f * c;

            if (discrimminant >= 0.0f)
            {
                float sqrtTerm = (float)Math.Sqrt(discrimminant) * 0.5f;
                float inverseDenomenator = b * -0.5f;
                float d1 = inverseDenomenator + sqrtTerm;
                float d2 = inverseDenomenator - sqrtTerm;
                // d2 uses the minus sign, so it is never larger than d1, which keeps X <= Y.
                distance.X = d2;
                distance.Y = d1;
            }
            return distance;
        }

        /// <summary>
        /// Tests a ball against a tapered strip (a trapezoid with rounded sides) running from tPos
        /// along tDir for length. Its half-width changes linearly from baseWidth at the start to
        /// endWidth at the end, and the ball's radius is added on every side.
        /// </summary>
        public static bool TrapezoidBallIntersects(Vector2 bPos, float bRadius, Vector2 tPos, Vector2 tDir, float length, float baseWidth, float endWidth)
        {
            Vector2 diff;
            diff.X = bPos.X - tPos.X;
            diff.Y = bPos.Y - tPos.Y;
            
            // dot is the ball's position along the axis. The ball must be within its radius of the
            // segment's span, with both bounds exclusive.
            float dot = diff.X * tDir.X + diff.Y * tDir.Y;
            if (dot > -bRadius && dot < length + bRadius)
            {
                // The width fraction is clamped, so past either end the end's width applies.
                // Example: with baseWidth 2, endWidth 4 and length 10, a ball at dot 5 is tested
                // against half-width 3 plus its radius.
                float lerpAmount = MathHelper.Clamp(dot / length, 0.0f, 1.0f);
                Vector2 closestPointOnLine;
                closestPointOnLine.X = diff.X - tDir.X * dot;
                closestPointOnLine.Y = diff.Y - tDir.Y * dot;
                // The perpendicular offset is compared squared against the summed radius, and the
                // boundary counts as a hit.
                float dist = bRadius + MathHelper.Lerp(baseWidth, endWidth, lerpAmount);
                if (closestPointOnLine.X * closestPointOnLine.X + closestPointOnLine.Y * closestPointOnLine.Y <= dist * dist)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the trapezoid from two circles: the start circle sets baseWidth and the end
        /// circle sets endWidth. The direction and length are derived from the two centers and
        /// passed to the main overload.
        /// </summary>
        public static bool TrapezoidBallIntersects(Vector2 bPos, float bRadius, Vector2 sPos, float sRadius, Vector2 ePos, float eRadius)
        {
            Vector2 direction;
            direction.X = ePos.X - sPos.X;
            direction.Y = ePos.Y - sPos.Y;
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            // When the centers coincide, the direction is set to UnitX so no division by zero
            // happens; length stays 0.
            if (length == 0)
            {
                direction = Vector2.UnitX;
            }
            else
            {
                direction.X = direction.X / length;
                direction.Y = direction.Y / length;
            }
            return TrapezoidBallIntersects(bPos, bRadius, sPos, direction, length, sRadius, eRadius);
        }

        /// <summary>
        /// Mathematically confirmed to work
        /// </summary>
        /// <param name="a"></param>
        /// <param name="u"></param>
        /// <param name="b"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector2 LineLineCollision(Vector2 a, Vector2 u, Vector2 b, Vector2 v)
        {
            //No need to check if segments intersect for this method
            float denominator = u.Y * v.X - u.X * v.Y;
            // Solves a + s*u = b + t*v for the parameters of two infinite lines and returns (s,
            // t); nothing restricts them to segment ranges. Parallel or zero direction vectors
            // make the 2D cross product zero, and (float.MinValue, float.MinValue) is returned. s
            // is (b - a) crossed with v divided by u crossed with v, and t is formed the same way
            // with u.
            if (denominator == 0.0f)
            {
                return new Vector2(float.MinValue, float.MinValue);
            }
            Vector2 diff;
            diff.X = b.X - a.X;
            diff.Y = b.Y - a.Y;
            // s scales u and t scales v, so the crossing point is a + s*u, or equally b + t*v.
            float s = (diff.Y * v.X - diff.X * v.Y) / denominator;
            float t = (diff.Y * u.X - diff.X * u.Y) / denominator;
            return new Vector2(s, t);
        }
        /// <summary>
        /// Mathematically confirmed to work
        /// </summary>
        /// <param name="u0"></param>
        /// <param name="u"></param>
        /// <param name="v0"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector2 RayRayIntersection(Vector2 u0, Vector2 u, Vector2 v0, Vector2 v, float bPadding = 0)
        {
            // Segment-against-segment test in parametric form: the first segment is u0 + s*u, the
            // second is v0 + t*v, and both s and t must lie strictly between 0 and 1. The result
            // is the crossing point, or (float.MinValue, float.MinValue) for parallel segments or
            // a crossing outside either range. Example: u0 (0, 0), u (10, 0), v0 (5, -5) and v (0,
            // 10) give s = t = 0.5 and the point (5, 0).
            Vector2 intersection = new Vector2(float.MinValue, float.MinValue);
            Vector2 n;
            n.X = v.Y;
            n.Y = -v.X;
            float denominator = u.X * n.X + u.Y * n.Y;
            if (denominator == 0.0f)
            {
                return intersection;
            }
            Vector2 w;
            w.X = u.Y;
            w.Y = -u.X;
            Vector2 diff;
            diff.X = v0.X - u0.X;
            diff.Y = v0.Y - u0.Y;
            // interpolant is s, the distance to v's line along n divided by u's component along n.
            // pathInterpolant is t, formed the same way with w perpendicular to u and divided by
            // the same denominator.
            float interpolant = (n.X * diff.X + n.Y * diff.Y) / denominator;
            float pathInterpolant = (w.X * diff.X + w.Y * diff.Y) / denominator;
            // The open interval means segments that only touch at an endpoint do not count.
            // RayPolyIntersection relies on this when shortening the ray to a hit.
            if (interpolant > 0 && interpolant < 1
                && pathInterpolant > 0 && pathInterpolant < 1)
            {
                intersection.X = u0.X + u.X * interpolant;
                intersection.Y = u0.Y + u.Y * interpolant;
            }
            return intersection;
        }

        /// <summary>
        /// Circle-against-cone test on the plane. cosAngle and sinAngle belong to the cone's
        /// half-angle, measured from coneDirection. The method first checks whether the circle's
        /// center lies inside the cone's angle and reach, and then whether the circle touches
        /// either straight side.
        /// </summary>
        public static bool CircleConeCollision(Vector2 circlePosition, float radius, Vector2 conePosition, Vector2 coneDirection, 
                                               float coneLength, float cosAngle, float sinAngle)
        {
            //Check if circle is inside cone
            Vector2 diff;
            diff.X = circlePosition.X - conePosition.X;
            diff.Y = circlePosition.Y - conePosition.Y;
            float distanceSquared = diff.X * diff.X + diff.Y * diff.Y;
            float newLength = coneLength + radius;
            float distance;
            // Rejects circles whose center lies farther than coneLength + radius from the apex. A
            // center inside the angle and within that distance is accepted, so the far end acts
            // like an arc enlarged by the radius.
            if (distanceSquared <= newLength * newLength)
            {
                // Epsilon keeps the normalization finite when the center sits on the apex. The
                // zero vector then has a dot product of 0, so the angle test passes only if
                // cosAngle <= 0.
                distance = (float)Math.Sqrt(distanceSquared) + Epsilon;
                diff.X = diff.X / distance;
                diff.Y = diff.Y / distance;

                // The cosine to the center is at least the half-angle's cosine, so the center lies
                // inside the wedge.
                if (diff.X * coneDirection.X + diff.Y * coneDirection.Y >= cosAngle)
                {
                    //The circle is definitely touching or inside the cone
                    return true;
                }
            }
            else
            {
                return false;
            }

            //Check if circle intersects with the sides of the cone
            BoundingSphere sphere = new BoundingSphere(new Vector3(circlePosition.X, 0.0f, circlePosition.Y), radius);
            // Rotates coneDirection by plus and minus the half-angle with the supplied cos and sin
            // to get the two side rays. Each side is tested as an Epsilon-wide RectangleRay, so
            // only circles that straddle a side are caught here.
            Vector2 altConeDirection;
            altConeDirection.X = cosAngle * coneDirection.X - sinAngle * coneDirection.Y;
            altConeDirection.Y = sinAngle * coneDirection.X + cosAngle * coneDirection.Y;
            // The circle is lifted into a BoundingSphere at y = 0 with plane Y stored in Z,
            // because RectangleRayBallIntersection reads the sphere's X and Z.
            if (RectangleRayBallIntersection(new RectangleRay(ref conePosition, ref altConeDirection, coneLength, Epsilon), ref sphere) >= 0)
            {
                return true;
            }
            altConeDirection.X = cosAngle * coneDirection.X + sinAngle * coneDirection.Y;
            altConeDirection.Y = -sinAngle * coneDirection.X + cosAngle * coneDirection.Y;
            if (RectangleRayBallIntersection(new RectangleRay(ref conePosition, ref altConeDirection, coneLength, Epsilon), ref sphere) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Circle overlap by comparing squared distance with the squared radius sum; touching
        /// circles count.
        /// </summary>
        public static bool CircleCircleIntersection(Vector2 aPos, float aRad, Vector2 bPos, float bRad)
        {
            Vector2 diff;
            diff.X = bPos.X - aPos.X;
            diff.Y = bPos.Y - aPos.Y;
            float combinedRadius = aRad + bRad;
            return diff.X * diff.X + diff.Y * diff.Y <= combinedRadius * combinedRadius;
        }

        /// <summary>
        /// Intersects a line with the plane n·x = d, where the second argument is used as d exactly
        /// as passed. The parameter along the line is (d - n·p) / (n·dir), and the result is p +
        /// dir*t. A line parallel to the plane gives a zero denominator and non-finite coordinates
        /// rather than an exception.
        /// </summary>
        public static Vector3 PlaneLineIntersection(Vector3 planeNormal, float planeDistaneFromOriginSquared,
                                                    Vector3 pointOnLine, Vector3 lineDirection)
        {
            float planeNormalDotPoint = Vector3.Dot(planeNormal, pointOnLine);
            float planeNormalDotDir = Vector3.Dot(planeNormal, lineDirection);
            // The parameter is not range-checked, so the intersection can lie behind pointOnLine.
            float collisionDelta = (planeDistaneFromOriginSquared - planeNormalDotPoint) / planeNormalDotDir;
            Vector3 intersection = new Vector3(pointOnLine.X + lineDirection.X * collisionDelta, pointOnLine.Y + lineDirection.Y * collisionDelta, pointOnLine.Z + lineDirection.Z * collisionDelta);
            return intersection;
        }
        /// <summary>
        /// Confirmed to work
        /// </summary>
        /// <param name="maxSpeedSquared"></param>
        /// <param name="targetMaxSpeedSquared"></param>
        /// <param name="targetDistance"></param>
        /// <param name="targetDistanceSquared"></param>
        /// <param name="normToTarget"></param>
        /// <param name="targetVelocity"></param>
        /// <param name="maxFramesToIntercept"></param>
        /// <returns></returns>
        public static Vector2 GetInterceptOffset(float maxSpeedSquared, float targetMaxSpeedSquared, float targetDistance, float targetDistanceSquared,
                                    Vector2 normToTarget, Vector2 targetVelocity, float maxFramesToIntercept)
        {
            // Finds how far ahead of a moving target to aim, measured in frames. It solves (s^2 -
            // v^2)t^2 + b*t - D^2 = 0, where s is the shooter's speed, v is the target's speed and
            // D is the distance. The result is the target's velocity times the root t; when there
            // is no usable root it uses maxFramesToIntercept.
            float a = maxSpeedSquared - targetMaxSpeedSquared;
            // Equal speeds would make the quadratic term zero and the division by 2a infinite, so
            // a is set to Epsilon instead.
            if (a == 0.0f)
            {
                a = Epsilon;
            }
            // The linear term is 2D times the target velocity's component along the
            // target-to-shooter direction, the negated normToTarget. A target moving away makes
            // this term negative, which lengthens the intercept time.
            float b = 2.0f * targetDistance * (-normToTarget.X * targetVelocity.X + -normToTarget.Y * targetVelocity.Y);
            float c = -targetDistanceSquared;
            Vector2 interceptOffset;
            interceptOffset.X = targetVelocity.X * maxFramesToIntercept;
            interceptOffset.Y = targetVelocity.Y * maxFramesToIntercept;
            float collisionFrames;
            float discriminant = b * b - 4.0f * a * c;
            if (discriminant >= 0.0f)
            {
                // Takes the (-b + sqrt) root. Example: s = 2, v = 0 and D = 10 give a = 4, b = 0
                // and c = -100, so t = 40 * 0.5 / 4 = 5 frames with zero offset.
                collisionFrames = (-b + (float)Math.Sqrt(discriminant)) * (0.5f / a);
                // A root outside 0 to maxFramesToIntercept keeps the default full-horizon offset
                // set above.
                if (collisionFrames >= 0.0f && collisionFrames <= maxFramesToIntercept)
                {
                    interceptOffset.X = targetVelocity.X * collisionFrames;
                    interceptOffset.Y = targetVelocity.Y * collisionFrames;
                }
            }
            return interceptOffset;
        }

        /// <summary>
        /// Convenience overload that derives the squared speeds, distance and unit direction from
        /// positions and passes them to the coefficient overload.
        /// </summary>
        public static Vector2 GetInterceptOffset(float maxSpeed, Vector2 startPosition, Vector2 targetPosition, Vector2 targetVelocity, float maxFramesToIntercept)
        {
            float targetMaxSpeedSquared = targetVelocity.X * targetVelocity.X + targetVelocity.Y * targetVelocity.Y;
            Vector2 diff;
            diff.X = targetPosition.X - startPosition.X;
            diff.Y = targetPosition.Y - startPosition.Y;
            float targetDistanceSquared = diff.X * diff.X + diff.Y * diff.Y;
            // Epsilon keeps the direction finite when the shooter and target positions coincide.
            float targetDistance = (float)Math.Sqrt(targetDistanceSquared) + Epsilon;
            
            diff.X = diff.X / targetDistance;
            diff.Y = diff.Y / targetDistance;
            
            return GetInterceptOffset(maxSpeed * maxSpeed, targetMaxSpeedSquared, targetDistance, targetDistanceSquared,
                                      diff, targetVelocity, maxFramesToIntercept);
        }

        /// <summary>
        /// Only works if the start/end points lie are adjacent to or within the circle
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static float GetCircleArcLengthFromRaySlice(ref Vector2 center, float radius, ref Vector2 start, ref Vector2 end)
        {
            // Measures the arc of a circle between the two points where the chord from start to
            // end meets it. The code clips the chord to the segment, gets its length, and converts
            // it with arc = 2r·asin(c / 2r), which is always the minor arc. Example: radius 1 and
            // a chord of √2 give 2·asin(0.707), about π/2.
            Vector2 delta;
            delta.X = end.X - start.X;
            delta.Y = end.Y - start.Y;
            float length = (float)Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y) + Epsilon;
            delta.X = delta.X / length;
            delta.Y = delta.Y / length;
            // The unit direction and segment length come from start and end. The ray's width of 1
            // has no effect, because the distance method reads only position and direction.
            RectangleRay ray = new RectangleRay(ref start, ref delta, length, 1);

            Vector2 distances = RectangleRayCirlceIntersectionDistances(ref ray, center, radius);
            float chordLength = GetSliceChordLengthBasedOnIntersectionDistances(ref distances, length, radius);
            float diameter = 2.0f * radius;
            // For a chord longer than the diameter, which only floating-point error could produce,
            // Asin would return NaN.
            return diameter * (float)Math.Asin(chordLength / diameter); 
        }

        /// <summary>
        /// Returns the actual length of the chord
        /// </summary>
        /// <param name="distances"></param>
        /// <param name="length"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static float GetSliceChordLengthBasedOnIntersectionDistances(ref Vector2 distances, float length, float radius)
        {
            // Clips the entry/exit pair to the segment from 0 to length and returns the length of
            // the inside part. float.MinValue entries (misses) fail the >= -radius test and give
            // 0. Example: distances (-2, 3) with length 5 give 3 - 0 = 3.
            if (distances.X >= -radius)
            {
                return Math.Min(distances.Y, length) - Math.Max(distances.X, 0.0f);
            }
            return 0.0f;
        }

        /// <summary>
        /// Finds the nearest crossing of the segment p→t with a polygon's edges. Each hit shortens
        /// the test segment to end at that hit, so later edges can only replace it with closer
        /// crossings. The method returns the nearest crossing, or t unchanged when there is none,
        /// and sets collided.
        /// </summary>
        public static Vector2 RayPolyIntersection(Vector2 p, Vector2 t, out bool collided, params Vector2[] verts)
        {
            Vector2 normDir;
            normDir.X = t.X - p.X;
            normDir.Y = t.Y - p.Y;
            Vector2 intersection = t;
            int j = verts.Length - 1;
            collided = false;

            for (int i = 0; i < verts.Length; i++)
            {
                // j trails i by one, and the first pass pairs the last vertex with the first, so
                // every edge, including the closing edge, is tested once.
                intersection = RayRayIntersection(p, normDir, verts[j], verts[i] - verts[j]);
                if (intersection.X != float.MinValue)
                {
                    collided = true;
                    // Moving t to the hit and rebuilding normDir shrinks the segment, which is
                    // what makes the final t the closest crossing rather than the last one found.
                    t = intersection;
                    normDir.X = t.X - p.X;
                    normDir.Y = t.Y - p.Y;
                }
                j = i;
            }

            return t;
        }

        /// <summary>
        /// True if the segment p→t properly crosses any polygon edge. An empty vertex array skips
        /// the loop and returns false.
        /// </summary>
        public static bool RayPolyIntersects(Vector2 p, Vector2 t, params Vector2[] verts)
        {
            // Starting j at the last index makes the first edge the closing edge from the last
            // vertex to the first.
            int j = verts.Length - 1;
            for (int i = 0; i < verts.Length; i++)
            {
                if (LineSegmentsCross(p, t, verts[j], verts[i]))
                    return true;
                j = i;
            }
            return false;
        }

        /// <summary>
        /// Proper segment crossing of ab and cd, with r as the parameter on ab and s on cd.
        /// Parallel or collinear segments, touching at an endpoint, and crossings at either end all
        /// return false.
        /// </summary>
        public static bool LineSegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            // The denominator is the 2D cross product of the two directions; zero means the
            // segments are parallel.
            float denominator = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
            if (denominator == 0)
                return false;

            float numerator1 = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
            float numerator2 = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);

            // A zero numerator puts the crossing exactly at a or at c, which this test treats as
            // not crossing.
            if (numerator1 == 0 || numerator2 == 0) return false;

            float r = numerator1 / denominator;
            float s = numerator2 / denominator;

            // Both parameters must lie strictly inside 0 to 1.
            return (r > 0 && r < 1) && (s > 0 && s < 1);
        }

        /// <summary>
        /// Approximate visibility of a segment. Only the point on the segment closest to the
        /// camera's plane position is lifted to y = 0 and checked against the frustum.
        /// </summary>
        public static bool LineInCamera(Vector2 a, Vector2 b, Camera camera)
        {
            // Uses the two-endpoint overload, so a and b are segment ends, not a position and a
            // direction.
            Vector2 p = FindPointOnLineSegmentClosestToPoint(a, b, camera.GetPosition2D());
            return camera.Frustum.Contains(ToV3(p)) != ContainmentType.Disjoint;
        }

        /// <summary>
        /// Used for visual event handling
        /// Must return a valid point from user input if user was the cause of collision
        /// </summary>
        /// <param name="positionA"></param>
        /// <param name="velocityA"></param>
        /// <param name="radiusA"></param>
        /// <param name="massA"></param>
        /// <param name="positionB"></param>
        /// <param name="velocityB"></param>
        /// <param name="massB"></param>
        /// <param name="resolvedVelocityA"></param>
        /// <param name="resolvedVelocityB"></param>
        public static void ResolveBilliardBallCollision(Vector2 positionA, Vector2 velocityA, float radiusA, float massA,
                                                        Vector2 positionB, Vector2 velocityB, float massB,
                                                        out Vector2 resolvedVelocityA, out Vector2 resolvedVelocityB, out float impulse, out Vector2 collisionPoint)
        {
            // Elastic collision of two balls. Each velocity is split into a component along the
            // line of centers and the rest; the rest is kept, and the along-line parts follow the
            // 1D elastic formulas. Example: with equal masses and A moving 1 toward a stationary
            // B, A's along-line speed becomes 0 and B's becomes 1, so the velocities swap.
            // Positions that coincide make dist zero and the direction NaN.
            Vector2 collisionDir;
            collisionDir.X = positionB.X - positionA.X;
            collisionDir.Y = positionB.Y - positionA.Y;
            float dist = (float)Math.Sqrt(collisionDir.X * collisionDir.X + collisionDir.Y * collisionDir.Y);
            collisionDir.X = collisionDir.X / dist;
            collisionDir.Y = collisionDir.Y / dist;

            float oldVelocityAInDir = velocityA.X * collisionDir.X + velocityA.Y * collisionDir.Y;
            float oldVelocityBInDir = velocityB.X * collisionDir.X + velocityB.Y * collisionDir.Y;
            Vector2 newVelocityA = velocityA - oldVelocityAInDir * collisionDir;
            Vector2 newVelocityB = velocityB - oldVelocityBInDir * collisionDir;
            // The standard 1D elastic result: (v1(m1 - m2) + 2·m2·v2) / (m1 + m2), applied along
            // the collision direction and added back to the kept part.
            resolvedVelocityA = newVelocityA + ((oldVelocityAInDir * (massA - massB)) + ((2.0f * massB) * oldVelocityBInDir)) / (massA + massB) * collisionDir;
            resolvedVelocityB = newVelocityB + ((oldVelocityBInDir * (massB - massA)) + ((2.0f * massA) * oldVelocityAInDir)) / (massA + massB) * collisionDir;
            // The impulse is the difference of the two along-line momenta before the collision, as
            // a signed scalar.
            impulse = oldVelocityAInDir * massA - oldVelocityBInDir * massB; 

            collisionPoint = new Vector2();
            // The contact point is on A's surface, radiusA along the direction toward B; massB's
            // radius is not needed.
            collisionPoint.X = positionA.X + collisionDir.X * radiusA;
            collisionPoint.Y = positionA.Y + collisionDir.Y * radiusA;
        }

        /// <summary>
        /// Collision in which body u keeps its motion and only body B responds. Both bodies are
        /// first advanced by timeDelta. B's velocity relative to u is reflected about the line of
        /// centers, and u's velocity is boosted by the mass ratio. B's position is then advanced
        /// for the rest of the frame with its new velocity.
        /// </summary>
        public static void ResolveUnstoppableForceCollision(float timeDelta, Vector2 uPosition, Vector2 uVelocity, float uRadius, float uMass,
                                                            Vector2 positionB, Vector2 velocityB, float radiusB, float massB,
                                                            out Vector2 resolvedPositionB, out Vector2 resolvedVelocityB, out Vector2 resolvedImpulse,
                                                            out Vector2 collisionPoint)
        {
            // Pretend our time range is zero, to find point of collision
            uPosition += uVelocity * timeDelta;
            // Both positions are moved by timeDelta so the line of centers is measured at the
            // moment of contact.
            positionB += velocityB * timeDelta;

            Vector2 collisionDir;
            collisionDir.X = positionB.X - uPosition.X;
            collisionDir.Y = positionB.Y - uPosition.Y;
            float dist = (float)Math.Sqrt(collisionDir.X * collisionDir.X + collisionDir.Y * collisionDir.Y);
            collisionDir.X = collisionDir.X / dist;
            collisionDir.Y = collisionDir.Y / dist;
            collisionPoint = uPosition + uRadius * collisionDir;

            // u's velocity is scaled by (uMass / massB)^0.75, but never by less than 1. Example:
            // uMass 16 against massB 1 gives a factor of 8, so heavier movers throw lighter bodies
            // harder.
            Vector2 relativeVelocity = uVelocity * Math.Max((float)Math.Pow(uMass / massB, .75), 1.0f) - velocityB;
            float relVelDotNormal = relativeVelocity.X * collisionDir.X + relativeVelocity.Y * collisionDir.Y;
            // 2(r·n)n - r mirrors the relative velocity about the normal: the normal part is kept
            // and the tangential part flips.
            resolvedVelocityB = 2 * relVelDotNormal * collisionDir - relativeVelocity;

            // Moves B by its new velocity for the part of the frame left after timeDelta, where
            // the full frame is ClientManager.TimeSmoothMultiplier.
            resolvedPositionB = positionB + resolvedVelocityB * (Gameplay.ClientManager.TimeSmoothMultiplier - timeDelta);
            resolvedImpulse = resolvedVelocityB - velocityB;

        }

        /// <summary>
        /// Time for ball A to first touch ball B within the window [0, timeRemaining), or
        /// float.MinValue. pos is B - A and vel is A's velocity relative to B, so b &gt; 0 means A
        /// is closing on B. The contact time is the smaller root of |pos - vel·t| = radA + radB.
        /// </summary>
        public static float BallToBallCollisionTime(Vector2 posA, Vector2 velA, float radA, Vector2 posB, Vector2 velB, float radB, float timeRemaining = 1)
        {
            Vector2 pos, vel;
            pos.X = posB.X - posA.X;
            pos.Y = posB.Y - posA.Y;
            vel.X = velA.X - velB.X;
            vel.Y = velA.Y - velB.Y;

            float b = pos.X * vel.X + pos.Y * vel.Y;
            // Balls that are separating or moving side by side (b <= 0) can never make first
            // contact.
            if (b > 0)
            {
                float posMagSqd = pos.X * pos.X + pos.Y * pos.Y;
                float posMag = (float)Math.Sqrt(posMagSqd);
                float projection = b / posMag;
                // projection is the closing distance covered in one unit of time. If the gap is
                // larger than that plus the radii, the pair is rejected before any square root, on
                // the assumption of one time unit.
                if (posMag < projection + radA + radB)
                {
                    float velMagSqd = vel.X * vel.X + vel.Y * vel.Y;
                    float twoB = 2.0f * b;
                    float radiusDeltaSqrd = radB + radA;
                    radiusDeltaSqrd *= radiusDeltaSqrd;

                    float baseTest = posMagSqd - radiusDeltaSqrd;
                    // This form equals (2b - sqrt(disc)) / (2|vel|^2), the earlier root. A
                    // negative discriminant gives NaN, which fails the range check below. Example:
                    // pos (10, 0), vel (9, 0) and radii summing to 2 give (180 - 36) / 162, about
                    // 0.889.
                    float dif = (-twoB + (float)Math.Sqrt(twoB * twoB - 4.0f * velMagSqd * baseTest)) / (-2.0f * velMagSqd);
                    if (dif >= 0.0f && dif < timeRemaining)
                    {
                        return dif;
                    }
                }
            }

            return float.MinValue;
        }

        /// <summary>
        /// Time of contact between a ball and a ring of radius cRad whose edge has thickness
        /// cEdgeThickness. A ball outside the ring uses the ball-to-ball test against the outside.
        /// A ball inside solves for when its center reaches cRad - bRad from the ring's center, the
        /// moment it touches the inner wall.
        /// </summary>
        public static float BallToCircleCollisionTime(Vector2 bPos, Vector2 bVel, float bRad, Vector2 cPos, Vector2 cVel, float cRad, float cEdgeThickness, float timeRemaining = 1.0f)
        {
            // The ring's thickness is added to the ball's radius, so all later tests treat the
            // edge as a zero-width circle.
            bRad += cEdgeThickness;
            Vector2 delta;
            delta.X = bPos.X - cPos.X;
            delta.Y = bPos.Y - cPos.Y;
            // The inside/outside decision uses the ball's center against cRad, not the thickened
            // radius.
            if (delta.X * delta.X + delta.Y * delta.Y > cRad * cRad)
            {
                return BallToBallCollisionTime(bPos, bVel, bRad, cPos, cVel, cRad, timeRemaining);
            }
            bVel.X = bVel.X - cVel.X;
            bVel.Y = bVel.Y - cVel.Y;
            // Inside the ring, contact happens when the center is rad away from the ring's center.
            // c expands |bPos - cPos|^2 - rad^2 into separate dot products, and b is 2·vRel·(bPos
            // - cPos).
            float rad = cRad - bRad;
            float a = bVel.X * bVel.X + bVel.Y * bVel.Y;
            float b = bVel.X * bPos.X + bVel.Y * bPos.Y
                        - (bVel.X * cPos.X + bVel.Y * cPos.Y);
            b += b;
            float c = bPos.X * bPos.X + bPos.Y * bPos.Y
                + (cPos.X * cPos.X + cPos.Y * cPos.Y)
                - 2.0f * (bPos.X * cPos.X + bPos.Y * cPos.Y) - rad * rad;
            float discriminant = b * b - 4.0f * a * c;
            if (discriminant < 0)
            {
                return float.MinValue;
            }
            // With a > 0, the + root is the later one, which is the time the ball leaves the disc
            // of radius rad, i.e. reaches the inner wall. A negative result or one past the window
            // means no contact this step.
            float collisionDelta = (-b + (float)Math.Sqrt(discriminant)) / (a + a);            
            if (collisionDelta >= 0 && collisionDelta < timeRemaining)
            {
                return collisionDelta;
            }
            return float.MinValue;
        }

        /// <summary>
        /// Use this version for more precise end of timeslice approximations
        /// Do not use this method for the collision detection
        /// </summary>
        /// <param name="posA"></param>
        /// <param name="velA"></param>
        /// <param name="radA"></param>
        /// <param name="posB"></param>
        /// <param name="velB"></param>
        /// <param name="radB"></param>
        /// <returns></returns>
        public static float CalculateTimeToBallCollision(Vector2 posA, Vector2 velA, float radA, Vector2 posB, Vector2 velB, float radB)
        {

            // Unwindowed ball-to-ball contact time for estimating the end of a timeslice. It
            // returns -999 when the paths never come within the radius sum, float.MinValue when
            // the balls are not approaching, and otherwise the smaller non-negative of the two
            // roots.
            Vector2 pos, vel;
            pos.X = posB.X - posA.X;
            pos.Y = posB.Y - posA.Y;
            vel.X = velA.X - velB.X;
            vel.Y = velA.Y - velB.Y;

            float b = pos.X * vel.X + pos.Y * vel.Y;
            if (b > 0)
            {
                float posMagSqd = pos.X * pos.X + pos.Y * pos.Y;
                float radiusDeltaSqrd = radB + radA;
                radiusDeltaSqrd *= radiusDeltaSqrd;

                float velMagSqd = vel.X * vel.X + vel.Y * vel.Y;
                float twoB = 2.0f * b;
                float baseTest = posMagSqd - radiusDeltaSqrd;
                float det = twoB * twoB - 4.0f * velMagSqd * baseTest;
                if (det < 0)
                {
                    // -999 is a separate code for "approaching but passing clear", distinct from
                    // float.MinValue for "not approaching".
                    return -999;
                }
                float denominator = -2.0f * velMagSqd;
                float term1 = (float)Math.Sqrt(det) / denominator;
                float term2 = -twoB / denominator;

                // term2 is b/|vel|^2 and term1 is negative, so term2 + term1 is the entry time and
                // term2 - term1 the exit time. Balls that already overlap have a negative entry,
                // so the exit time is returned.
                return GetMinumumPositiveDistance(term2 + term1, term2 - term1);
            }

            return float.MinValue;
        }

        /// <summary>
        /// First time a moving ball touches a rectangle's long side. The rectangle is the strip
        /// within width of the line through rPos along rDir. The code solves perpendicular
        /// distance(t) = bRadius + width as a quadratic, takes the earlier root, and accepts it
        /// only if the contact point projects strictly inside (0, length); the rounded ends are not
        /// tested. Otherwise it returns float.MinValue.
        /// </summary>
        public static float BallToRectCollisionTime(Vector2 bPos, Vector2 bVel, float bRadius, Vector2 rPos, Vector2 rDir, float length, float width, float timeRemaining = 1)
        {
            float a, b, c, d, r;

            float A = bVel.X * bVel.X + bVel.Y * bVel.Y;
            float bVelDotPos = bPos.X * bVel.X + bPos.Y * bVel.Y;
            float posSquared = bPos.X * bPos.X + bPos.Y * bPos.Y;
            float rPosSquared = rPos.X * rPos.X + rPos.Y * rPos.Y;
            float rPA = rPos.X * rDir.X + rPos.Y * rDir.Y;
            float rPA2 = rPA * rPA;
            float rPAtimes2 = rPA + rPA;

            a = bVel.X * rDir.X + bVel.Y * rDir.Y;
            b = rPos.X * bVel.X + rPos.Y * bVel.Y;
            c = bPos.X * rDir.X + bPos.Y * rDir.Y;
            d = rPos.X * bPos.X + rPos.Y * bPos.Y;
            r = bRadius + width;
            // The squared perpendicular distance of bPos + bVel·t is |P - rPos|^2 minus ((P -
            // rPos)·rDir)^2. B, C and D are that expression's t^2, t and constant coefficients,
            // with r^2 subtracted from D.
            float B = A - a * a;
            float C = 2.0f * (bVelDotPos - b + (rPA - c) * a);
            float D = rPosSquared - 2.0f * d + posSquared - rPA2 - c * c + rPAtimes2 * c - r * r;


            // The minus root is the earlier crossing. Example: a strip along +X from the origin
            // with width 1, and a ball of radius 1 at (5, 5) moving (0, -1), give B = 1, C = -10
            // and D = 21, so t = 3, when y = 2. Motion parallel to the strip makes B zero.
            float collisionTime = (-C - (float)Math.Sqrt(C * C - 4.0f * B * D)) / (2.0f * B);

            if (collisionTime < timeRemaining && collisionTime >= 0.0f)
            {
                //Apply to aPos
                bPos.X = bPos.X + bVel.X * collisionTime;
                bPos.Y = bPos.Y + bVel.Y * collisionTime;

                //Check if applied aPos is within width
                Vector2 diff;
                diff.X = bPos.X - rPos.X;
                diff.Y = bPos.Y - rPos.Y;

                float dot = diff.X * rDir.X + diff.Y * rDir.Y;
                // A contact at the very ends (dot of 0 or length) is rejected by the strict
                // bounds.
                if (dot > 0 && dot < length)
                {
                    return collisionTime;
                }
            }
            return float.MinValue;
        }

        /// <summary>
        /// Bounce of a ball off a rectangle's long side. The velocity is mirrored about the side's
        /// axis, the outgoing normal part is scaled by elasticity, and the along-side part is
        /// scaled by NormalForceFrictionMultiplier. The method returns the new velocity, sets
        /// collisionPoint on the side's surface, and sets impulse to the size of the change.
        /// </summary>
        public static Vector2 ResolveBallRectCollision(Vector2 bPos, Vector2 bVel, Vector2 rPos, Vector2 rDir, float width,
                                     float elasticity, float friction, out Vector2 collisionPoint, out float impulse)
        {
            collisionPoint = new Vector2();
                        
            Vector2 diff;
            diff.X = bPos.X - rPos.X;
            diff.Y = bPos.Y - rPos.Y;
            Vector2 proj;
            float dot = diff.X * rDir.X + diff.Y * rDir.Y;
            proj.X = dot * rDir.X;
            proj.Y = dot * rDir.Y;

            Vector2 n;
            n.X = diff.X - proj.X;
            n.Y = diff.Y - proj.Y;
            // n is the perpendicular from the axis toward the ball. A ball centered exactly on the
            // axis gives a zero length and a NaN normal.
            float dist = (float)Math.Sqrt(n.X * n.X + n.Y * n.Y);
            n.X = n.X / dist;
            n.Y = n.Y / dist;
            collisionPoint.X = rPos.X + proj.X + width * n.X;
            collisionPoint.Y = rPos.Y + proj.Y + width * n.Y;

            // Mirroring about the unit axis keeps the along-axis component and negates the
            // perpendicular one. Example: (3, -4) against axis (1, 0) becomes (3, 4).
            Vector2 reflectedVel = ReflectV2(bVel, rDir);

            Vector2 relaxationImpulse;
            Vector2 frictionImpulse;
            // The rebound's normal speed sets both the elastic rebound and the friction exponent,
            // so harder hits lose more sliding speed.
            float relaxationMagnitude = reflectedVel.X * n.X + reflectedVel.Y * n.Y;
            float relaxationImpulseMagnitude = relaxationMagnitude * elasticity; //relaxation, restitution, or whatever you would like to call it

            relaxationImpulse.X = relaxationImpulseMagnitude * n.X;
            relaxationImpulse.Y = relaxationImpulseMagnitude * n.Y;

            float frictionMagnitude = reflectedVel.X * rDir.X + reflectedVel.Y * rDir.Y;
            // Continuing the example with friction 0.9 and elasticity 0.5: the normal speed 4
            // gives a friction factor of 0.9^2 = 0.81, so the result is (2.43, 2).
            frictionMagnitude *= MathUtil.NormalForceFrictionMultiplier(friction, relaxationMagnitude);

            frictionImpulse.X = frictionMagnitude * rDir.X;
            frictionImpulse.Y = frictionMagnitude * rDir.Y;

            reflectedVel.X = frictionImpulse.X + relaxationImpulse.X;
            reflectedVel.Y = frictionImpulse.Y + relaxationImpulse.Y;
            Vector2 imp;
            imp.X = reflectedVel.X - bVel.X;
            imp.Y = reflectedVel.Y - bVel.Y;
            impulse = (float)Math.Sqrt(imp.X * imp.X + imp.Y * imp.Y);

            return reflectedVel;
        }

        /// <summary>
        /// Bounce of a ball off a fixed circle. vec is the unit normal from the circle's center to
        /// the ball, and the contact point is on the circle at radius cRad along it. The normal
        /// rebound is scaled by elasticity and the tangential part by the speed-dependent friction.
        /// </summary>
        public static Vector2 ResolveBallBallCollision(Vector2 bPos, Vector2 bVel, Vector2 cPos, float cRad,
                             float elasticity, float friction, out Vector2 collisionPoint, out float impulse)
        {
            collisionPoint = new Vector2();

            Vector2 vec;
            vec.X = bPos.X - cPos.X;
            vec.Y = bPos.Y - cPos.Y;
            float diffMag = (float)Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
            vec.X = vec.X / diffMag;
            vec.Y = vec.Y / diffMag;

            collisionPoint.X = cPos.X + vec.X * cRad;
            collisionPoint.Y = cPos.Y + vec.Y * cRad;

            Vector2 reflectedVel;
            reflectedVel.X = -bVel.X;
            reflectedVel.Y = -bVel.Y;
            
            // Reflecting -bVel about the normal equals bVel - 2(bVel·n)n, the usual mirror bounce.
            // Example: (0, -5) hitting from above with n = (0, 1) becomes (0, 5).
            reflectedVel = ReflectV2(reflectedVel, vec);
            float relaxationMgn = reflectedVel.X * vec.X + reflectedVel.Y * vec.Y;

            float relaxationImpulseMgn = relaxationMgn * elasticity; //relaxation, restitution, or whatever you would like to call it

            Vector2 relaxationImpulse;
            relaxationImpulse.X = vec.X * relaxationImpulseMgn;
            relaxationImpulse.Y = vec.Y * relaxationImpulseMgn;

            Vector2 friction_direction, frictionImpulse;
            // The tangent is the normal rotated by 90 degrees, and it carries the friction-reduced
            // sliding part.
            friction_direction.X = -vec.Y;
            friction_direction.Y = vec.X;

            float frictionMagnitude = reflectedVel.X * friction_direction.X + reflectedVel.Y * friction_direction.Y;
            frictionMagnitude *= MathUtil.NormalForceFrictionMultiplier(friction, relaxationMgn);

            frictionImpulse.X = friction_direction.X * frictionMagnitude;
            frictionImpulse.Y = friction_direction.Y * frictionMagnitude;

            //Apply the calculated impulse
            reflectedVel.X = relaxationImpulse.X + frictionImpulse.X;
            reflectedVel.Y = relaxationImpulse.Y + frictionImpulse.Y;

            Vector2 imp;
            imp.X = reflectedVel.X - bVel.X;
            imp.Y = reflectedVel.Y - bVel.Y;
            impulse = (float)Math.Sqrt(imp.X * imp.X + imp.Y * imp.Y);
            return reflectedVel;
        }

        /// <summary>
        /// Like ResolveBallBallCollision but for a thick ring, which the ball can hit from outside
        /// or inside. The contact point is moved off the ring's edge by the edge thickness toward
        /// the ball's side.
        /// </summary>
        public static Vector2 ResolveBallCircleCollision(Vector2 bPos, Vector2 bVel, Vector2 cPos, float cRad, float cEdgeThickness,
                                     float elasticity, float friction, out Vector2 collisionPoint, out float impulse)
        {
            collisionPoint = new Vector2();

            Vector2 vec;
            vec.X = bPos.X - cPos.X;
            vec.Y = bPos.Y - cPos.Y;
            float diffMag = (float)Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
            vec.X = vec.X / diffMag;
            vec.Y = vec.Y / diffMag;

            Vector2 circleEdge;
            circleEdge.X = cPos.X + vec.X * cRad;
            circleEdge.Y = cPos.Y + vec.Y * cRad;
            // A ball inside the ring gets an inward normal, so it rebounds back toward the center
            // instead of being pushed outward through the wall.
            if (diffMag < cRad)
            {
                vec.X = vec.X * -1.0f;
                vec.Y = vec.Y * -1.0f;
            }
            // Since vec already points to the ball's side, adding the thickness places the contact
            // on that face of the edge.
            collisionPoint.X = circleEdge.X + vec.X * cEdgeThickness;
            collisionPoint.Y = circleEdge.Y + vec.Y * cEdgeThickness;

            Vector2 reflectedVel;
            reflectedVel.X = -bVel.X;
            reflectedVel.Y = -bVel.Y;
            reflectedVel = ReflectV2(reflectedVel, vec);
            float relaxationMgn = reflectedVel.X * vec.X + reflectedVel.Y * vec.Y;

            float relaxationImpulseMgn = relaxationMgn * elasticity; //relaxation, restitution, or whatever you would like to call it

            Vector2 relaxationImpulse;
            relaxationImpulse.X = vec.X * relaxationImpulseMgn;
            relaxationImpulse.Y = vec.Y * relaxationImpulseMgn;

            Vector2 friction_direction, frictionImpulse;
            friction_direction.X = -vec.Y;
            friction_direction.Y = vec.X;

            float frictionMagnitude = reflectedVel.X * friction_direction.X + reflectedVel.Y * friction_direction.Y;
            frictionMagnitude *= MathUtil.NormalForceFrictionMultiplier(friction, relaxationMgn);

            frictionImpulse.X = friction_direction.X * frictionMagnitude;
            frictionImpulse.Y = friction_direction.Y * frictionMagnitude;

            //Apply the calculated impulse
            reflectedVel.X = relaxationImpulse.X + frictionImpulse.X;
            reflectedVel.Y = relaxationImpulse.Y + frictionImpulse.Y;
            Vector2 imp;
            imp.X = reflectedVel.X - bVel.X;
            imp.Y = reflectedVel.Y - bVel.Y;
            impulse = (float)Math.Sqrt(imp.X * imp.X + imp.Y * imp.Y);
            return reflectedVel;
        }

        #region Alt Collision Correction Methods
        /// <summary>
        /// For use with BallToRectCollisionTime
        /// </summary>
        public static Vector2 RectBallCollisionCorrection(Vector2 bPos, float radius, Vector2 rPos, Vector2 rDir, float length, float width)
        {
            // Push-out after BallToRectCollisionTime. If the ball's projection falls within [0,
            // length] and it sits within width + radius of the axis, it is moved perpendicular to
            // the axis to exactly width + radius + Epsilon from it. Example: width 1, radius 1 and
            // a ball 1.5 from the axis move about 0.5 outward.
            Vector2 diff;
            diff.X = bPos.X - rPos.X;
            diff.Y = bPos.Y - rPos.Y;
            float dot = diff.X * rDir.X + diff.Y * rDir.Y;
            // Balls beside the rounded ends are left alone, matching the open-ended contact test.
            if (dot >= 0 && dot <= length)
            {
                Vector2 proj;
                proj.X = dot * rDir.X;
                proj.Y = dot * rDir.Y;

                Vector2 n;
                n.X = diff.X - proj.X;
                n.Y = diff.Y - proj.Y;
                float distSquared = n.X * n.X + n.Y * n.Y;

                width += radius + Epsilon;
                if (distSquared <= width * width)
                {
                    float dist = (float)Math.Sqrt(distSquared);
                    if (dist != 0.0f)
                    {
                        n.X = n.X / dist;
                        n.Y = n.Y / dist;
                    }
                    else
                    {
                        // A ball centered on the axis has no perpendicular direction, so it is
                        // pushed to rDir's left side (rotated by 90 degrees).
                        n = new Vector2(-rDir.Y, rDir.X);
                    }
                    // width now includes the radius and Epsilon, so offset is exactly the distance
                    // needed to clear the side by Epsilon.
                    float offset = width - dist;
                    bPos.X = bPos.X + n.X * offset;
                    bPos.Y = bPos.Y + n.Y * offset;
                }
            }
            return bPos;
        }

        /// <summary>
        /// For use with BallToBallCollisionTime
        /// </summary>
        public static Vector2 BallBallCollisionCorrection(Vector2 bPos, float bRad, Vector2 cPos, float cRad)
        {
            // Moves ball b so its center is exactly bRad + cRad + Epsilon from c's center along
            // their separating direction, when they overlap or touch. Otherwise bPos is returned
            // unchanged.
            Vector2 diff;
            diff.X = bPos.X - cPos.X;
            diff.Y = bPos.Y - cPos.Y;
            float distSquared = diff.X * diff.X + diff.Y * diff.Y;
            cRad += Epsilon;
            float combinedRadius = bRad + cRad;
            // The Epsilon margin is added before the test, so balls exactly touching are also
            // moved apart by Epsilon.
            if (distSquared <= combinedRadius * combinedRadius)
            {
                float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                if (dist > 0)
                {
                    diff.X = diff.X / dist;
                    diff.Y = diff.Y / dist;
                }
                else
                {
                    // Coincident centers have no direction, so the ball is pushed along +X.
                    diff.X = 1.0f;
                    diff.Y = 0.0f;
                }
                bPos.X = cPos.X + diff.X * combinedRadius;
                bPos.Y = cPos.Y + diff.Y * combinedRadius;
            }
            return bPos;
        }

        /// <summary>
        /// For use with BallToCircleCollisionTime
        /// </summary>
        public static Vector2 BallCircleCollisionCorrection(Vector2 bPos, float bRad, Vector2 cPos, float cRad, float cEdgeThickness)
        {
            // Push-out from a thick ring after BallToCircleCollisionTime. A ball overlapping the
            // ring's edge is moved to bRad + cEdgeThickness from the nearest point of the ring's
            // center line, staying on the side it is already on. Balls well inside the ring are
            // not moved, because |dist - cRad| exceeds the band.
            Vector2 diff;
            diff.X = bPos.X - cPos.X;
            diff.Y = bPos.Y - cPos.Y;
            float distSquared = diff.X * diff.X + diff.Y * diff.Y;
            cEdgeThickness += Epsilon;
            float combinedInclusiveRadius = bRad + cRad + cEdgeThickness;
            if (distSquared <= combinedInclusiveRadius * combinedInclusiveRadius)
            {
                float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                float combinedOffset = cEdgeThickness + bRad;
                // The ball touches the edge band when its center is within combinedOffset of the
                // circle line, whether inside or outside.
                if (Math.Abs(dist - cRad) <= combinedOffset)
                {
                    //Find a point that's edge thickness + ball radius away from the center of the circle
                    if (dist > 0)
                    {
                        diff.X = diff.X / dist;
                        diff.Y = diff.Y / dist;
                    }
                    else
                    {
                        diff.X = 1.0f;
                        diff.Y = 0.0f;
                    }
                    Vector2 surfacePoint;
                    // surfacePoint is the nearest point on the radius-cRad circle, along the
                    // direction from the center to the ball.
                    surfacePoint.X = cPos.X + diff.X * cRad;
                    surfacePoint.Y = cPos.Y + diff.Y * cRad;

                    // The normal is measured from the surface point to the ball, so it points
                    // outward for a ball outside and inward for one inside. A center exactly on
                    // the circle line falls back to +X.
                    diff.X = bPos.X - surfacePoint.X;
                    diff.Y = bPos.Y - surfacePoint.Y;
                    dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                    if (dist > 0)
                    {
                        diff.X = diff.X / dist;
                        diff.Y = diff.Y / dist;
                    }
                    else
                    {
                        diff.X = 1.0f;
                        diff.Y = 0.0f;
                    }
                    //Multiply normal by edgeThickness + ballRadius, add it to surface point
                    bPos.X = surfacePoint.X + diff.X * combinedOffset;
                    bPos.Y = surfacePoint.Y + diff.Y * combinedOffset;
                }
            }

            return bPos;
        }
        #endregion
        /// <summary>
        /// Mirrors v about the unit axis rDir as 2(v·d)d - v, keeping the component along rDir and
        /// negating the rest. Example: (1, 1) about (1, 0) gives (1, -1).
        /// </summary>
        public static Vector2 ReflectV2(Vector2 v, Vector2 rDir)
        {
            Vector2 reflection = v;
            float dot = v.X * rDir.X + v.Y * rDir.Y;
            dot = dot + dot;

            reflection.X = dot * rDir.X - v.X;
            reflection.Y = dot * rDir.Y - v.Y;
            return reflection;
        }
        /// <summary>
        /// Returns friction^sqrt(velDotN), so each bounce keeps less tangential speed the harder it
        /// is. Example: friction 0.81 and a normal speed of 4 give 0.81^2 = 0.6561. A zero or
        /// negative normal speed gives an exponent of 0 and a factor of 1, with no loss.
        /// </summary>
        public static float NormalForceFrictionMultiplier(float friction, float velDotN)
        {
            return (float)Math.Pow(friction, Math.Sqrt(Math.Max(0.0f, velDotN)));
        }

        /// <summary>
        /// Steers a mover around a moving circular obstacle. If the straight path to the waypoint
        /// hits the circle (enlarged by the mover's radius) closer than any obstacle already found,
        /// the waypoint is replaced by a detour point beside the circle. shortestIntersection is
        /// shared across calls for all obstacles in one update, so only the nearest one reroutes;
        /// callers should start it at a large value.
        /// </summary>
        public static Waypoint CourseCorrectCircle(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection,
                                                   Vector2 cPos, Vector2 cVel, float cRadius)
        {
            // The obstacle is enlarged by the mover's radius and velocities are taken relative to
            // it, so the mover can then be treated as a point against a static circle.
            cRadius += radius;
            currentVelocity.X = currentVelocity.X - cVel.X;
            currentVelocity.Y = currentVelocity.Y - cVel.Y;
            Vector2 ptOnPlane;
            Vector2 tang;
            Vector2 off;
            Vector2 desPos;

            desPos.X = desiredWaypoint.Position.X - currentPosition.X;
            desPos.Y = desiredWaypoint.Position.Y - currentPosition.Y;
            float desMag, desNormX, desNormY;
            float desDistance = (float)Math.Sqrt(desPos.X * desPos.X + desPos.Y * desPos.Y);

            if (desDistance == 0)
            {
                return desiredWaypoint;
            }

            desPos.X = desPos.X / desDistance;
            desPos.Y = desPos.Y / desDistance;

            // The path is tested as a width-1 ray of length desDistance. Because of that width,
            // the circle grows by 1 when the mover starts outside and shrinks by 1 when it starts
            // inside.
            float rectIntersection = RectangleRayCirlceIntersection(new RectangleRay(ref currentPosition, ref desPos, desDistance, 1), cPos, cRadius);
            if (rectIntersection >= 0)
            {
                //Don't do anything more, only bother circle rectangle intersection if rect is closer
                if (rectIntersection > shortestIntersection)
                {
                    return desiredWaypoint;
                }
                // Recording this hit makes later obstacle calls compare against it, so a farther
                // obstacle cannot overwrite a nearer detour.
                shortestIntersection = rectIntersection;
                ptOnPlane.X = cPos.X - currentPosition.X;
                ptOnPlane.Y = cPos.Y - currentPosition.Y;
                desMag = (float)Math.Sqrt(ptOnPlane.X * ptOnPlane.X + ptOnPlane.Y * ptOnPlane.Y);
                if (desMag > 0)
                {
                    ptOnPlane.X = ptOnPlane.X / desMag;
                    ptOnPlane.Y = ptOnPlane.Y / desMag;
                }
                else
                {
                    ptOnPlane.X = 1;
                    ptOnPlane.Y = 0;
                }
            
                // desNormY is the cosine between the path and the direction to the obstacle. tang
                // is the part of the path perpendicular to that direction, normalized, which
                // chooses the side to slip past on.
                desNormY = ptOnPlane.X * desPos.X + ptOnPlane.Y * desPos.Y;
                off.X = desNormY * ptOnPlane.X;
                off.Y = desNormY * ptOnPlane.Y;
                tang.X = desPos.X - off.X;
                tang.Y = desPos.Y - off.Y;
                desNormX = (float)Math.Sqrt(tang.X * tang.X + tang.Y * tang.Y);
                if (desNormX > 0)
                {
                    tang.X = tang.X / desNormX;
                    tang.Y = tang.Y / desNormX;
                }
                else
                {
                    tang.X = 0;
                    tang.Y = 1;
                }
                
                // A mover already inside the enlarged circle and heading toward the center (cosine
                // >= 0) is sent to the circle's edge on the tangent side. One heading away keeps
                // its waypoint.
                if (desMag < cRadius)
                {
                    if (desNormY >= 0)
                    {
                        desiredWaypoint = new Waypoint(new Vector2(cPos.X + tang.X * cRadius, cPos.Y + tang.Y * cRadius));
                    }
                }
                else
                {
                    // Only speed toward the obstacle counts. The braking distance v^2 / (2a) sets
                    // how far to back off the detour point; example: speed 6 with acceleration 3
                    // gives 6 units.
                    float speedNormal = Math.Max(ptOnPlane.X * currentVelocity.X + ptOnPlane.Y * currentVelocity.Y, 0.0f); //Works as an extra safety measure
                    float desiredOffset = (speedNormal * speedNormal) / (2.0f * maxAcceleration);
                    //Apply rectangle intersection
                    Vector2 intersectionPoint;
                    intersectionPoint.X = currentPosition.X + desPos.X * rectIntersection;
                    intersectionPoint.Y = currentPosition.Y + desPos.Y * rectIntersection;
                    Vector2 futureWaypointDir;
                    futureWaypointDir.X = desiredWaypoint.Position.X - intersectionPoint.X;
                    futureWaypointDir.Y = desiredWaypoint.Position.Y - intersectionPoint.Y;
                    float futureWaypointDist = (float)Math.Sqrt(futureWaypointDir.X * futureWaypointDir.X + futureWaypointDir.Y * futureWaypointDir.Y);
                    // The sideways shift from the hit point is the smaller of the distance left to
                    // the waypoint and the radius, scaled by how directly the path aims at the
                    // obstacle. A head-on path (cosine near 1) gets nearly the full shift.
                    float distance = Math.Min(futureWaypointDist, cRadius) * desNormY;
                    desiredWaypoint = new Waypoint(new Vector2(intersectionPoint.X + tang.X * distance - ptOnPlane.X * desiredOffset, intersectionPoint.Y + tang.Y * distance - ptOnPlane.Y * desiredOffset));
                }
            }
            return desiredWaypoint;
        }
        /// <summary>
        /// The same detour as CourseCorrectCircle for a solid ball obstacle, without the special
        /// case for starting inside. Every hit nearer than shortestIntersection replaces the
        /// waypoint with a point beside the ball, pulled back by the braking distance.
        /// </summary>
        public static Waypoint CourseCorrectBall(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection,
                                            Vector2 bPos, Vector2 bVel, float bRadius)
        {
            // As in the circle version, the mover's radius is added to the obstacle and velocities
            // are made relative to the obstacle before the path test.
            bRadius += radius;
            currentVelocity.X = currentVelocity.X - bVel.X;
            currentVelocity.Y = currentVelocity.Y - bVel.Y;
            Vector2 ptOnPlane;
            Vector2 tang;
            Vector2 off;
            Vector2 desPos;

            desPos.X = desiredWaypoint.Position.X - currentPosition.X;
            desPos.Y = desiredWaypoint.Position.Y - currentPosition.Y;
            float desMag, desNormX;
            float desDistance = (float)Math.Sqrt(desPos.X * desPos.X + desPos.Y * desPos.Y);

            if (desDistance == 0)
            {
                return desiredWaypoint;
            }

            desPos.X = desPos.X / desDistance;
            desPos.Y = desPos.Y / desDistance;

            float rectIntersection = RectangleRayCirlceIntersection(new RectangleRay(ref currentPosition, ref desPos, desDistance, 1), bPos, bRadius);
            if (rectIntersection >= 0)
            {
                //Don't do anything more, only bother circle rectangle intersection if rect is closer
                if (rectIntersection > shortestIntersection)
                {
                    return desiredWaypoint;
                }
                shortestIntersection = rectIntersection;
                ptOnPlane.X = bPos.X - currentPosition.X;
                ptOnPlane.Y = bPos.Y - currentPosition.Y;
                desMag = (float)Math.Sqrt(ptOnPlane.X * ptOnPlane.X + ptOnPlane.Y * ptOnPlane.Y);
                if (desMag > 0)
                {
                    ptOnPlane.X = ptOnPlane.X / desMag;
                    ptOnPlane.Y = ptOnPlane.Y / desMag;
                }
                else
                {
                    ptOnPlane.X = 1;
                    ptOnPlane.Y = 0;
                }
                float normalDotOriginalNormY = ptOnPlane.X * desPos.X + ptOnPlane.Y * desPos.Y;
                off.X = normalDotOriginalNormY * ptOnPlane.X;
                off.Y = normalDotOriginalNormY * ptOnPlane.Y;
                tang.X = desPos.X - off.X;
                tang.Y = desPos.Y - off.Y;
                desNormX = (float)Math.Sqrt(tang.X * tang.X + tang.Y * tang.Y);
                if (desNormX > 0)
                {
                    tang.X = tang.X / desNormX;
                    tang.Y = tang.Y / desNormX;
                }
                else
                {
                    tang.X = 0;
                    tang.Y = 1;
                }

                float speedNormal = Math.Max(ptOnPlane.X * currentVelocity.X + ptOnPlane.Y * currentVelocity.Y, 0.0f); //Works as an extra safety measure
                float desiredOffset = (speedNormal * speedNormal) / (2.0f * maxAcceleration);
                //Apply rectangle intersection
                Vector2 intersectionPoint;
                intersectionPoint.X = currentPosition.X + desPos.X * rectIntersection;
                intersectionPoint.Y = currentPosition.Y + desPos.Y * rectIntersection;
                Vector2 futureWaypointDir;
                futureWaypointDir.X = desiredWaypoint.Position.X - intersectionPoint.X;
                futureWaypointDir.Y = desiredWaypoint.Position.Y - intersectionPoint.Y;
                float futureWaypointDist = (float)Math.Sqrt(futureWaypointDir.X * futureWaypointDir.X + futureWaypointDir.Y * futureWaypointDir.Y);
                float distance = Math.Min(futureWaypointDist, bRadius) * normalDotOriginalNormY;
                desiredWaypoint = new Waypoint(new Vector2(intersectionPoint.X + tang.X * distance - ptOnPlane.X * desiredOffset, intersectionPoint.Y + tang.Y * distance - ptOnPlane.Y * desiredOffset));
            }
            return desiredWaypoint;
        }


        /// <summary>
        /// Detour around a moving rectangle. The path is swept as a ball, with desPos as a unit
        /// velocity and desDistance as the time window, so the returned time equals the distance
        /// along the path. On a nearer hit, the waypoint is moved past the rectangle end chosen
        /// from the approach angle, offset outward from its side by braking distances plus the
        /// mover's radius.
        /// </summary>
        public static Waypoint CourseCorrectRect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection,
                                                  Vector2 rPos, Vector2 rDir, Vector2 rVel, float length, float width)
        {
            currentVelocity.X = currentVelocity.X - rVel.X;
            currentVelocity.Y = currentVelocity.Y - rVel.Y;
            Vector2 desPos;
            desPos.X = desiredWaypoint.Position.X - currentPosition.X;
            desPos.Y = desiredWaypoint.Position.Y - currentPosition.Y;
            float desDistance = (float)Math.Sqrt(desPos.X * desPos.X + desPos.Y * desPos.Y);

            if (desDistance == 0)
            {
                return desiredWaypoint;
            }

            desPos.X = desPos.X / desDistance;
            desPos.Y = desPos.Y / desDistance;

            // With a unit direction as velocity, time and distance along the path are the same
            // number, so rectTime can be compared with shortestIntersection directly.
            float rectTime = BallToRectCollisionTime(currentPosition, desPos, radius, rPos, rDir, length, width, desDistance);
            // The strict > 0 excludes contacts at the path's start as well as misses
            // (float.MinValue).
            if (rectTime > 0 && rectTime < shortestIntersection)
            {
                // inverseT is 1 / (2a), used in every v^2 / (2a) braking distance below.
                float inverseT = 1.0f / (maxAcceleration + maxAcceleration);
                shortestIntersection = rectTime;
                Vector2 ptOnPlane;
                ptOnPlane.X = currentPosition.X + desPos.X * rectTime;
                ptOnPlane.Y = currentPosition.Y + desPos.Y * rectTime;
                Vector2 diff;
                diff.X = ptOnPlane.X - rPos.X;
                diff.Y = ptOnPlane.Y - rPos.Y;
                float proj = diff.X * rDir.X + diff.Y * rDir.Y;
                Vector2 off;
                off.X = rDir.X * proj;
                off.Y = rDir.Y * proj;
                Vector2 neg = rDir;
                float newLength = length - proj;

                // Along-axis velocity of mover plus waypoint becomes a signed braking distance, so
                // the mover leans toward the end it is already drifting to.
                float cornerOffset = (currentVelocity.X + desiredWaypoint.Velocity.X) * rDir.X + (currentVelocity.Y + desiredWaypoint.Velocity.Y) * rDir.Y;
                cornerOffset = Math.Sign(cornerOffset) * (cornerOffset * cornerOffset) * inverseT;
                // Picks an end. The threshold is length·(1 - (cos + 1) / 2): a path aligned with
                // rDir gives 0 and keeps the far end, an opposite path gives length and usually
                // flips to the start, and a perpendicular path gives length / 2, choosing the
                // nearer end. Example: length 10 and a perpendicular path flip when proj plus the
                // offset is below 5.
                if (proj + cornerOffset < length * (1.0f - (desPos.X * rDir.X + desPos.Y * rDir.Y + 1) * 0.5f))
                {
                    neg.X *= -1;
                    neg.Y *= -1;
                    newLength = proj;
                }

                // Removing the axial part of the contact offset leaves the perpendicular from the
                // axis to the contact, which becomes the outward side direction; a zero value
                // falls back to rDir's left.
                diff.X = diff.X - off.X;
                diff.Y = diff.Y - off.Y;
                proj = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

                if (proj > 0)
                {
                    diff.X = diff.X / proj;
                    diff.Y = diff.Y / proj;
                }
                else
                {
                    diff.X = -rDir.Y;
                    diff.Y = rDir.X;
                }
                // Negating the velocity makes the dot products below positive when the mover is
                // heading into the rectangle or against the chosen end direction.
                currentVelocity.X *= -1;
                currentVelocity.Y *= -1;

                // Speed toward the side adds its braking distance, plus the radius, to the
                // sideways clearance.
                float normalOffset = Math.Max(0.0f, currentVelocity.X * diff.X + currentVelocity.Y * diff.Y); //Works as an extra safety measure
                normalOffset = (normalOffset * normalOffset) * inverseT;
                normalOffset += radius;

                // Speed against the chosen end direction lengthens how far past the end the point
                // goes, always clearing by at least two radii.
                float tOffset = Math.Max(0.0f, currentVelocity.X * neg.X + currentVelocity.Y * neg.Y); //Works as an extra safety measure
                tOffset = (tOffset * tOffset) * inverseT;
                tOffset += radius + radius;
                newLength += tOffset;

                // The new waypoint lies past the chosen end along the axis by newLength and out
                // from the side by normalOffset.
                desiredWaypoint = new Waypoint(new Vector2(ptOnPlane.X + neg.X * newLength + diff.X * normalOffset, ptOnPlane.Y + neg.Y * newLength + diff.Y * normalOffset));
            }
            return desiredWaypoint;
        }

        /// <summary>
        /// Uses the same detour geometry as CourseCorrectRect to measure how badly a rectangle
        /// blocks the straight line from vPos to tPos. It returns the distance from the contact
        /// point to the detour point, or 0 when nothing blocks or the positions coincide.
        /// </summary>
        public static float RectOcclusion(Vector2 vPos, Vector2 vVel, float vRadius, float maxAcceleration,
                                         Vector2 tPos, Vector2 tVel,
                                         Vector2 rPos, Vector2 rDir, float length, float width)
        {
            Vector2 diff;
            diff.X = tPos.X - vPos.X;
            diff.Y = tPos.Y - vPos.Y;
            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
            if (dist == 0.0f)
            {
                return 0.0f;
            }
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            // As in CourseCorrectRect, the unit direction serves as velocity, so rectTime is a
            // distance along the line.
            float rectTime = BallToRectCollisionTime(vPos, diff, vRadius, rPos, rDir, length, width, dist);
            if (rectTime > 0)
            {
                float inverseT = 1.0f / (maxAcceleration + maxAcceleration);
                Vector2 ptOnPlane;
                ptOnPlane.X = vPos.X + diff.X * rectTime;
                ptOnPlane.Y = vPos.Y + diff.Y * rectTime;
                Vector2 planeDiff;
                planeDiff.X = ptOnPlane.X - rPos.X;
                planeDiff.Y = ptOnPlane.Y - rPos.Y;
                float proj = planeDiff.X * rDir.X + planeDiff.Y * rDir.Y;
                Vector2 off;
                off.X = rDir.X * proj;
                off.Y = rDir.Y * proj;
                Vector2 neg = rDir;
                float newLength = length - proj;

                // The end is chosen with the summed mover and target velocities along the axis,
                // where CourseCorrectRect uses the waypoint's velocity.
                float cornerOffset = (vVel.X + tVel.X) * rDir.X + (vVel.Y + tVel.Y) * rDir.Y;
                cornerOffset = Math.Sign(cornerOffset) * (cornerOffset * cornerOffset) * inverseT;
                if (proj + cornerOffset < length * (1.0f - (diff.X * rDir.X + diff.Y * rDir.Y + 1) * 0.5f))
                {
                    neg.X *= -1;
                    neg.Y *= -1;
                    newLength = proj;
                }

                planeDiff.X = planeDiff.X - off.X;
                planeDiff.Y = planeDiff.Y - off.Y;
                proj = (float)Math.Sqrt(planeDiff.X * planeDiff.X + planeDiff.Y * planeDiff.Y);
                if (proj > 0)
                {
                    planeDiff.X = planeDiff.X / proj;
                    planeDiff.Y = planeDiff.Y / proj;
                }
                else
                {
                    planeDiff.X = -rDir.Y;
                    planeDiff.Y = rDir.X;
                }
                vVel.X *= -1;
                vVel.Y *= -1;

                float normalOffset = Math.Max(0.0f, vVel.X * planeDiff.X + vVel.Y * planeDiff.Y); //Works as an extra safety measure
                normalOffset = (normalOffset * normalOffset) * inverseT;
                normalOffset += vRadius;

                float tOffset = Math.Max(0.0f, vVel.X * neg.X + vVel.Y * neg.Y); //Works as an extra safety measure
                tOffset = (tOffset * tOffset) * inverseT;
                tOffset += vRadius + vRadius;
                newLength += tOffset;
                Vector2 pos;
                pos.X = neg.X * newLength + planeDiff.X * normalOffset;
                pos.Y = neg.Y * newLength + planeDiff.Y * normalOffset;

                // Only the size of the detour offset is returned, not its position.
                return (float)Math.Sqrt(pos.X * pos.X + pos.Y * pos.Y);
            }
            return 0.0f;
        }

        /// <summary>
        /// Pushes a point inside a polygon out along X or along Y, whichever move is shorter, and
        /// adds r so a ball of radius r ends up clear. A point outside is returned unchanged.
        /// Example: a 0–10 square, c = (2, 5) and r = 1 give an X move of -3 and a Y move of -6, so
        /// the result is (-1, 5).
        /// </summary>
        public static Vector2 BallCenterInPolyCollisionCorrection(Vector2 c, float r, params Vector2[] p)
        {
            Vector2 correction;
            correction.X = BallCenterInPolyXCorrection(ref c, r, p);
            if (correction.X == float.MinValue)
            {
                return c;
            }
            correction.Y = BallCenterInPolyYCorrection(ref c, r, p);

            // The move with the smaller squared size wins; on a tie the Y move is used.
            if (correction.X * correction.X < correction.Y * correction.Y)
            {
                c.X = c.X + correction.X;
            }
            else
            {
                c.Y = c.Y + correction.Y;
            }
            return c;
        }
        /// <summary>
        /// Casts a horizontal line through c and looks at every polygon edge it crosses. The
        /// nearest crossing, as a signed X offset, is the shortest horizontal way out. The
        /// crossings to the left of c decide inside versus outside by even-odd parity.
        /// </summary>
        private static float BallCenterInPolyXCorrection(ref Vector2 c, float r, params Vector2[] p)
        {
            int j = p.Length - 1;
            // oddNodes starts true and flips for each crossing left of c, so it ends false only
            // for an odd count, which means c is inside. An outside point returns float.MinValue.
            bool oddNodes = true;
            float time;
            float offset;
            float tmpT = 0;
            float t;
            float tempLen = float.MaxValue;
            for (int i = 0; i < p.Length; i++)
            {
                if (((c.Y > p[j].Y && c.Y <= p[i].Y)
                   || (c.Y > p[i].Y && c.Y <= p[j].Y)))
                {
                    // Where this edge crosses the line y = c.Y. The half-open test above never
                    // admits horizontal edges, so the division never has a zero denominator.
                    time = p[j].X + (p[i].X - p[j].X) * ((c.Y - p[j].Y) / (p[i].Y - p[j].Y));
                    offset = time - c.X;
                    t = Math.Abs(offset);
                    if (t < tempLen)
                    {
                        tmpT = offset;
                        tempLen = t;
                    }

                    oddNodes ^= (time < c.X);
                }
                j = i;
            }
            if (oddNodes)
            {
                return float.MinValue;
            }
            // The nearest offset is extended by r in its own direction. A point exactly on an edge
            // has Math.Sign(0) = 0, so no radius is added.
            return tmpT + Math.Sign(tmpT) * r;
        }
        /// <summary>
        /// The same scan along a vertical line through c, giving the shortest vertical way out.
        /// </summary>
        private static float BallCenterInPolyYCorrection(ref Vector2 c, float r, params Vector2[] p)
        {
            int j = p.Length - 1;
            bool oddNodes = true;
            float time;
            float offset;
            float tmpT = 0;
            float t;
            float tempLen = float.MaxValue;
            for (int i = 0; i < p.Length; i++)
            {
                if ((c.X > p[j].X && c.X <= p[i].X)
                   || (c.X > p[i].X && c.X <= p[j].X))
                {
                    time = p[j].Y + (p[i].Y - p[j].Y) * ((c.X - p[j].X) / (p[i].X - p[j].X));
                    offset = time - c.Y;
                    t = Math.Abs(offset);
                    if (t < tempLen)
                    {
                        tmpT = offset;
                        tempLen = t;
                    }
                    oddNodes ^= (time < c.Y);
                }
                j = i;
            }
            if (oddNodes)
            {
                return float.MinValue;
            }
            return tmpT + Math.Sign(tmpT) * r;
        }
        /// <summary>
        /// Even-odd point-in-polygon: counts the edges crossing the horizontal line through c to
        /// the left of c. The half-open comparisons count a shared vertex once and skip horizontal
        /// edges. An empty array returns false.
        /// </summary>
        public static bool PointInPoly(Vector2 c, params Vector2[] p)
        {
            int j = p.Length - 1;
            bool oddNodes = false;
            for (int i = 0; i < p.Length; i++)
            {
                // The edge spans c.Y, with its lower endpoint excluded and its upper endpoint
                // included.
                if (((c.Y > p[j].Y && c.Y <= p[i].Y)
                   || (c.Y > p[i].Y && c.Y <= p[j].Y)))
                {
                    float time = p[j].X + (p[i].X - p[j].X) * ((c.Y - p[j].Y) / (p[i].Y - p[j].Y));
                    oddNodes ^= (time < c.X);
                }
                j = i;
            }
            return oddNodes;
        }

        /// <summary>
        /// Returns a unit vector perpendicular to direction. It is built from the two components
        /// other than Y, or X and Y when Y is not the smallest in magnitude, so the cross-style
        /// construction never collapses to zero for a non-zero input.
        /// </summary>
        public static Vector3 GenerateOrthonormalVectorFromDirection(this Vector3 direction)
        {
            // (-Z, 0, X) dotted with (X, Y, Z) is 0, and so is (-Y, X, 0). The choice depends only
            // on which component is smallest.
            if (Math.Abs(direction.Y) <= Math.Abs(direction.X)
                && Math.Abs(direction.Y) <= Math.Abs(direction.Z))
            {
                return SVector3.Normalize(new Vector3(-direction.Z, 0.0f, direction.X));
            }
            return SVector3.Normalize(new Vector3(-direction.Y, direction.X, 0.0f));
        }

        /// <summary>
        /// Each component is uniform in [-10000, 10000), drawn from the satellite manager's Rand
        /// stream.
        /// </summary>
        public static Vector3 GetRandomNoiseOffset()
        {
            return new Vector3((float)Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.Rand.NextDouble() * 20000.0f - 10000.0f,
                               (float)Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.Rand.NextDouble() * 20000.0f - 10000.0f,
                               (float)Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.Rand.NextDouble() * 20000.0f - 10000.0f);
        }

        /// <summary>
        /// Picks a direction by a uniform azimuth theta around Y and a uniform polar angle phi from
        /// +Y. Y is cos(phi), and X and Z are scaled by sin(phi) so the result has unit length.
        /// Because phi is uniform instead of cos(phi), points gather near the ±Y poles.
        /// </summary>
        public static Vector3 GetRandomPointOnUnitSphere(Random rand)
        {
            double theta = rand.NextDouble() * MathHelper.TwoPi;
            // phi covers [0, π) and theta [0, 2π), which together reach the whole sphere.
            double phi = rand.NextDouble() * MathHelper.Pi;
            float zComponent = (float)Math.Sin(phi);
            Vector3 pointOnUnitSphere = new Vector3();
            pointOnUnitSphere.X = (float)Math.Cos(theta) * zComponent;
            pointOnUnitSphere.Y = (float)Math.Cos(phi);
            pointOnUnitSphere.Z = (float)Math.Sin(theta) * zComponent;

            return pointOnUnitSphere;
        }

        /// <summary>
        /// The origin is on the sphere's surface and the direction is the outward normal at that
        /// point.
        /// </summary>
        public static Ray GetRandomRayOnSphere(BoundingSphere sphere, Random rand)
        {
            Vector3 direction = GetRandomPointOnUnitSphere(rand);
            return new Ray(sphere.Center + direction * sphere.Radius, direction);
        }

        /// <summary>
        /// A random point in the unit disc on the XZ plane. The radius is uniform rather than its
        /// square root, so points gather near the center.
        /// </summary>
        public static Vector3 GetRandomPointInUnitCircle(Random rand)
        {
            double theta = rand.NextDouble() * MathHelper.TwoPi;
            // zModifier is the distance from the center.
            float zModifier = (float)rand.NextDouble();
            Vector3 inCircle = new Vector3();
            inCircle.X = (float)Math.Cos(theta) * zModifier;
            inCircle.Y = 0;
            inCircle.Z = (float)Math.Sin(theta) * zModifier;
            return inCircle;
        }

        /// <summary>
        /// A uniform random angle mapped to the unit circle.
        /// </summary>
        public static Vector2 GetRandomUnitVector2(Random rand)
        {
            double theta = rand.NextDouble() * MathHelper.TwoPi;
            return new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta));
        }

        /// <summary>
        /// A ray pointing straight up from a random point within radius of position, where
        /// position's Y becomes world Z and the ray starts at world y = 0.
        /// </summary>
        public static Ray GetUpwardRayInDisc(Vector2 position, float radius, Random rand)
        {
            Vector3 vec = GetRandomPointInUnitCircle(rand);
            return new Ray(vec * radius + new Vector3(position.X, 0, position.Y), Vector3.Up);
        }

        /// <summary>
        /// A random point on a rectangle that starts at initialPosition and extends length along
        /// direction, within width on each side. The 2D offsets are applied to world X and Z, and Y
        /// is left unchanged.
        /// </summary>
        public static Vector3 GetRandomPositionOnRect(Vector3 initialPosition, Vector2 direction, float length, float width, Random rand)
        {
            length *= (float)rand.NextDouble();
            width = MathHelper.Lerp(-width, width, (float)rand.NextDouble());
            // dir2 is direction rotated by 90 degrees to one side; width was mapped above to a
            // random value between -width and width.
            Vector2 dir2 = new Vector2(direction.Y, -direction.X);
            initialPosition.X = initialPosition.X + (direction.X * length + dir2.X * width);
            initialPosition.Z = initialPosition.Z + (direction.Y * length + dir2.Y * width);
            return initialPosition;
        }

        /// <summary>
        /// Rotates by angle using sin(-angle), so positive angles turn (1, 0) toward (0, -1). This
        /// matches GetV2FromDegrees and GetRotationFromDirection. Example: (1, 0) rotated by π/2
        /// gives (0, -1).
        /// </summary>
        public static Vector2 RotateVector2(this Vector2 vector, float angle)
        {
            float cos = (float)Math.Cos(angle);
            // The negated sine is what gives this overload its direction of turn, opposite to the
            // cos/sin overload below for the same angle.
            float sin = (float)Math.Sin(-angle);
            Vector2 original = vector;
            vector.X = original.X * cos - original.Y * sin;
            vector.Y = original.X * sin + original.Y * cos;
            return vector;
        }

        /// <summary>
        /// Rotation by an explicit cosine and sine in the standard positive sense. Passing -sin
        /// reverses it, which FindPointOnConeClosestToPoint does to undo a heading.
        /// </summary>
        public static Vector2 RotateVector2(this Vector2 vector, float cos, float sin)
        {
            Vector2 original = vector;
            vector.X = original.X * cos - original.Y * sin;
            vector.Y = original.X * sin + original.Y * cos;
            return vector;
        }

        /// <summary>
        /// Multiplies v by the 2×2 matrix whose columns are t1 and t2, so the result is v.X·t1 +
        /// v.Y·t2.
        /// </summary>
        public static Vector2 TransformV2(Vector2 v, Vector2 t1, Vector2 t2)
        {
            return new Vector2()
            {
                X = t1.X * v.X + t2.X * v.Y,
                Y = t1.Y * v.X + t2.Y * v.Y
            };
        }

        /// <summary>
        /// Note the map fills all space that the camera can see from the game plane, so the areas
        /// that are not on the game plane will not map exactly
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="pixelOffset"></param>
        /// <returns></returns>
        public static Vector2 WorldSpaceOffsetEquivalentToTruePixelOffset(Vector2 dir, float pixelOffset = 1.0f)
        {
            // Scales a direction so one full-resolution pixel step on screen maps to a world
            // distance on the game plane, using the camera's height times the tangent of its field
            // of view. The X step is also multiplied by the aspect ratio, because horizontal
            // screen space covers more world per pixel fraction.
            float fromBottomToCamInYPlane = CameraManager.ActiveCamera.Position.Y * (float)Math.Tan(CameraManager.ActiveCamera.FieldOfView);
            dir.X = dir.X * (Graphics.PostProcessing.PostProcessManager.TrueFullResPixelOffset.X * pixelOffset 
                             * (fromBottomToCamInYPlane) * Gameplay.ClientManager.AspectRatio);
            dir.Y = dir.Y * (Graphics.PostProcessing.PostProcessManager.TrueFullResPixelOffset.Y * pixelOffset 
                             * (fromBottomToCamInYPlane));
            return dir;
        }

        /// <summary>
        /// Used for drawing Tesla effect
        /// </summary>
        /// <param name="wPos"></param>
        /// <returns></returns>
        public static Vector2 WorldToScreen(Vector3 wPos)
        {
            // Projects a world point through the active camera's ViewProjection and divides by W,
            // giving normalized device X and Y, which lie in [-1, 1] for on-screen points, with Y
            // up. Points behind the camera have W <= 0, so the divide flips or blows up the
            // result.
            Vector4 pos = new Vector4(wPos, 1.0f);
            Vector4.Transform(ref pos, ref CameraManager.ActiveCamera.ViewProjection, out pos);
            // The perspective divide; only X and Y are needed here, so Z is dropped.
            pos.X = pos.X / pos.W;
            pos.Y = pos.Y / pos.W;
            return new Vector2(pos.X, pos.Y);
        }

        /// <summary>
        /// Used for effects
        /// </summary>
        /// <param name="wPos"></param>
        /// <returns></returns>
        public static Vector3 WorldToScreen3D(Vector3 wPos)
        {
            // Same projection as WorldToScreen but keeps the divided Z, the normalized depth.
            Vector4 pos = new Vector4(wPos, 1.0f);
            Vector4.Transform(ref pos, ref CameraManager.ActiveCamera.ViewProjection, out pos);
            pos.X = pos.X / pos.W;
            pos.Y = pos.Y / pos.W;
            pos.Z = pos.Z / pos.W;
            return new Vector3(pos.X, pos.Y, pos.Z);
        }

        /// <summary>
        /// Projects u onto dir. dir must be unit length, since any other length scales the result
        /// by its square.
        /// </summary>
        public static Vector2 ProjectV2(Vector2 u, Vector2 dir)
        {
            float dot = u.X * dir.X + u.Y * dir.Y;
            u.X = dot * dir.X;
            u.Y = dot * dir.Y;
            return u;
        }

        /// <summary>
        /// 3D version of ProjectV2 with the same unit-length requirement on dir.
        /// </summary>
        public static Vector3 ProjectV3(Vector3 u, Vector3 dir)
        {
            float dot = u.X * dir.X + u.Y * dir.Y + u.Z * dir.Z;
            u.X = dot * dir.X;
            u.Y = dot * dir.Y;
            u.Z = dot * dir.Z;
            return u;
        }

        /// <summary>
        /// A vector of the given length at the given compass-style angle. The negated sine makes 90
        /// degrees point to (0, -length), matching RotateVector2 and GetRotationFromDirection.
        /// </summary>
        public static Vector2 GetV2FromDegrees(float length, float degrees)
        {
            degrees = MathHelper.ToRadians(degrees);
            return new Vector2(length * (float)Math.Cos(degrees),
                                length * (float)Math.Sin(-degrees));
        }

        /// <summary>
        /// Rescales v so its length lies in [minLength, maxLength] while keeping its direction.
        /// Example: (3, 4, 0) clamped to at most 2 has magnitude 5, so the factor is 0.4 and the
        /// result is (1.2, 1.6, 0).
        /// </summary>
        public static Vector3 Clamp(Vector3 v, float minLength, float maxLength)
        {
            float mag = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
            // The Epsilon floor keeps the zero vector from dividing by zero; it stays zero because
            // its components are zero.
            mag = Math.Max(Epsilon, mag);
            float invMag = 1.0f / mag;
            invMag *= MathHelper.Clamp(mag, minLength, maxLength);
            v.X = v.X * invMag;
            v.Y = v.Y * invMag;
            v.Z = v.Z * invMag;
            return v;
        }

        //Shortest distance to a line segment
        public static Vector2 ClampToRay(Vector2 value, Vector2 pos, Vector2 dir, float length)
        {
            // Projects value onto the segment from pos along unit dir for length and clamps the
            // projection, giving the segment's closest point.
            Vector2 diff;
            diff.X = value.X - pos.X;
            diff.Y = value.Y - pos.Y;
            float dot = diff.X * dir.X + diff.Y * dir.Y;
            float clampedLength = MathHelper.Clamp(dot, 0.0f, length);

            return new Vector2(pos.X + dir.X * clampedLength, pos.Y + dir.Y * clampedLength);
        }

        /// <summary>
        /// Heading in this class's convention, the inverse of GetV2FromDegrees in radians. Atan2
        /// returns (-π, π]; use Atan3 for [0, 2π).
        /// </summary>
        public static float GetRotationFromDirection(Vector2 dir)
        {
            return (float)Math.Atan2(-dir.Y, dir.X);
        }

        /// <summary>
        /// Maps the point into unit-circle space by removing the center and dividing by the scale,
        /// normalizes it, and maps back. The result is where the scaled ray from the ellipse's
        /// center through the point meets the ellipse.
        /// </summary>
        public static Vector2 FindPointOnEllipseClosestToPoint(Vector2 elipseCenter, Vector2 elipseScale, Vector2 point)
        {
            point.X = point.X - elipseCenter.X;
            point.Y = point.Y - elipseCenter.Y;
            point.X = point.X / elipseScale.X;
            point.Y = point.Y / elipseScale.Y;
            float mag = (float)Math.Sqrt(point.X * point.X + point.Y * point.Y);
            point.X = point.X / mag;
            point.Y = point.Y / mag;
            point.X = point.X * elipseScale.X;
            point.Y = point.Y * elipseScale.Y;
            point.X = point.X + elipseCenter.X;
            point.Y = point.Y + elipseCenter.Y;
            return point;
        }

        /// <summary>
        /// Returns the point itself when it lies inside the circle and the nearest boundary point
        /// when it lies outside. Epsilon in dist means a point exactly at the center returns the
        /// center.
        /// </summary>
        public static Vector2 FindPointInCircleClosestToPoint(Vector2 point, Vector2 cPos, float radius)
        {
            Vector2 diff;
            diff.X = point.X - cPos.X;
            diff.Y = point.Y - cPos.Y;
            // dist includes Epsilon, so an inside point comes back very slightly shorter than its
            // true offset.
            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + Epsilon;
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            dist = Math.Min(dist, radius);

            return new Vector2(cPos.X + diff.X * dist, cPos.Y + diff.Y * dist);
        }

        /// <summary>
        /// Always returns a boundary point in the point's direction from the center. A point at the
        /// center gives a zero direction and returns cPos itself.
        /// </summary>
        public static Vector2 FindPointOnCircleClosestToPoint(Vector2 point, Vector2 cPos, float radius)
        {
            Vector2 diff;
            diff.X = point.X - cPos.X;
            diff.Y = point.Y - cPos.Y;
            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + Epsilon;
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            // The distance is replaced by the radius, so even inside points move out to the edge.
            dist = radius;

            return new Vector2(cPos.X + diff.X * dist, cPos.Y + diff.Y * dist);
        }

        /// <summary>
        /// 3D version of FindPointInCircleClosestToPoint: inside points come back as they are, and
        /// outside points move to the sphere's surface.
        /// </summary>
        public static Vector3 FindPointInSphereClosestToPoint(Vector3 point, Vector3 sPos, float radius)
        {
            Vector3 diff;
            diff.X = point.X - sPos.X;
            diff.Y = point.Y - sPos.Y;
            diff.Z = point.Z - sPos.Z;
            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y + diff.Z * diff.Z) + Epsilon;
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            diff.Z = diff.Z / dist;
            dist = Math.Min(dist, radius);

            return new Vector3(sPos.X + diff.X * dist, sPos.Y + diff.Y * dist, sPos.Z + diff.Z * dist);
        }

        /// <summary>
        /// Closest point on a segment given as a start, a unit direction and a length, found by
        /// clamping the projection to [0, length].
        /// </summary>
        public static Vector2 FindPointOnLineSegmentClosestToPoint(Vector2 pos, Vector2 dir, float length, Vector2 point)
        {
            Vector2 diff;
            diff.X = point.X - pos.X;
            diff.Y = point.Y - pos.Y;
            float proj = MathHelper.Clamp(diff.X * dir.X + diff.Y * dir.Y, 0, length);

            return new Vector2(pos.X + dir.X * proj, pos.Y + dir.Y * proj);
        }

        /// <summary>
        /// Segment given by two endpoints. The Epsilon in the length means coinciding endpoints
        /// produce a zero direction, so b is returned.
        /// </summary>
        public static Vector2 FindPointOnLineSegmentClosestToPoint(Vector2 b, Vector2 e, Vector2 point)
        {
            Vector2 dir;
            dir.X = e.X - b.X;
            dir.Y = e.Y - b.Y;
            // The length grows by Epsilon, so the clamp's far end lands a hair past e.
            float lengthB = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) + Epsilon;
            dir.X = dir.X / lengthB;
            dir.Y = dir.Y / lengthB;
            return FindPointOnLineSegmentClosestToPoint(b, dir, lengthB, point);
        }

        /// <summary>
        /// Clamps each axis into the RectangleF, whose Bottom is below its Top. An inside point
        /// returns itself, so the result is the closest point in the rectangle, not only on its
        /// edge.
        /// </summary>
        public static Vector2 FindPointOnRectClosestToPoint(ref RectangleF rect, Vector2 point)
        {
            return new Vector2(MathHelper.Clamp(point.X, rect.Left, rect.Right), MathHelper.Clamp(point.Y, rect.Bottom, rect.Top));
        }

        /// <summary>
        /// Nearest point of a 2D cone (apex cPos, axis dir, half-angle angle, reach length) to pos.
        /// The distance along the axis is clamped to [0, length]. pos's bearing relative to the
        /// axis is clamped to ±angle, and the axial point at that distance is rotated by the
        /// clamped bearing.
        /// </summary>
        public static Vector2 FindPointOnConeClosestToPoint(Vector2 cPos, Vector2 dir, float length, float angle, Vector2 pos)
        {
            Vector2 closestPoint;
            Vector2 delta;
            delta.X = pos.X - cPos.X;
            delta.Y = pos.Y - cPos.Y;
            float dist = (float)Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y) + Epsilon;
            // The projection on the axis, not the straight-line distance, sets how far out the
            // result lies.
            float proj = delta.X * dir.X + delta.Y * dir.Y;
            float clampedProj = MathHelper.Clamp(proj, 0, length);

            delta.X = delta.X / dist;
            delta.Y = delta.Y / dist;
            // Rotating by (dir.X, -dir.Y) undoes the cone's heading, so the bearing of delta
            // becomes an angle measured from the axis.
            delta = RotateVector2(delta, dir.X, -dir.Y);
            float rads = (float)Math.Atan2(-delta.Y, delta.X);
            Vector2 clampedPos;
            clampedPos.X = dir.X * clampedProj;
            clampedPos.Y = dir.Y * clampedProj;
            // The axial point is swung by the clamped bearing with the angle overload, in the same
            // sense the bearing was measured.
            clampedPos = RotateVector2(clampedPos, MathHelper.Clamp(rads, -angle, angle));
            closestPoint.X = cPos.X + clampedPos.X;
            closestPoint.Y = cPos.Y + clampedPos.Y;
            return closestPoint;
        }

        /// <summary>
        /// Cell centers of a grid with the given spacing, starting half a spacing in from the
        /// top-left corner and going right (+X) and down (-Y). Example: a 10×10 rectangle with
        /// spacing 4 uses offsets 2 and 6 on each axis, giving 4 points. spacing must be positive
        /// or the loops never end.
        /// </summary>
        public static List<Vector2> GetEquallySpacedPointsInRect(RectangleF rect, float spacing)
        {
            List<Vector2> points = new List<Vector2>();

            // The strict < keeps every point inside the rectangle; a point landing exactly on the
            // far edge is left out.
            for (float xOffset = spacing * 0.5f; xOffset < rect.Size.X; xOffset += spacing)
            {
                for (float yOffset = spacing * 0.5f; yOffset < rect.Size.Y; yOffset += spacing)
                {
                    points.Add(rect.TopLeft + new Vector2(xOffset, -yOffset));
                }
            }
            return points;
        }

        /// <summary>
        /// Tangent point on a circle as seen from an outside point p. The angle at the center
        /// between CP and the tangent point is acos(r / |CP|), so the vector CP is scaled to the
        /// radius and rotated by that angle. Example: r = 1 and |CP| = 2 give π/3.
        /// </summary>
        public static Vector2 FindPointOnCircleTangentToPoint(Vector2 cPos, float radius, Vector2 p)
        {
            Vector2 tangent, perCur;
            perCur.X = p.X - cPos.X;
            perCur.Y = p.Y - cPos.Y;
            //mag of diff
            float magCur = Math.Max((float)Math.Sqrt(perCur.X * perCur.X + perCur.Y * perCur.Y), Epsilon);

            // Acos clamps its input, so a point inside the circle gives angle 0 and returns the
            // circle point facing p.
            float chordAngle = Acos(radius / magCur);
            float oneOverMagCur = radius / magCur;
            perCur.X = perCur.X * oneOverMagCur;
            perCur.Y = perCur.Y * oneOverMagCur;

            // The angle overload turns in this class's convention, which decides which of the two
            // tangent points comes back.
            tangent = RotateVector2(perCur, chordAngle);
            tangent.X = tangent.X + cPos.X;
            tangent.Y = tangent.Y + cPos.Y;
            return tangent;
        }

        //Returns the furthest position until edgeExtension hits a wall
        public static Vector2 FindPointOnPolyClosestToRay(Vector2 pos, Vector2 dir, float length, float edgeExtension, params Vector2[] verts)
        {
            // Nearest crossing of the segment from pos along dir·length with the polygon's edges,
            // each edge lengthened by edgeExtension at both ends. The hit is clamped back onto the
            // actual edge. With no hit, the result is pos - dir·length, behind the start.
            Vector2 closestIntersection = pos - dir * length;
            float curLength;
            float minLength = float.MaxValue;

            for (int i = 0; i < verts.Length; ++i)
            {
                Vector2 otherVertex = verts[(i + 1) % verts.Length];
                Vector2 vertex = verts[i];

                Vector2 wallDiff = otherVertex - vertex;
                float wallLength = Math.Max(wallDiff.Length(), Epsilon);
                //Line of motion intersects with the current wall wallDiff, and is the closest wallDiff found per iteration...
                Vector2 wallDiffNormalized = wallDiff / wallLength;
                // The extended edge starts edgeExtension before the vertex and is 2·edgeExtension
                // longer, so crossings just past a corner still register.
                Vector2 intersection = RayRayIntersection(pos, dir * length, vertex - wallDiffNormalized * edgeExtension, wallDiff + wallDiffNormalized * edgeExtension * 2.0f);

                //No early exit, confirm it's the closest to the position, not just the slice done first in the above loop
                if (intersection.X != float.MinValue)
                {
                    // A crossing on the extension is pulled back onto the real edge, so the
                    // returned point is always on the polygon.
                    intersection = MathUtil.ClampToRay(intersection, vertex, wallDiffNormalized, wallLength);
                    curLength = (intersection - pos).LengthSquared();
                    if (curLength < minLength)
                    {
                        minLength = curLength;
                        closestIntersection = intersection;
                    }
                }
            }
            return closestIntersection;
        }



        /// <summary>
        /// Starting from start, gets the angle from the given direction to end
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="rotationDirection"></param>
        /// <returns></returns>
        public static float GetDirectionalAngleBetweenPoints(Vector2 start, Vector2 end, int rotationDirection)
        {
            // Angle from start to end in [0, 2π], with the arc chosen by direction. The smaller
            // angle comes from the clamped dot product. Start is then turned half a degree by
            // rotationDirection's sign, and if that increases the dot, the larger angle 2π - angle
            // is returned instead. A rotationDirection of 0 always gives the smaller angle.
            rotationDirection = Math.Sign(rotationDirection);
            Vector2 startNormalized = SVector2.AccurateNormalize(start);
            Vector2 endNormalized = SVector2.AccurateNormalize(end);
            float startEndDot = MathHelper.Clamp(Vector2.Dot(startNormalized, endNormalized), -1.0f, 1.0f);
            float angle = (float)Math.Acos(startEndDot);
            // The probe uses RotateVector2's angle convention, so the sign of rotationDirection is
            // read in that convention.
            if (MathHelper.Clamp(Vector2.Dot(RotateVector2(startNormalized, rotationDirection * HalfDegree), endNormalized), -1.0f, 1.0f)
                    > startEndDot)
            {
                angle = MathHelper.TwoPi - angle;
            }
            return angle;
        }

        /// <summary>
        /// True if turning start by rotation would reach or pass end. The check passes when the
        /// directed angle to end is within |rotation|, or when the start turned by rotation is
        /// closer to end than before.
        /// </summary>
        public static bool RotatedPassed(Vector2 start, Vector2 end, float rotation)
        {
            int rotationDirection = Math.Sign(rotation);
            float angle = GetDirectionalAngleBetweenPoints(start, end, rotationDirection);
            if (angle <= Math.Abs(rotation))
            {
                return true;
            }
            // After rotating, a smaller directed angle means the rotation closed the gap without
            // going past end.
            return GetDirectionalAngleBetweenPoints(RotateVector2(start, rotation), end, rotationDirection) < angle;
        }

        /// <summary>
        /// Mean of the vertices; this is not the area centroid of a polygon. An empty array divides
        /// 0 by 0 and gives NaN.
        /// </summary>
        public static Vector2 Centroid(params Vector2[] points)
        {
            Vector2 centroid = new Vector2();
            for (int i = 0; i < points.Length; i++)
            {
                centroid.X = centroid.X + points[i].X;
                centroid.Y = centroid.Y + points[i].Y;
            }
            centroid.X = centroid.X / points.Length;
            centroid.Y = centroid.Y / points.Length;
            return centroid;
        }
        /// <summary>
        /// List version of the vertex mean, with the same NaN result for an empty list.
        /// </summary>
        public static Vector2 Centroid(List<Vector2> points)
        {
            Vector2 centroid = new Vector2();
            for (int i = 0; i < points.Count; i++)
            {
                centroid.X = centroid.X + points[i].X;
                centroid.Y = centroid.Y + points[i].Y;
            }
            centroid.X = centroid.X / points.Count;
            centroid.Y = centroid.Y / points.Count;
            return centroid;
        }

        /// <summary>
        /// Walks around the convex hull like gift wrapping. It starts at the point farthest from
        /// the centroid, which must be on the hull. At each vertex it looks at the points on one
        /// side of the line toward the centroid and steps to the one whose direction points most
        /// away from the centroid. It stops on returning to the start, and the result lists the
        /// hull vertices in walk order.
        /// </summary>
        public static List<Vector2> GetConvexHullPoints(params Vector2[] points)
        {
            List<Vector2> result = new List<Vector2>();
            Vector2 centroid = MathUtil.Centroid(points);
            float maxDistanceSquared = float.MinValue;

            int startIndex = 0;
            Vector2 diff;

            // Any point at the largest distance from the centroid is an extreme point, so the walk
            // starts on the hull.
            for (int i = 0; i < points.Length; i++)
            {
                diff.X = points[i].X - centroid.X;
                diff.Y = points[i].Y - centroid.Y;
                float distanceSquared = diff.X * diff.X + diff.Y * diff.Y;
                if (distanceSquared > maxDistanceSquared)
                {
                    maxDistanceSquared = distanceSquared;
                    startIndex = i;                    
                }
            }

            int currentIndex = startIndex;
            int ignoreIndex = -1;
            Vector2 normalizedDirectionWhileIgnoring;
            normalizedDirectionWhileIgnoring = new Vector2();
            Vector2 normalizedDirectionToPoint;
            normalizedDirectionToPoint = new Vector2();
            do
            {
                result.Add(points[currentIndex]);
                Vector2 vertex = points[currentIndex];
                // diff is the unit direction toward the centroid, and its perpendicular picks
                // which side is searched, which fixes the winding.
                diff.X = centroid.X - vertex.X;
                diff.Y = centroid.Y - vertex.Y;
                float length = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                diff.X = diff.X / length;
                diff.Y = diff.Y / length;
                normalizedDirectionWhileIgnoring.X = -diff.Y;
                normalizedDirectionWhileIgnoring.Y = diff.X;
                float minimumDot = float.MaxValue;

                for (int i = 0; i < points.Length; i++)
                {
                    if (i != currentIndex)
                    {
                        normalizedDirectionToPoint.X = points[i].X - vertex.X;
                        normalizedDirectionToPoint.Y = points[i].Y - vertex.Y;
                        //Dot the vector going to a point from the current vertex. Don't select the current vertex in the dot product check
                        float currentDot = normalizedDirectionToPoint.X * normalizedDirectionWhileIgnoring.X + normalizedDirectionToPoint.Y * normalizedDirectionWhileIgnoring.Y;
                        // Only points on the non-negative side of that perpendicular are
                        // candidates.
                        if (currentDot >= 0)
                        {
                            length = (float)Math.Sqrt(normalizedDirectionToPoint.X * normalizedDirectionToPoint.X + normalizedDirectionToPoint.Y * normalizedDirectionToPoint.Y);
                            normalizedDirectionToPoint.X = normalizedDirectionToPoint.X / length;
                            normalizedDirectionToPoint.Y = normalizedDirectionToPoint.Y / length;
                            currentDot = normalizedDirectionToPoint.X * diff.X + normalizedDirectionToPoint.Y * diff.Y;
                            // The smallest cosine with the direction toward the centroid belongs
                            // to the candidate whose edge hugs the outside, making it the next
                            // hull vertex.
                            if (currentDot < minimumDot)
                            {
                                ignoreIndex = i;
                                minimumDot = currentDot;
                            }
                        }
                    }
                }
                // The chosen point becomes the next vertex. The loop ends when it comes back to
                // startIndex.
                currentIndex = ignoreIndex;
            } 
            while (currentIndex != startIndex);
            return result;
        }

        /// <summary>
        /// Minimum-area bounding rectangle of a convex hull. It tries each hull edge as an axis,
        /// measures the points' extent along the edge and their farthest distance from it, and
        /// keeps the smallest rectangle. It returns the RectangleRay form: the start-center
        /// position, unit direction, length, and a half-width made positive at the end.
        /// </summary>
        public static RectangleRay GetMinAreaRectOfConvexHull(List<Vector2> points)
        {
            //Optimized from no swap min area rect
            RectangleRay bRect = new RectangleRay();
            float minArea = float.MaxValue;
            float area, W, H, d, n, height, maxn, mind, maxd;
            // j trails i, so each pass uses the edge from points[j] to points[i], starting with
            // the closing edge.
            int j = points.Count - 1;
            Vector2 vertex, diff, normDir;

            Vector2 vec;
            vec = new Vector2();

            Vector2 distVec;
            distVec = new Vector2();

            for (int i = 0; i < points.Count; i++)
            {
                //Edge0
                vertex = points[j];
                diff.X = points[i].X - vertex.X;
                diff.Y = points[i].Y - vertex.Y;
                float len = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                diff.X = diff.X / len;
                diff.Y = diff.Y / len;
                // normDir is the edge direction rotated by 90 degrees. Distances along it are
                // signed, and height keeps the sign of the farthest point.
                normDir.X = diff.Y;
                normDir.Y = -diff.X;

                mind = float.MaxValue;
                maxd = float.MinValue;
                height = float.MinValue;
                maxn = float.MinValue;

                for (int k = 0; k < points.Count; k++)
                {
                    // points[j], the edge's own start, is skipped; it would project to 0 along
                    // both axes.
                    if (k != j)
                    {
                        distVec.X = points[k].X - vertex.X;
                        distVec.Y = points[k].Y - vertex.Y;
                        d = diff.X * distVec.X + diff.Y * distVec.Y;
                        n = normDir.X * distVec.X + normDir.Y * distVec.Y;
                        float nSquared = n * n;
                        if (d < mind)
                        {
                            mind = d;
                        }
                        if (d > maxd)
                        {
                            maxd = d;
                        }
                        if (nSquared > maxn)
                        {
                            height = n;
                            maxn = nSquared;
                        }
                    }
                }
                // W is the extent along the edge. Squaring W·H makes the comparison ignore the
                // sign of the height.
                W = maxd - mind;
                H = height;
                area = W * H;
                area *= area;

                if (area < minArea)
                {
                    height = height * 0.5f;
                    // The position is the midpoint of the rectangle's starting short side: the
                    // lowest projection along the edge plus half the signed height off it.
                    // Example: for a 2×2 square with an edge along X, this gives length 2 and a
                    // half-width of 1.
                    vec.X = vertex.X + mind * diff.X + height * normDir.X;
                    vec.Y = vertex.Y + mind * diff.Y + height * normDir.Y;
                    bRect.Position = vec;

                    bRect.Direction = diff;
                    bRect.Length = W;
                    bRect.Width = height;
                    minArea = area;
                }

                j = i;
            }
            // The stored half-width may carry the height's sign, so it is made positive only after
            // the best edge is chosen.
            bRect.Width = Math.Abs(bRect.Width);

            return bRect;
        }

        /// <summary>
        /// Enclosing circle centered at the middle of the rectangle, with a radius that reaches the
        /// farthest point. It always covers the points but may be larger than the smallest
        /// enclosing circle.
        /// </summary>
        public static Circle GetMinAreaCircle(RectangleRay minAreaRect, List<Vector2> points)
        {
            Vector2 center;
            float halfLength = minAreaRect.Length * 0.5f;
            center.X = minAreaRect.Position.X + minAreaRect.Direction.X * halfLength;
            center.Y = minAreaRect.Position.Y + minAreaRect.Direction.Y * halfLength;
            Vector2 diff;
            diff = new Vector2();
            float maxDist;
            // minDist holds the largest squared distance so far. It starts at Epsilon, so the
            // radius is at least sqrt(Epsilon).
            float minDist = Epsilon;

            for (int i = 0; i < points.Count; i++)
            {
                diff.X = points[i].X - center.X;
                diff.Y = points[i].Y - center.Y;
                maxDist = diff.X * diff.X + diff.Y * diff.Y;
                if (maxDist > minDist)
                {
                    minDist = maxDist;
                }
            }            
            return new Circle(center, (float)Math.Sqrt(minDist));
        }

        /// <summary>
        /// Enclosing circle centered at the vertex mean, with a radius that reaches the farthest
        /// point; it has the same Epsilon floor as the other overload.
        /// </summary>
        public static Circle GetMinAreaCircle(List<Vector2> points)
        {
            Vector2 center = Centroid(points);
            Vector2 diff;
            diff = new Vector2();
            float maxDist;
            float minDist = Epsilon;

            for (int i = 0; i < points.Count; i++)
            {
                diff.X = points[i].X - center.X;
                diff.Y = points[i].Y - center.Y;
                maxDist = diff.X * diff.X + diff.Y * diff.Y;
                if (maxDist > minDist)
                {
                    minDist = maxDist;
                }
            }
            return new Circle(center, (float)Math.Sqrt(minDist));
        }

        /// <summary>
        /// 2d cross vectors
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static bool Parallel(Vector2 u, Vector2 v)
        {
            // True only when the 2D cross product is exactly zero; there is no tolerance, so
            // nearly parallel vectors return false.
            return u.Y * v.X - u.X * v.Y == 0;
        }

        /// <summary>
        /// Plane version: lifts the point to y = 0, clamps it in 3D, and returns the clamped X and
        /// Z.
        /// </summary>
        public static Vector2 ClampPointInCamera(Vector2 point, Camera camera)
        {
            Vector3 result = ClampPointInCamera(new Vector3(point.X, 0, point.Y), camera);
            return new Vector2(result.X, result.Z);
        }

        /// <summary>
        /// Actually WORKS with orthographic projection!!!
        /// </summary>
        /// <param name="point"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static Vector3 ClampPointInCamera(Vector3 point, Camera camera)
        {
            //https://stackoverflow.com/questions/52271468/clamp-3d-point-into-orthographic-camera-frustum
            Vector4 p4 = new Vector4(point, 1.0f);

            Vector4 cp;
            // Moves the point into clip space through ViewProjection and divides by W, giving
            // normalized device coordinates.
            Vector4.Transform(ref p4, ref camera.ViewProjection, out cp);

            // normalize w
            cp.X = cp.X / cp.W;
            cp.Y = cp.Y / cp.W;
            cp.Z = cp.Z / cp.W;

            // clamp
            cp.X = MathHelper.Clamp(cp.X, -1, 1);
            cp.Y = MathHelper.Clamp(cp.Y, -1, 1);
            cp.Z = MathHelper.Clamp(cp.Z, -1, 1);
            // Each normalized device coordinate is limited to [-1, 1], and W is reset to 1, so the
            // inverse transform below maps the clamped point back to a point in the view volume.
            cp.W = 1;

            // return to camera coordinate system          
            Vector4.Transform(ref cp, ref camera.InverseViewProjection, out p4);

            // normalize w
            p4.X = p4.X / p4.W;
            // A second perspective divide is needed because the inverse ViewProjection produces a
            // homogeneous point.
            p4.Y = p4.Y / p4.W;
            p4.Z = p4.Z / p4.W;

            return new Vector3(p4.X, p4.Y, p4.Z);
        }

        /// <summary>
        /// Game-plane rectangle that the camera sees, taken from its position, field of view and
        /// aspect ratio.
        /// </summary>
        public static RectangleF GetCameraGamePlaneIntersect(Camera camera)
        {
            return GetCameraGamePlaneIntersect(camera.Position, camera.FieldOfView, camera.AspectRatio);
        }

        /// <summary>
        /// WORKS!!!
        /// </summary>
        /// <param name="cameraPosition"></param>
        /// <param name="fieldOfView"></param>
        /// <param name="aspectRatio"></param>
        /// <returns></returns>
        public static RectangleF GetCameraGamePlaneIntersect(Vector3 cameraPosition, float fieldOfView, float aspectRatio)
        {
            RectangleF rect = new RectangleF();
            // For a camera looking straight down from height Y, the half-height on the plane is
            // Y·tan(fov / 2), and the half-width is that times the aspect ratio. Example: Y = 10,
            // a 90-degree field of view and aspect ratio 1.5 give a 30×20 rectangle.
            float terminationLength = cameraPosition.Y * (float)Math.Tan(fieldOfView * 0.5f);
            float terminationWidth = terminationLength * aspectRatio;
            float terminationHeight = terminationLength;
            // Position is the top-left corner, with the smallest X and the largest Z as the
            // rectangle's top, matching RectangleF's Top-above-Bottom layout.
            rect.Position.X = cameraPosition.X - terminationWidth;
            rect.Position.Y = cameraPosition.Z + terminationHeight;
            rect.Size.X = terminationWidth + terminationWidth;
            rect.Size.Y = terminationHeight + terminationHeight;
            return rect;
        }

        /// <summary>
        /// WORKS!!!
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="scaleFactor"></param>
        /// <returns></returns>
        public static System.Drawing.Rectangle ScaleRectFromCenter(System.Drawing.Rectangle rect, float scaleFactor)
        {
            // Scales a System.Drawing.Rectangle about its rounded center, rounding each result
            // with +0.5 and truncation. Example: (0, 0, 10, 10) scaled by 0.5 has center (5, 5),
            // giving location (3, 3) and size 5×5.
            System.Drawing.Rectangle scaledRect = new System.Drawing.Rectangle();
            Vector2 ogCenter = new Vector2((rect.Left + rect.Right) * 0.5f, (rect.Bottom + rect.Top) * 0.5f);
            // The center is rounded to whole pixels first, so the scaled rectangle stays on the
            // same pixel grid.
            ogCenter.X = (int)(ogCenter.X + 0.5f);
            ogCenter.Y = (int)(ogCenter.Y + 0.5f);
            Vector2 pos;
            pos.X = ogCenter.X - scaleFactor * rect.Size.Width * 0.5f;
            pos.Y = ogCenter.Y - scaleFactor * rect.Size.Height * 0.5f;
            scaledRect.Location = new System.Drawing.Point((int)(pos.X + 0.5f), (int)(pos.Y + 0.5f));
            // The size is scaled from the original width and height, not taken from the rounded
            // corners.
            scaledRect.Size = new System.Drawing.Size((int)(rect.Width * scaleFactor + 0.5f), (int)(rect.Height * scaleFactor + 0.5f));
            return scaledRect;
        }

        /// <summary>
        /// A random point on a random edge of the rectangle, pushed outward from that edge by
        /// offset. The edge and the position along it both come from ClientManager.Rand.
        /// </summary>
        public static Vector2 GetPointOnRectEdge(RectangleF b, float offset)
        {
            Vector2 dir;
            // Next(4) yields 0 to 3. The default label shares case 0 so every path assigns b1, b2
            // and dir.
            int rand = Gameplay.ClientManager.Rand.Next(4);
            Vector2 b1, b2;
            switch (rand)
            {
                default:
                case 0:
                    b1 = b.TopLeft;
                    b2 = b.TopRight;
                    dir = new Vector2(0.0f, 1.0f);
                    break;
                case 1:
                    b1 = b.BottomLeft;
                    b2 = b.BottomRight;
                    dir = new Vector2(0.0f, -1.0f);
                    break;
                case 2:
                    b1 = b.TopLeft;
                    b2 = b.BottomLeft;
                    dir = new Vector2(-1.0f, 0.0f);
                    break;
                case 3:
                    b1 = b.TopRight;
                    b2 = b.BottomRight;
                    dir = new Vector2(1.0f, 0.0f);
                    break;
            }

            Vector2 ptOnB;
            ptOnB = new Vector2();

            float lerpAmount = (float)Gameplay.ClientManager.Rand.NextDouble();
            ptOnB.X = MathHelper.Lerp(b1.X, b2.X, lerpAmount);
            ptOnB.Y = MathHelper.Lerp(b1.Y, b2.Y, lerpAmount);

            // dir is the outward normal of the chosen edge: +Y for the top, since Top has the
            // larger Y, and -Y for the bottom, -X for the left and +X for the right.
            ptOnB = ptOnB + dir * offset;
            return ptOnB;
        }

        #region Bounding Box Extension Methods
        /// <summary>
        /// Rotate a bounding box by rotation amounts
        /// </summary>
        /// <param name="box"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static BoundingBox Rotate(this BoundingBox box, float x, float y, float z)
        {
            // Rotates the box's eight corners about the origin, not the box's center, and rebuilds
            // an axis-aligned box around them, so any rotation other than a multiple of 90 degrees
            // enlarges the box.
            Vector3[] corners = box.GetCorners();
            // Row-vector matrices apply from left to right, so the X rotation happens first, then
            // Y, then Z.
            Matrix rotation = Matrix.CreateRotationX(x) * Matrix.CreateRotationY(y) * Matrix.CreateRotationZ(z);
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = Vector3.Transform(corners[i], rotation);
            }
            box = BoundingBox.CreateFromPoints(corners);

            return box;
        }

        /// <summary>
        /// Scale a bounding box by an amount
        /// </summary>
        /// <param name="box"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static BoundingBox Scale(this BoundingBox box, float scale)
        {
            // Scales Min and Max about the origin, so a box away from the origin also moves.
            return new BoundingBox(box.Min * scale, box.Max * scale);
        }

        /// <summary>
        /// Translate a bounding box by a 3D vector
        /// </summary>
        /// <param name="box"></param>
        /// <param name="translation"></param>
        /// <returns></returns>
        public static BoundingBox Translate(this BoundingBox box, Vector3 translation)
        {
            // Shifts both corners by the same vector, keeping the box's size.
            return new BoundingBox(box.Min + translation, box.Max + translation);
        }
        #endregion
        #region Cull Volume Processing
        /// <summary>
        /// Updates the position of the bounding box to (position, scale, and rotation transformations)
        /// </summary>
        /// <param name="position"></param>
        /// <param name="scale"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public static void CreateCullVolumes(Vector3 position, float scale, float rotation, BoundingSphere originalSphere, BoundingBox originalBox,
                                                         out BoundingSphere cullSphere, out BoundingBox cullBox)
        {
            // The box is rotated about Y, scaled, and then translated. Each step works about the
            // origin, so this order keeps the model's local origin fixed until the final move.
            cullBox = originalBox;
            cullBox = cullBox.Rotate(0, rotation, 0);
            cullBox = cullBox.Scale(scale);
            cullBox = cullBox.Translate(position);

            cullSphere = originalSphere;
            // The sphere goes through the same transform in the same order. Its radius only
            // scales, because a uniform scale and a rotation do not change a sphere's shape.
            cullSphere.Center *= scale;
            cullSphere.Center = Vector3.Transform(cullSphere.Center, Matrix.CreateRotationY(rotation));
            cullSphere.Center += position;
            cullSphere.Radius *= scale;
        }

        /// <summary>
        /// Returns 1 when both the sphere and the box touch the frustum, otherwise 0.
        /// </summary>
        public static int Visible(BoundingFrustum frustum, ref BoundingBox box, ref BoundingSphere sphere)
        {
            // && short-circuits, so the cheaper sphere test can skip the box test.
            if (frustum.Contains(sphere) != ContainmentType.Disjoint
                && frustum.Contains(box) != ContainmentType.Disjoint)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Clamps a scissor rectangle's origin into the viewport and shrinks its size so it cannot
        /// run past the right or bottom edge.
        /// </summary>
        public static Rectangle ClampScissorRect(Rectangle rect)
        {
            int x = (int)MathHelper.Clamp(rect.X, 0, Gameplay.ClientManager.Device.Viewport.Width);
            int y = (int)MathHelper.Clamp(rect.Y, 0, Gameplay.ClientManager.Device.Viewport.Height);
            // The size is cut to the space left after the clamped origin. A negative origin moved
            // to 0 keeps its original width.
            int width = (int)Math.Min(Gameplay.ClientManager.Device.Viewport.Width - x, rect.Width);
            int height = (int)Math.Min(Gameplay.ClientManager.Device.Viewport.Height - y, rect.Height);
            return new Rectangle((int)x, (int)y, (int)width, (int)height);
        }
        #endregion

        /// <summary>
        /// (4/3)πr³ using the precomputed FourThirdsPi.
        /// </summary>
        public static float SphereVolume(float radius)
        {
            return FourThirdsPi * radius * radius * radius;
        }

        /// <summary>
        /// 4πr² using the precomputed FourPi.
        /// </summary>
        public static float SphereSurfaceArea(float radius)
        {
            return FourPi * radius * radius;
        }

        /// <summary>
        /// coneAngle·length², the area of a flat circular sector of radius length whose full angle
        /// is 2·coneAngle.
        /// </summary>
        public static float ConeSurfaceArea(float length, float coneAngle)
        {
            return coneAngle * length * length;
        }

        /// <summary>
        /// Seconds for an exponential ease to shrink a gap from easeDistance to distanceDelta. The
        /// gap falls by e^(-stiffness) each frame, so the frame count is -ln(delta / distance) /
        /// stiffness, converted at 60 frames per second. Example: stiffness 0.1, distance 100 and
        /// delta 1 give about 46 frames, or 0.77 s.
        /// </summary>
        public static float CalculateTimeInSecondsForEaseComplete(float easeStiffness, float easeDistance, float distanceDelta)
        {
            distanceDelta = Math.Min(easeDistance, distanceDelta);
            // delta is capped at distance so the log is at most 0 and the time is not negative; a
            // delta of 0 gives ln(0), an infinite time.
            return (float)(1.0f / -easeStiffness * Math.Log(distanceDelta / easeDistance)) * OneOver60;
        }

        /// <summary>
        /// The starting gap that an ease of this stiffness shrinks to distanceDelta in
        /// easeTimeInSeconds: distanceDelta·e^(stiffness·60·t).
        /// </summary>
        public static float CalculateDistanceForEaseToCompleteInGivenTime(float easeStiffness, float easeTimeInSeconds, float distanceDelta)
        {
            return distanceDelta * (float)Math.Pow(Math.E, easeStiffness * easeTimeInSeconds * 60.0f);
        }

        /// <summary>
        /// Runs the time calculation and then its inverse. Working it through gives max(|distance|
        /// + Epsilon, distanceDelta), apart from float rounding, because the capped delta cancels
        /// the exponential.
        /// </summary>
        public static float CalculateDistanceForEaseToCompleteInGivenTime2(float easeStiffness, float distance, float distanceDelta)
        {
            return distanceDelta * (float)Math.Pow(Math.E, easeStiffness * CalculateTimeInSecondsForEaseComplete(easeStiffness, Math.Abs(distance) + Epsilon, distanceDelta) * 60.0f);
        }

        /// <summary>
        /// Stiffness for an ease to shrink easeDistance to distanceDelta in easeTimeInSeconds:
        /// -ln(delta / distance) / (60·t). Example: 1 second from 100 to 1 gives ln(100) / 60,
        /// about 0.0768.
        /// </summary>
        public static float CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(float easeTimeInSeconds, float easeDistance, float distanceDelta)
        {
            easeTimeInSeconds = Math.Max(Epsilon, easeTimeInSeconds);
            easeDistance = Math.Max(Epsilon, easeDistance);
            distanceDelta = Math.Max(Epsilon, distanceDelta);
            // All inputs are floored at Epsilon to avoid ln(0) and division by zero, and delta is
            // capped at distance so the result stays non-negative.
            distanceDelta = Math.Min(easeDistance, distanceDelta);
            return (1.0f / -(easeTimeInSeconds * 60.0f)) * (float)Math.Log(distanceDelta / easeDistance);
        }

        /// <summary>
        /// Fraction of the gap closed during timeSmooth frames: 1 - e^(-k·timeSmooth). Example: k =
        /// 0.1 gives 0.0952 for one frame and 0.181 for two, matching two one-frame steps, so
        /// easing does not depend on frame rate.
        /// </summary>
        public static float CalculateEaseStiffnessSubjectToTimeSmooth(float easeStiffness, float timeSmooth)
        {
            return 1.0f - (float)Math.Pow(Math.E, -easeStiffness * timeSmooth);
        }

        /// <summary>
        /// Moves value toward desiredValue by a fraction already produced by
        /// CalculateEaseStiffnessSubjectToTimeSmooth.
        /// </summary>
        public static void Ease(ref float value, float desiredValue, float easeStiffnessSubjectToTimeSmooth)
        {
            value = value + (desiredValue - value) * easeStiffnessSubjectToTimeSmooth;
        }
        /// <summary>
        /// Computes the frame-rate-independent fraction from the stiffness and timeSmooth, then
        /// eases by it.
        /// </summary>
        public static void Ease(ref float value, float desiredValue, float easeStiffness, float timeSmooth)
        {
            value = value + (desiredValue - value) * CalculateEaseStiffnessSubjectToTimeSmooth(easeStiffness, timeSmooth);
        }

        /// <summary>
        /// Per-frame friction scaled to timeSmooth frames: friction^timeSmooth. Example: 0.9 over
        /// two frames gives 0.81.
        /// </summary>
        public static float FrictionSubjectToTimeSmooth(float friction, float timeSmooth)
        {
            return (float)Math.Pow(friction, timeSmooth);
        }

        /// <summary>
        /// Distance covered while speed decays from initialSpeed to targetSpeed under per-frame
        /// friction: the integral of v0·f^n, which is (target - v0) / ln f. Example: 10 to 0 with f
        /// = 0.9 gives about 94.9.
        /// </summary>
        public static float FrictionDistanceTraveled(float initialSpeed, float friction, float targetSpeed)
        {
            targetSpeed = Math.Min(targetSpeed, initialSpeed);
            return (1.0f / (float)Math.Log(friction)) * (targetSpeed - initialSpeed);
        }

        /// <summary>
        /// Frames for the speed to fall from initialSpeed to targetSpeed: log base friction of
        /// target / initial. Example: 10 to 5 with 0.9 gives about 6.58.
        /// </summary>
        public static float FrictionTimeToTargetVelocity(float initialSpeed, float friction, float targetSpeed)
        {
            targetSpeed = Math.Min(targetSpeed, initialSpeed);
            return (float)Math.Log(targetSpeed / initialSpeed, friction);
        }

        /// <summary>
        /// Average speed during the decay: distance divided by time. Friction cancels out, leaving
        /// the logarithmic mean (target - v0) / ln(target / v0).
        /// </summary>
        public static float FrictionAverageVelocity(float initialSpeed, float targetSpeed)
        {
            // The target is kept just below the initial speed so that equal speeds do not produce
            // 0 / 0.
            targetSpeed = Math.Min(targetSpeed, initialSpeed - Epsilon);
            return (targetSpeed - initialSpeed) / (float)Math.Log(targetSpeed / initialSpeed);
        }

        /// <summary>
        /// friction^(1/mass), so lighter bodies (a larger reciprocal) keep less speed each frame.
        /// Negative friction is treated as 0.
        /// </summary>
        public static float FrictionBasedOnMass(float friction, float massReciprocal)
        {
            return (float)Math.Pow(friction >= 0 ? friction : 0, massReciprocal);
        }

        public static void FrictionSmart(Vector2 aPos, Vector2 aVel, float aRad, Vector2 bPos, Vector2 bVel, float bRad, out float bFriction)
        {
            /*
             * ---When ball velocities are subtracted, friction of master more and more matches to friction of slaves as they pass by each other---
             * Take a unit vector from A to B which also takes into account A's movement, dotting it to B's velocity and A's velocity
             * The unit vector (added to A's position) gives A's intended direction of movement for the current frame, dotting B's movement to this direction gives
             * ((higher magnitude) ? (higher friction) : (lower friction)), so high positive values will mean friction is 100%...
             */
            Vector2 diff;
            // Measures from B to where A will be after one step of its velocity.
            diff.X = aPos.X + aVel.X - bPos.X;
            diff.Y = aPos.Y + aVel.Y - bPos.Y;
            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + Epsilon;
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            Vector2 relVel;
            relVel.X = bVel.X - aVel.X;
            relVel.Y = bVel.Y - aVel.Y;
            float dot = relVel.X * diff.X + relVel.Y * diff.Y;
            float radius = aRad + bRad;
            //Control the falling of bFriction clamped to 1, using aRad + bRad as input param
            float x1 = (float)Math.Pow(MathHelper.Clamp((dist - radius) * 0.001f, 0.0f, 1.0f), 0.25);
            // x1 rises from 0 at contact to 1 at 1000 units past the radius sum, with a
            // fourth-root curve; for example, a gap of 16 gives about 0.356. x2 reduces friction
            // when B closes on A's next position, and does so more strongly the nearer they are.
            float x2 = (1.0f - MathHelper.Clamp(dot * (1 - x1) * 0.275f, 0.0f, 1.0f));
            // The result is kept in [0.0075, 1], so B never loses all of its speed.
            bFriction = MathHelper.Clamp(x1 * x2, 0.0075f, 1.0f);
        }

        /// <summary>
        /// Change in velocity along the line toward sPos over timeSmooth frames, for motion
        /// following x'' = ν²x with ν = sqrt(k / m). The new velocity is v0·cosh(νt) +
        /// x0·ν·sinh(νt), where x0 is the distance minus springOffsetDistance. Example: v0 = 0, x0
        /// = 1, ν = 1 and t = 1 give sinh(1), about 1.175.
        /// </summary>
        public static Vector2 GetSpringVelocityDelta(Vector2 tPos, Vector2 tVel, Vector2 sPos, float springOffsetDistance, float springConstant, float tMassReciprocal, 
                                                     float timeSmooth, out float totalAcceleration, out float totalDistance)
        {
            Vector2 dV;
                //Vector direction (or gradient) of spring target vector to current spring position...
                Vector2 diff;
                diff.X = sPos.X - tPos.X;
                diff.Y = sPos.Y - tPos.Y;
                float mag = Math.Max((float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y), Epsilon);
                //Normalize vector
                totalDistance = mag;
                diff.X = diff.X / mag;
                diff.Y = diff.Y / mag;
                //Project velocity onto spring distance direction
                float initialVelocityAndDirectionDepedentSpringOffset = tVel.X * diff.X + tVel.Y * diff.Y;
                // Only the displacement past the rest offset drives the spring.
                mag = mag - springOffsetDistance;
                springConstant = springConstant * tMassReciprocal;
                //Calculate positon for all values of time
                float nu = (float)Math.Sqrt(springConstant); // distanceFromSpringMultiplierPerTime
                // x0·ν is the spring's velocity term in the closed form below.
                float distanceMultFromSpring = mag * nu;
                // e^(νt) is computed once. The formula uses it and its reciprocal to form cosh and
                // sinh without calling separate hyperbolic functions.
                float e = (float)Math.Pow(Math.E, nu * timeSmooth);
                //Apply equation
                totalAcceleration = ((initialVelocityAndDirectionDepedentSpringOffset + distanceMultFromSpring) * e -
                    (distanceMultFromSpring - initialVelocityAndDirectionDepedentSpringOffset) / e) * 0.5f - initialVelocityAndDirectionDepedentSpringOffset;

                //Multiply every coordinate by this distance along the same directional vector
                dV.X = diff.X * totalAcceleration;
                // The scalar change is applied along the unit direction toward sPos. totalDistance
                // reports the distance before the offset was removed.
                dV.Y = diff.Y * totalAcceleration;

            return dV;
        }

        /// <summary>
        /// numPoints points evenly spaced around a circle, starting directly at +Y from the center.
        /// Each step turns the previous point by 2π / numPoints, and windOrder's sign sets the
        /// direction. Example: four points with windOrder 1 go (0, r), (-r, 0), (0, -r), (r, 0).
        /// </summary>
        public static Vector2[] CreatePointsOnCircle(Vector2 position, float radius, int numPoints, int windOrder = 1)
        {
            Vector2[] points = new Vector2[numPoints];
            Vector2 start;
            start = new Vector2(0.0f, radius);
            float angle = MathHelper.TwoPi / numPoints;
            float cosAngle = (float)Math.Cos(angle);
            // Multiplying the sine by windOrder flips the turn direction with a single number.
            float sinAngle = (float)Math.Sin(angle) * windOrder;

            for (int i = 0; i < numPoints; ++i)
            {
                points[i] = position + start;
                start = RotateVector2(start, cosAngle, sinAngle);
            }
            return points;
        }

        /// <summary>
        /// numPoints points from s to e inclusive, spaced evenly by i / (numPoints - 1).
        /// </summary>
        public static Vector2[] CreatePointsOnLine(Vector2 s, Vector2 e, int numPoints)
        {
            Vector2[] points = new Vector2[numPoints];
            for (int i = 0; i < numPoints; ++i)
            {
                // With this divisor, index 0 lands on s and the last index on e.
                float lerp = (float)i / (numPoints - 1);
                points[i] = Vector2.Lerp(s, e, lerp);
            }
            return points;
        }

        /// <summary>
        /// Builds the A* graph for a polygon. Vertices that fail PolyVertexIsInterior become
        /// candidates, every candidate pair passing ValidVertexPathNodePair is linked, and one
        /// PathNode is made per vertex that has at least one link. Vertices with no valid pair get
        /// no node.
        /// </summary>
        public static List<PathNode> CreatePolyPathNodes(params Vector2[] verts)
        {
            Dictionary<int, List<int>> idToPathOptions = new Dictionary<int, List<int>>();
            List<int> validIndices;
            validIndices = new List<int>();
            int i;
            // Filters vertices by nudging each along its corner normal and checking whether it
            // lands inside the polygon.
            for (i = 0; i < verts.Length; ++i)
            {
                if (PolyVertexIsInterior(i, verts) == false)
                {
                    validIndices.Add(i);
                }
            }

            int thisID, thatID;
            // Each unordered pair is tested once (it2 starts after it1), and the link is stored
            // only in thisID's list.
            for (int it1 = 0; it1 < validIndices.Count - 1; ++it1)
            {
                thisID = validIndices[it1];
                for (int it2 = it1 + 1; it2 < validIndices.Count; ++it2)
                {
                    thatID = validIndices[it2];
                    if (ValidVertexPathNodePair(thisID, thatID, verts))
                    {
                        if (idToPathOptions.ContainsKey(thisID) == false)
                        {
                            idToPathOptions.Add(thisID, new List<int>());
                        }
                        if (idToPathOptions.ContainsKey(thatID) == false)
                        {
                            idToPathOptions.Add(thatID, new List<int>());
                        }
                        idToPathOptions[thisID].Add(thatID);
                    }
                }
            }

            Dictionary<int, PathNode> pathNodeMap;
            pathNodeMap = new Dictionary<int, PathNode>();
            Vector2 norm;
            PathNode newNode;
            // Nodes are built before links so every link target already exists. Each node records
            // its position, corner normal, vertex index, and the vectors to its previous and next
            // vertices.
            foreach (int id in idToPathOptions.Keys)
            {
                norm = MathUtil.GetVertexNormal(id, verts);
                newNode = new PathNode(verts[id], norm, id, GetRelativeVertexPosition(id, -1, verts), GetRelativeVertexPosition(id, 1, verts));
                pathNodeMap.Add(id, newNode);
            }
            // Adds each stored link through PathNode.AddLink.
            foreach (int id in idToPathOptions.Keys)
            {
                for (i = 0; i < idToPathOptions[id].Count; ++i)
                {
                    pathNodeMap[id].AddLink(pathNodeMap[idToPathOptions[id][i]]);
                }
            }
            return pathNodeMap.Values.ToList();
        }

        /// <summary>
        /// A* from startPos to endPos over the node graph. Temporary start and end nodes are linked
        /// into pathNodes for this search and removed afterward, leaving the graph as it was. It
        /// returns the shared static ShortestPath list, so a caller keeping a path must copy it
        /// before the next call.
        /// </summary>
        public static List<PathNode> FindPath(Vector2 startPos, Vector2 endPos, List<PathNode> pathNodes, params Vector2[] verts)
        {
            // startNode is appended before endNode, so when endNode is appended, startNode is
            // already in the list and a direct start-to-end link is tested as well.
            PathNode startNode = AppendNewNodeToPath(pathNodes, startPos, verts);
            PathNode endNode = AppendNewNodeToPath(pathNodes, endPos, verts);
            Vector2 dist;
            // Resets every node's costs and parent. H is the straight-line distance to endPos.
            for (int i = 0; i < pathNodes.Count; ++i)
            {
                PathNode node = pathNodes[i];

                dist.X = endPos.X - node.Position.X;
                dist.Y = endPos.Y - node.Position.Y;
                node.G = 0.0f;
                node.H = (float)Math.Sqrt(dist.X * dist.X + dist.Y * dist.Y);

                node.Parent = null;
            }

            // Only the start seeds the open list; ClosedList begins empty because the last call
            // cleared it.
            OpenList.Add(startNode);
            PathNode currentNode = null;
            PathNode n = null;
            while (OpenList.Count > 0)
            {
                float f;
                // The node with the lowest F is found with a linear scan, so each step costs time
                // in proportion to the open list's size.
                float smallestMagnitude = float.MaxValue;
                for (int i = 0; i < OpenList.Count; ++i)
                {
                    f = OpenList[i].F;
                    if (f < smallestMagnitude)
                    {
                        smallestMagnitude = f;
                        currentNode = OpenList[i];

                    }
                }

                // The search stops as soon as the end node becomes the cheapest open node.
                if (currentNode == endNode)
                {
                    break;
                }
                // List.Remove and Contains scan linearly, which is acceptable only for small
                // graphs.
                OpenList.Remove(currentNode);
                ClosedList.Add(currentNode);

                //Explore AdjacentPathNodes
                for (int i = 0; i < currentNode.Links.Count; ++i)
                {
                    n = currentNode.Links[i];

                    //Ignore the current node if it is on the closed list
                    if (ClosedList.Contains(n) == false)
                    {
                        //See if current node is in the open list
                        if (OpenList.Contains(n) == false)
                        {
                            // A newly found node takes this node as its parent, with its G being
                            // the parent's G plus the link's stored distance.
                            OpenList.Add(n);
                            n.Parent = currentNode;
                            n.G = currentNode.G + currentNode.LinkDistances[i];
                        }
                        else
                        {
                            //Check if it has a shorter path from path (if uses this path, has shorter G cost)
                            float testForShorterPath = currentNode.G + currentNode.LinkDistances[i];
                            // An already-open node is re-parented only when this route gives it a
                            // strictly lower G.
                            if (testForShorterPath < n.G)
                            {
                                n.Parent = currentNode;
                                n.G = testForShorterPath;
                            }
                        }
                    }
                }
            }

            // If the open list empties without reaching the end, endNode is attached to the last
            // node examined, so the path always finishes at endPos even when no connected route
            // exists.
            if (currentNode != endNode && endNode.Parent == null)
            {
                endNode.Parent = currentNode;
            }
            // The parent chain runs from end back to start, so it is pushed onto a stack and
            // popped to put it in order.
            currentNode = endNode;
            while (currentNode != null)
            {
                PathNodeStack.Push(currentNode);
                currentNode = currentNode.Parent;
            }
            // ShortestPath is cleared here, which replaces the contents of any list a previous
            // caller still holds.
            ShortestPath.Clear();
            int size = PathNodeStack.Count;
            while (size > 0)
            {
                ShortestPath.Add(PathNodeStack.Pop());
                --size;
            }

            // Cleanup order matters: the working lists are cleared for the next call, and the
            // temporary nodes are unlinked and removed so pathNodes contains only polygon vertex
            // nodes again.
            OpenList.Clear();
            ClosedList.Clear();
            startNode.RemoveAllLinks();
            endNode.RemoveAllLinks();
            pathNodes.Remove(startNode);
            pathNodes.Remove(endNode);
            return ShortestPath;
        }

        /// <summary>
        /// Creates an unlinked node at pos, with index -1 and zero vectors, and links it from each
        /// existing node whose PathNode.ValidLink accepts pos against the polygon. The new node is
        /// then appended to path.
        /// </summary>
        private static PathNode AppendNewNodeToPath(List<PathNode> path, Vector2 pos, params Vector2[] verts)
        {
            PathNode newNode = new PathNode(pos, Vector2.Zero, -1, Vector2.Zero, Vector2.Zero);
            for (int i = 0; i < path.Count; ++i)
            {
                // Links are added from the existing node to the new one, and the new node sits at
                // the end of the list.
                if (path[i].ValidLink(pos, verts) == true)
                {
                    path[i].AddLink(newNode);
                }
            }
            path.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// This function is only inaccurate for arrow to arrow link determination when both paths or arrow <=> arrow
        /// are touching. Not sure what causes this
        /// </summary>
        /// <param name="aIndex"></param>
        /// <param name="bIndex"></param>
        /// <param name="verts"></param>
        /// <returns></returns>
        private static bool ValidVertexPathNodePair(int aIndex, int bIndex, params Vector2[] verts)
        {
            // Decides whether two polygon vertices may be linked. At each end, the two neighboring
            // edges must not fall on opposite sides of the line between them. The segment must not
            // properly cross any edge. Points sampled along it must not need a push of more than 1
            // unit from BallCenterInPolyCollisionCorrection.
            Vector2 a = verts[aIndex];
            Vector2 b = verts[bIndex];
            Vector2 aToB;
            aToB.X = b.X - a.X;
            aToB.Y = b.Y - a.Y;
            Vector2 aToBPerp;
            aToBPerp.X = aToB.Y;
            aToBPerp.Y = -aToB.X;

            //Ensure ImportantPath is going a side direction at its important point
            Vector2 aRelA = GetRelativeVertexPosition(aIndex, -1, verts);
            Vector2 aRelB = GetRelativeVertexPosition(aIndex, 1, verts);
            // Sums the signs of the two neighboring edges against the line's perpendicular. A sum
            // of 0 means they straddle the line (or both lie on it), and the pair is rejected; a
            // sum of ±1 or ±2 passes.
            int aSides = Math.Sign(aRelA.X * aToBPerp.X + aRelA.Y * aToBPerp.Y) + Math.Sign(aRelB.X * aToBPerp.X + aRelB.Y * aToBPerp.Y);
            // aSides squared is zero only when aSides is zero, so this is the straddle test.
            if (aSides * aSides == 0)
            {
                return false;
            }
            aRelA = GetRelativeVertexPosition(bIndex, -1, verts);
            aRelB = GetRelativeVertexPosition(bIndex, 1, verts);
            aSides = Math.Sign(aRelA.X * aToBPerp.X + aRelA.Y * aToBPerp.Y) + Math.Sign(aRelB.X * aToBPerp.X + aRelB.Y * aToBPerp.Y);
            if (aSides * aSides == 0)
            {
                return false;
            }
            //Ensure Path is not over empty space
            if (RayPolyIntersects(a, b, verts))
            {
                // A proper crossing of any polygon edge rejects the pair; touching at the
                // endpoints does not, since LineSegmentsCross excludes endpoints.
                return false;
            }
            Vector2 diff;
            // Samples along the segment at steps of 0.2, excluding both ends.
            for (float lerp = 0.2f; lerp < 1.0f; lerp += 0.2f)
            {
                diff.X = MathHelper.Lerp(a.X, b.X, lerp);
                diff.Y = MathHelper.Lerp(a.Y, b.Y, lerp);
                // Radius 0 makes the correction move only sampled points that lie inside the
                // polygon. A move of more than 1 unit (squared length over 1) rejects the pair,
                // while points within 1 unit of an edge are tolerated.
                if ((MathUtil.BallCenterInPolyCollisionCorrection(diff, 0, verts) - diff).LengthSquared() > 1.0f)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the vertex 0.001 along its corner normal and reports whether that point lies
        /// inside the polygon.
        /// </summary>
        private static bool PolyVertexIsInterior(int index, params Vector2[] verts)
        {
            Vector2 start = verts[index];
            Vector2 norm = GetVertexNormal(index, verts);
            // A small step keeps the test point near the corner without jumping across a thin
            // polygon section.
            start.X = start.X + norm.X * 0.001f;
            start.Y = start.Y + norm.Y * 0.001f;
            return PointInPoly(start, verts);
        }

        /// <summary>
        /// Returns a vertex which can be up to (verts.Length -1) vertices from currentIndex
        /// </summary>
        /// <param name="currentIndex"></param>
        /// <param name="indexShift"></param>
        /// <param name="verts"></param>
        /// <returns></returns>
        private static Vector2 GetRelativeVertex(int currentIndex, int indexShift, params Vector2[] verts)
        {
            // Returns the vertex indexShift places away from currentIndex, wrapping in both
            // directions. Example: with 5 vertices, index 1 and shift -3 give index 3, and index 1
            // with shift +7 gives (1 + 7) % 5 = 3. A shift of 0 returns the current vertex.
            if (indexShift > 0)
            {
                currentIndex = currentIndex + indexShift;
                currentIndex = currentIndex % verts.Length;
                return verts[currentIndex];
            }
            // A negative shift is made positive and reduced modulo the count, so any size of
            // backward step wraps correctly.
            indexShift = indexShift * -1;
            indexShift = indexShift % verts.Length;
            // Stepping back past index 0 wraps to the end: the remaining steps are counted back
            // from verts.Length.
            if (indexShift > currentIndex)
            {
                indexShift = indexShift - currentIndex;
                currentIndex = verts.Length - indexShift;
                return verts[currentIndex];
            }
            currentIndex = currentIndex - indexShift;
            return verts[currentIndex];
        }

        /// <summary>
        /// Per above, get relative verts and return their difference
        /// </summary>
        /// <param name="currentIndex"></param>
        /// <param name="indexShift"></param>
        /// <param name="verts"></param>
        /// <returns></returns>
        private static Vector2 GetRelativeVertexPosition(int currentIndex, int indexShift, params Vector2[] verts)
        {
            // Vector from the current vertex to the vertex indexShift places away.
            Vector2 current = verts[currentIndex];
            Vector2 other = MathUtil.GetRelativeVertex(currentIndex, indexShift, verts);
            return new Vector2() { X = other.X - current.X, Y = other.Y - current.Y };
        }

        /// <summary>
        /// Corner normal at a vertex: the normalized bisector of the two edge directions, computed
        /// as the sum of the unit vectors from each neighbor toward the vertex. Collinear neighbors
        /// make the sum zero.
        /// </summary>
        private static Vector2 GetVertexNormal(int index, params Vector2[] verts)
        {
            Vector2 a = GetRelativeVertexPosition(index, -1, verts);
            Vector2 b = GetRelativeVertexPosition(index, 1, verts);

            float magA = (float)-Math.Sqrt(a.X * a.X + a.Y * a.Y); //Ensure we get our normal pointing inward!
            float magB = (float)-Math.Sqrt(b.X * b.X + b.Y * b.Y);
            a.X = a.X / magA;
            a.Y = a.Y / magA;
            b.X = b.X / magB;
            b.Y = b.Y / magB;
            
            Vector2 ret;
            ret = new Vector2();
            // The unit vectors point from the neighbors into the vertex, so their sum points away
            // from both neighbors.
            ret.X = a.X + b.X;
            ret.Y = a.Y + b.Y;
            float mag = (float)Math.Sqrt(ret.X * ret.X + ret.Y * ret.Y);

            ret.X = ret.X / mag;
            ret.Y = ret.Y / mag;
            return ret;
        }

        /// <summary>
        /// Debug drawing: queues a line for every link of every node, with the given width, tint
        /// and duration.
        /// </summary>
        public static void DrawPathNodes(List<PathNode> pathNodes, float width, Color tint, float duration = float.MaxValue)
        {
            for (int i = 0; i < pathNodes.Count; ++i)
            {
                for (int j = 0; j < pathNodes[i].Links.Count; ++j)
                {
                    Graphics.ThreeDimensional.LineSystem.LineBatch.AddLine(pathNodes[i].Position, pathNodes[i].Links[j].Position,
                                                                            width, duration, tint,
                                                                            Graphics.ThreeDimensional.LineSystem.LineDataManager.Solid, 1,
                                                                            1, 1, true);
                }
            }
        }

        /// <summary>
        /// Debug drawing of a path as consecutive segments between node positions; a path with
        /// fewer than two nodes draws nothing.
        /// </summary>
        public static void DrawPath(List<PathNode> pathNodes, float width, Color tint, float duration = float.MaxValue)
        {
            for (int i = 0; i < pathNodes.Count - 1; ++i)
            {
                Graphics.ThreeDimensional.LineSystem.LineBatch.AddDoubleLine(pathNodes[i].Position, pathNodes[i + 1].Position,
                                                                        width, duration, tint, Graphics.ThreeDimensional.LineSystem.LineDataManager.Solid);
            }
        }

        /// <summary>
        /// Returns the four edges as eight points in line-list order (start, end pairs), not as a
        /// four-vertex polygon.
        /// </summary>
        public static Vector2[] GetRectPoints(RectangleF rect)
        {
            return new Vector2[] {rect.TopLeft, rect.TopRight,
                                  rect.TopRight, rect.BottomRight,
                                  rect.BottomRight, rect.BottomLeft,
                                  rect.BottomLeft, rect.TopLeft};
        }

        /// <summary>
        /// Predicts where a target entity will be when a projectile reaches it, and returns the
        /// distance to that point and, through the out parameter, the unit direction. The
        /// projectile's speed comes from its owner's ability, which is unwrapped from a charging
        /// ability when needed and must then be a ProjectileAbility. Speeds are per frame, so the
        /// intercept time t is in frames.
        /// </summary>
        public static float GetDirectionAndLengthToPredictedProjectileIntersection(Projectile projectile, Entity target, out Vector2 direction)
        {
            Vector2 diff;
            diff.X = projectile.Position.X - target.Position2D.X;
            diff.Y = projectile.Position.Y - target.Position2D.Y;
            float distSqrd = diff.X * diff.X + diff.Y * diff.Y;
            float dist = (float)Math.Sqrt(distSqrd);
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;

            // dot is the cosine between the target's heading and the direction from the target to
            // the projectile.
            float dot = target.VelocityDirection.X * diff.X + target.VelocityDirection.Y * diff.Y;
            //Note the calculated maxVelocity is in the same unit as dist, so intersection time must be in frames
            Ability owningAbility = Gameplay.ClientManager.EByID[projectile.OwnerUID].Abilities[projectile.AbilityID];
            // A charging ability holds the actual projectile ability in ModifiedAbility, and the
            // projectile's speed is read from there.
            if (owningAbility.IsChargingAbility)
            {
                owningAbility = (owningAbility as Gameplay.Abilities.ChargedAbilities.ChargingAbility).ModifiedAbility;
            }

            // Quadratic in frames with A = projectile speed squared minus target speed squared, B
            // = 2·projectile speed·distance·dot and C = -distance squared.
            float A = (owningAbility as Gameplay.Abilities.ProjectileAbilities.ProjectileAbility).MaxSpeedSquaredOfProjectile - target.VelocityMagnitudeSquared;
            float B = 2.0f * (owningAbility as Gameplay.Abilities.ProjectileAbilities.ProjectileAbility).MaxSpeedOfProjectile * dist * dot;
            float C = -distSqrd;
            float t;
            float det = B * B - 4.0f * A * C;
            if (det >= 0.0f)
            {
                // Takes the (-B + sqrt) root, the same branch used in GetInterceptOffset.
                t = (-B + (float)Math.Sqrt(det)) * (0.5f / A);
            }
            else
            {
                t = projectile.LifetimeRemaining * 60.0f; //guess based on a stationary target
            }
            Vector2 intPos;
            // The predicted point advances the target by its display velocity for t frames, with
            // world Z used as plane Y.
            intPos.X = target.Position2D.X + target.DisplayState.Velocity.X * t;
            intPos.Y = target.Position2D.Y + target.DisplayState.Velocity.Z * t;
            direction.X = intPos.X - projectile.Position.X;
            direction.Y = intPos.Y - projectile.Position.Y;
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            direction.X = direction.X / length;
            direction.Y = direction.Y / length;
            // direction is normalized by length. If the predicted point equals the projectile's
            // position, length is 0 and the direction is NaN.
            return length;
        }

        /// <summary>
        /// Same prediction with an explicit target position and velocity on the plane instead of an
        /// Entity. The target's speed squared is computed from the velocity.
        /// </summary>
        public static float GetDirectionAndLengthToPredictedProjectileIntersection(Projectile projectile, Vector2 position, Vector2 velocity, out Vector2 direction)
        {
            Vector2 diff;
            diff.X = projectile.Position.X - position.X;
            diff.Y = projectile.Position.Y - position.Y;
            float distSqrd = diff.X * diff.X + diff.Y * diff.Y;
            float dist = (float)Math.Sqrt(distSqrd);
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;

            Vector2 velDir;
            float tempVal = velocity.X * velocity.X + velocity.Y * velocity.Y;
            // Epsilon keeps the heading finite for a stationary target; its zero velocity gives a
            // dot of 0.
            float velocityMagnitude = (float)Math.Sqrt(tempVal) + Epsilon;
            velDir.X = velocity.X / velocityMagnitude;
            velDir.Y = velocity.Y / velocityMagnitude;
            float dot = velDir.X * diff.X + velDir.Y * diff.Y;

            //Note the calculated maxVelocity is in the same unit as dist, so intersection time must be in frames
            Ability owningAbility = Gameplay.ClientManager.EByID[projectile.OwnerUID].Abilities[projectile.AbilityID];
            if (owningAbility.IsChargingAbility)
            {
                owningAbility = (owningAbility as Gameplay.Abilities.ChargedAbilities.ChargingAbility).ModifiedAbility;
            }

            // Same coefficients as the Entity overload, with tempVal as the target's speed
            // squared.
            float A = (owningAbility as Gameplay.Abilities.ProjectileAbilities.ProjectileAbility).MaxSpeedSquaredOfProjectile - tempVal;
            float B = 2.0f * (owningAbility as Gameplay.Abilities.ProjectileAbilities.ProjectileAbility).MaxSpeedOfProjectile * dist * dot;
            float C = -distSqrd;
            float t;
            float det = B * B - 4.0f * A * C;
            if (det >= 0.0f)
            {
                t = (-B + (float)Math.Sqrt(det)) * (0.5f / A);
            }
            else
            {
                t = projectile.LifetimeRemaining * 60.0f; //guess based on a stationary target
            }
            Vector2 intPos;
            intPos.X = position.X + velocity.X * t;
            intPos.Y = position.Y + velocity.Y * t;
            direction.X = intPos.X - projectile.Position.X;
            direction.Y = intPos.Y - projectile.Position.Y;
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            direction.X = direction.X / length;
            direction.Y = direction.Y / length;
            return length;
        }

        /// <summary>
        /// Same prediction with the projectile's speed and lifetime passed in directly, so no
        /// ability lookup is needed.
        /// </summary>
        public static float GetDirectionAndLengthToPredictedProjectileIntersection(Vector2 positionA, float speedA, float lifetime, Vector2 positionB, Vector2 velocityB, out Vector2 direction)
        {
            Vector2 diff;
            diff.X = positionA.X - positionB.X;
            diff.Y = positionA.Y - positionB.Y;
            float distSqrd = diff.X * diff.X + diff.Y * diff.Y;
            float dist = (float)Math.Sqrt(distSqrd);
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;

            Vector2 velDir;
            float tempVal = velocityB.X * velocityB.X + velocityB.Y * velocityB.Y;
            float velocityMagnitude = (float)Math.Sqrt(tempVal) + Epsilon;
            velDir.X = velocityB.X / velocityMagnitude;
            velDir.Y = velocityB.Y / velocityMagnitude;
            float dot = velDir.X * diff.X + velDir.Y * diff.Y;

            //Note the calculated maxVelocity is in the same unit as dist, so intersection time must be in frames
            float speedSqrd = speedA * speedA;
            // speedA takes the place of the ability's max speed; otherwise the coefficients are
            // the same as in the overloads above.
            float A = speedSqrd - tempVal;
            float B = 2.0f * speedA * dist * dot;
            float C = -distSqrd;
            float t;
            float det = B * B - 4.0f * A * C;
            if (det >= 0.0f)
            {
                t = (-B + (float)Math.Sqrt(det)) * (0.5f / A);
            }
            else
            {
                t = lifetime * 60.0f; //guess based on a stationary target
            }
            Vector2 intPos;
            intPos.X = positionB.X + velocityB.X * t;
            intPos.Y = positionB.Y + velocityB.Y * t;
            direction.X = intPos.X - positionA.X;
            direction.Y = intPos.Y - positionA.Y;
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            direction.X = direction.X / length;
            direction.Y = direction.Y / length;
            return length;
        }

        /// <summary>
        /// Same prediction with the shooter's speed taken as the magnitude of velocityA.
        /// </summary>
        public static float GetDirectionAndLengthToPredictedProjectileIntersection(Vector2 positionA, Vector2 velocityA, float lifetime, Vector2 positionB, Vector2 velocityB, out Vector2 direction)
        {
            Vector2 diff;
            diff.X = positionA.X - positionB.X;
            diff.Y = positionA.Y - positionB.Y;
            float distSqrd = diff.X * diff.X + diff.Y * diff.Y;
            float dist = (float)Math.Sqrt(distSqrd);
            diff.X = diff.X / dist;
            diff.Y = diff.Y / dist;
            
            Vector2 velDir;
            float tempVal = velocityB.X * velocityB.X + velocityB.Y * velocityB.Y;
            float velocityMagnitude = (float)Math.Sqrt(tempVal) + Epsilon;
            velDir.X = velocityB.X / velocityMagnitude;
            velDir.Y = velocityB.Y / velocityMagnitude;
            float dot = velDir.X * diff.X + velDir.Y * diff.Y;
            
            float velMagSqrd = velocityA.X * velocityA.X + velocityA.Y * velocityA.Y;
            float velMag = (float)Math.Sqrt(velMagSqrd);
            // Only the magnitude of velocityA matters; its direction has no effect on the
            // predicted time.
            float A = velMagSqrd - tempVal;
            float B = 2.0f * velMag * dist * dot;
            float C = -distSqrd;
            float t;
            float det = B * B - 4.0f * A * C;
            if (det >= 0.0f)
            {
                t = (-B + (float)Math.Sqrt(det)) * (0.5f / A);
            }
            else
            {
                t = lifetime * 60.0f; //guess based on a stationary target
            }
            Vector2 intPos;
            intPos.X = positionB.X + velocityB.X * t;
            intPos.Y = positionB.Y + velocityB.Y * t;
            direction.X = intPos.X - positionA.X;
            direction.Y = intPos.Y - positionA.Y;
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            direction.X = direction.X / length;
            direction.Y = direction.Y / length;
            return length;
        }

        /// <summary>
        /// Rounds to the nearest multiple, with halves rounded away from zero, by adding ±0.5
        /// before the int cast truncates. Example: 7.3 to a multiple of 0.5 gives 15.1, then 15,
        /// then 7.5; -7.3 gives -7.5.
        /// </summary>
        public static float RoundToNearestMultipleOf(this float value, float multipleOf)
        {
            return ((int)((value / multipleOf) + 0.5f * Math.Sign(value))) * multipleOf;
        }

        /// <summary>
        /// Converts a fraction to a percentage rounded to nearestMultiple. Example: 0.12345 becomes
        /// 123.45 / 0.1 = 123.45, plus 0.5 gives 123, so 12.3.
        /// </summary>
        public static float ToPercent(float v, float nearestMultiple = 0.1f)
        {
            return RoundToNearestMultipleOf(v * 100.0f, nearestMultiple);
        }

        /// <summary>
        /// Returns the minimum positive value from the given params
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static float GetMinumumPositiveDistance(float d1, float d2)
        {
            // Returns the smaller of d1 and d2 among those that are >= 0, so zero qualifies, or
            // float.MinValue when both are negative.
            float d = float.MinValue;
            if (d1 >= 0)
            {
                d = d1;
                if (d2 >= 0)
                {
                    d = Math.Min(d1, d2);
                }
            }
            else if (d2 >= 0)
            {
                d = d2;
            }
            return d;
        }

        /// <summary>
        /// Returns the maximum negative value from the given params non inclusive of zero
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static float GetMaximumNegativeDistance(float d1, float d2)
        {
            float d = 1; //1 Is not reachable by any negative distance, so will never get returned in this case
            // Zero qualifies, because the tests use <= 0. When both inputs are non-positive, the
            // larger one (closest to zero) wins.
            if (d1 <= 0)
            {
                d = d1;
                if (d2 <= 0)
                {
                    d = Math.Max(d1, d2);
                }
            }
            else if (d2 <= 0)
            {
                d = d2;
            }
            return d;
        }

        /// <summary>
        /// 1 octave doubles or halves the pitch, 12 semitones is equal to 1 octave
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static float GetSemitoneShiftBaseOnTimeMultiplier(float t)
        {
            // A speed multiplier of t shifts pitch by 12·log2(t) semitones. Example: 2 gives 12,
            // and 0.5 gives -12.
            return 12 * (float)Math.Log(t, 2);
        }

        /// <summary>
        /// Horizontal texture length that keeps the image unstretched. The display rectangle's
        /// aspect ratio is divided by the texture coordinate span's aspect ratio, with both inverse
        /// aspect ratios applied.
        /// </summary>
        public static float GetULengthToInsureNonStretchedTextureHorizontal(Vector2 displayRectSize, Vector2 texCoordSize, float inverseTextureAspectRatio, float inverseUIAspectRatio)
        {
            //returns an updated length value to correct for horizonal stretches
            return (displayRectSize.X * texCoordSize.Y * inverseTextureAspectRatio) / (displayRectSize.Y * inverseUIAspectRatio * texCoordSize.X);
        }

        /// <summary>
        /// Same formula as the horizontal version, but it multiplies the denominator by
        /// uiAspectRatio instead of its inverse.
        /// </summary>
        public static float GetULengthToInsureNonStretchedTextureVertical(Vector2 displayRectSize, Vector2 texCoordSize, float inverseTextureAspectRatio, float uiAspectRatio)
        {            
            return (displayRectSize.X * texCoordSize.Y * inverseTextureAspectRatio) / (displayRectSize.Y * uiAspectRatio * texCoordSize.X);
        }

        /// <summary>
        /// Inverse lerp, not clamped: 15 in 10–20 gives 0.5 and 25 gives 1.5. A zero span uses
        /// Epsilon, so the result becomes very large instead of dividing by zero.
        /// </summary>
        public static float GetLerpAmount(float start, float end, float currentAmount)
        {
            float len = end - start;
            len = len != 0 ? len : Epsilon;
            return (currentAmount - start) / len;
        }

        /// <summary>
        /// Appends an ordinal suffix chosen from x % 10 alone. C#'s % keeps the sign, so negative
        /// values get "th".
        /// </summary>
        public static string GetPlaceStringFromInt(int x)
        {
            string str;
            switch (x % 10)
            {
                case 1:
                    {
                        str = "st";
                        break;
                    }
                case 2:
                    {
                        str = "nd";
                        break;
                    }
                case 3:
                    {
                        str = "rd";
                        break;
                    }
                default:
                    {
                        str = "th";
                        break;
                    }

            }
            return String.Concat(x, str);
        }

        /// <summary>
        /// Greedy Roman-numeral conversion for 0 to 3999; 0 is written "N", and anything out of
        /// range throws ArgumentException. Example: 1994 takes M, CM, XC and IV, giving MCMXCIV.
        /// </summary>
        public static string NumberToRoman(int number)
        {
            if (number < 0 || number > 3999)
            {
                throw new ArgumentException("Value must be in the range [0, 3999].");
            }
            if (number == 0)
            {
                return "N";
            }
            StringBuilder result = new StringBuilder();
            // Each value is subtracted as many times as it fits before moving to the next smaller
            // one, which relies on the descending order of the lookup arrays.
            for (int i = 0; i < RomanNumeralValues.Length; i++)
            {
                while (number >= RomanNumeralValues[i])
                {
                    number -= RomanNumeralValues[i];
                    result.Append(RomanNumeralStrings[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Converts a 1-based place to its word. The index is clamped, so 0 or below gives "First"
        /// and anything past 20 gives "Twentieth".
        /// </summary>
        public static string NumberToPlace(int number)
        {
            number = number - 1;
            number = Math.Min(NumToPlace.Length - 1, Math.Max(0, number));
            return NumToPlace[number];
        }

        /// <summary>
        /// Rounds to an int and inserts a comma every three digits from the right. Example:
        /// 1234567.4 becomes "1,234,567".
        /// </summary>
        public static string AddCommasToNumber(float number)
        {
            // Adding 0.5 before truncation rounds half up for positive numbers.
            int rounded = (int)(number + 0.5f);
            StringBuilder digits = new StringBuilder(rounded.ToString());
            // Capacity for the digits plus one comma per full group of three after the first.
            StringBuilder result = new StringBuilder(digits.Length + (digits.Length - 1) / 3);
            while (digits.Length > 3)
            {
                // Moves the last three digits to the front of the result with a leading comma,
                // repeating until three or fewer digits remain.
                result.Insert(0, "," + digits.ToString(digits.Length - 3, 3));
                digits.Remove(digits.Length - 3, 3);
            }
            result.Insert(0, digits.ToString());
            return result.ToString();
        }
        /// <summary>
        /// Converts the int to float, so values above 2^24 may lose their last digits before the
        /// commas are added.
        /// </summary>
        public static string AddCommasToNumber(this int number) { return AddCommasToNumber((float)number); }

        /// <summary>
        /// For over-representation of difference values (lowering one value lowers the other)
        /// Normalized in [0 - 1]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="lerpAmount"></param>
        /// <param name="extremaPower"></param>
        /// <returns></returns>
        public static float LerpExtrema(float min, float max, float lerpAmount, float extremaPower)
        {
            // Pushes the interpolant toward the ends. The exponent e^((0.5 - t)·p) is above 1 for
            // t below 0.5 and below 1 above it, and t = 0.5 is unchanged. Example: p = 2 maps 0.25
            // to about 0.10 and 0.75 to about 0.84.
            return MathHelper.Lerp(min, max, (float)Math.Pow(lerpAmount, Math.Pow(Math.E, (0.5f - lerpAmount) * extremaPower)));
        }

        /// <summary>
        /// For mean clustering of max values (closer to mean will yield)
        /// Normalized in [0 - 1]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="lerpAmount"></param>
        /// <param name="meanPower"></param>
        /// <returns></returns>
        public static float LerpMean(float min, float max, float lerpAmount, int meanPower)
        {
            // Maps t to [-1, 1], raises it to an odd power to flatten values near the middle, and
            // maps back to [0, 1]. Example: 0.75 with power 3 gives 0.5^3 = 0.125, then 0.5625.
            lerpAmount = lerpAmount + lerpAmount;
            lerpAmount = lerpAmount - 1;
            // An even power is raised by 1 so the power stays odd and keeps the sign of negative
            // values; 2 becomes 3 and 3 stays 3.
            meanPower = meanPower + ((1 - meanPower % 2));
            lerpAmount = (float)Math.Pow(lerpAmount, meanPower);
            lerpAmount = lerpAmount + 1;
            lerpAmount = lerpAmount * 0.5f;
            return MathHelper.Lerp(min, max, lerpAmount);
        }

        /// <summary>
        /// A random value between min and max using a random fraction from ClientManager.Rand.
        /// </summary>
        public static float LerpRand(this float min, float max)
        {
            return MathHelper.Lerp(min, max, Gameplay.ClientManager.Rand.NextFloat());
        }

        /// <summary>
        /// Remaps val from [min, max] to [tMin, tMax] without clamping. Example: 15 in 10–20 maps
        /// to 50 in 0–100.
        /// </summary>
        public static float Transform(float val, float min, float max, float tMin, float tMax)
        {
            float lerp = GetLerpAmount(min, max, val);
            return MathHelper.Lerp(tMin, tMax, lerp);
        }

        /// <summary>
        /// Different from MonoGame Lerp: This has zero first derivative for zero and 1 values (important)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static float CubicSplineInterpolant(float t)
        {
            // Smoothstep, 3t² - 2t³, which has zero slope at 0 and 1. Example: 0.5 maps to 0.5 and
            // 0.25 to 0.15625.
            return (3.0f - 2.0f * t) * t * t;
        }

        /// <summary>
        /// Formats seconds as HH:MM:SS after rounding to the nearest second. Hours have no upper
        /// limit. Example: 3725.6 becomes 3726, which formats as "01:02:06".
        /// </summary>
        public static string ConvertSeconds(float s)
        {
            // Whole hours and then whole minutes are removed in turn, leaving the seconds.
            int totalSeconds = (int)(s + 0.5f);
            int hours = totalSeconds / 3600;
            totalSeconds -= hours * 3600;
            int minutes = totalSeconds / 60;
            totalSeconds -= minutes * 60;
            return PadLeadingZeros(hours) + ":" + PadLeadingZeros(minutes) + ":" + PadLeadingZeros(totalSeconds);
        }

        /// <summary>
        /// Left-pads with zeros to numDigits; longer numbers are returned as they are.
        /// </summary>
        public static string PadLeadingZeros(int s, byte numDigits = 2)
        {
            string str = s.ToString();
            while (str.Length < numDigits)
            {
                str = "0" + str;
            }
            return str;
        }

        /// <summary>
        /// Drops world Y and uses world Z as the plane's Y.
        /// </summary>
        public static Vector2 ToV2(this Vector3 v3)
        {
            return new Vector2(v3.X, v3.Z);
        }

        /// <summary>
        /// Puts the plane point at world y = 0, with plane Y as world Z.
        /// </summary>
        public static Vector3 ToV3(this Vector2 v2)
        {
            return new Vector3(v2.X, 0.0f, v2.Y);
        }

        /// <summary>
        /// Sign of a float as -1, 0 or 1; NaN fails both comparisons and returns 0.
        /// </summary>
        public static int FloatToIntCompare(float f)
        {
            if (f > 0.0f)
            {
                return 1;
            }
            else if (f < 0.0f)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Atan2 moved into [0, 2π) by adding 2π to negative results.
        /// </summary>
        public static float Atan3(float y, float x) // this gives 0->2*Pi instead of -Pi->Pi
        {
            float ans = (float)Math.Atan2(y, x);

            if (ans < 0)
            {
                ans = MathHelper.TwoPi + ans;
            }

            return ans;
        }

        /// <summary>
        /// A coin flip from the parity of a random int.
        /// </summary>
        public static bool RandBool(Random rand)
        {
            return rand.Next(int.MaxValue) % 2 == 0;
        }

        /// <summary>
        /// Component-wise minimum of two vectors.
        /// </summary>
        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3() { X = Math.Min(a.X, b.X), Y = Math.Min(a.Y, b.Y), Z = Math.Min(a.Z, b.Z) };
        }

        /// <summary>
        /// Component-wise maximum of two vectors.
        /// </summary>
        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3() { X = Math.Max(a.X, b.X), Y = Math.Max(a.Y, b.Y), Z = Math.Max(a.Z, b.Z) };
        }

        /// <summary>
        /// Turns rotation toward direction, which should be unit length. The current heading is
        /// (cos r, -sin r) in this class's convention. The step is the smaller of angVel and a
        /// tenth of the remaining angle, so the turn slows as it closes in, and it is scaled by the
        /// frame's time multiplier.
        /// </summary>
        public static void RotateToDirection(Vector2 direction, float angVel, ref float rotation)
        {
            // The negated sine matches GetV2FromDegrees and GetRotationFromDirection, so rotation
            // and heading stay consistent.
            Vector2 rotatedDirection = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(-rotation));
            float prevCos = Vector2.Dot(direction, rotatedDirection);

            // Acos clamps its input, so a dot product slightly over 1 from rounding cannot produce
            // NaN.
            angVel = (Math.Min(angVel, Acos(prevCos) * 0.1f)) * Gameplay.ClientManager.TimeSmoothMultiplier;
            // A one-degree turn in the standard positive sense lowers the rotation value in this
            // convention. If that probe points closer to the target, rotation is decreased;
            // otherwise it is increased.
            if (Vector2.Dot(direction, RotateVector2(rotatedDirection, CosOneDegree, SinOneDegree)) > prevCos)
            {
                rotation = rotation - angVel;
            }
            else
            {
                rotation = rotation + angVel;
            }
        }

        /// <summary>
        /// Inclusive range test at both ends.
        /// </summary>
        public static bool IsBetween(float v, float min, float max)
        {
            return v >= min && v <= max;
        }

        /// <summary>
        /// Math.Acos with its input clamped to [-1, 1], because rounding can push dot products of
        /// unit vectors just outside that range, where Math.Acos returns NaN.
        /// </summary>
        public static float Acos(float x)
        {
            return (float)Math.Acos(MathHelper.Clamp(x, -1.0f, 1.0f));
        }

        /// <summary>
        /// Evaluates a polynomial whose coefficients are given from the highest degree down.
        /// Example: (2, 3, 4) at 5 gives 2, then 13, then 69, which is 2·25 + 3·5 + 4. An empty
        /// array throws on the first index.
        /// </summary>
        public static float HornersMethod(float input, params float[] coefficients)
        {
            float result = coefficients[0];
            for (int i = 1; i < coefficients.Length; ++i)
            {
                result = coefficients[i] + input * result;
            }
            return result;
        }

        /// <summary>
        /// Apparently Summation error will only occur for mod > 1, which is entirely possible considering
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="sumDelta"></param>
        /// <param name="numSummations"></param>
        /// <returns></returns>
        public static float SummationErrorTest(float startValue, float sumDelta, int numSummations)
        {
            // Adds sumDelta numSummations times so the accumulated float rounding can be compared
            // with startValue + sumDelta·numSummations using Error or RelativeError.
            for (int i = 0; i < numSummations; ++i)
            {
                startValue += sumDelta;
            }
            return startValue;
        }

        /// <summary>
        /// Absolute difference between the exact and approximate values.
        /// </summary>
        public static float Error(float exact, float approximate)
        {
            return Math.Abs(exact - approximate);
        }

        /// <summary>
        /// Error divided by the exact value; an exact value of 0 gives infinity or NaN.
        /// </summary>
        public static float RelativeError(float exact, float approximate)
        {
            return Error(exact, approximate) / exact;
        }

        /// <summary>
        /// Decimal digits of agreement, as the truncated log10 of 0.5 / relative error. Example:
        /// 100 against 100.1 has relative error 0.001, and log10(500) is about 2.7, so the result
        /// is 2.
        /// </summary>
        public static int ApproxSignificantDigits(float exact, float approximate)
        {
            return (int)Math.Log10(0.5f / RelativeError(exact, approximate));
        }

        /// <summary>
        /// Approximates a normal sample by summing numberRandoms uniform values, which have mean
        /// n/2 and variance n/12. The sum is centered and scaled to unit variance, then scaled by
        /// the desired standard deviation and shifted by the mean. More terms give a closer
        /// approximation, but the result is always bounded.
        /// </summary>
        public static float NormalDistributionWithCentralLimitTheorem(Random rand, int numberRandoms, float desiredMean, float desiredVariance, int iterations)
        {
            //A normal distribution is created by summing uniform random values, centering the sum and scaling it
            //to unit variance, then scaling by the standard deviation and shifting by the mean.
            float value;

            // The expected sum of n uniforms on [0, 1) is n/2; subtracting it centers the sum at
            // 0.
            float randomNumberReductionOffset = numberRandoms * 0.5f;
            // The sum's standard deviation is sqrt(n / 12), and multiplying by its reciprocal
            // gives unit variance. Example: with n = 12 the factor is exactly 1.
            float stdDevOffset = 1.0f / (float)Math.Sqrt(numberRandoms / 12.0f);
            float standardDeviation = (float)Math.Sqrt(desiredVariance);
            value = 0;
            for (int i = 0; i < numberRandoms; ++i)
            {
                value += (float)(rand.NextDouble());
            }
            // The steps run in order: center, standardize, scale by the standard deviation, then
            // add the mean.
            value = value - randomNumberReductionOffset;
            value *= stdDevOffset;
            value *= standardDeviation;
            value += desiredMean;

            return value;
        }
        #endregion
    }
}
