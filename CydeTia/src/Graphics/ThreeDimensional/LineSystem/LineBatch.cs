/*
 * Collects textured line segments into pooled lists keyed by blend type and draws them as
 * instanced quads through one effect. Every Add method ends in AddLine or AddAttachedLine. These
 * look up the named animation on the line sprite sheet, write the line's settings into the public
 * static fields, then unpool a Line into DrawnLines under its blend key or into
 * StaticObstacleLines under key 0. Initialize must run before any of this. Each frame, Update
 * copies the drawn lines into CBuffer, then Draw renders the alpha and additive partitions and
 * DrawDistortionLines renders the distortion partition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Vertices;
using CydeTia.Interfaces;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Graphics.ThreeDimensional.LineSystem
{
    public static class LineBatch
    {
        /// <summary>
        /// Used as the starting size of both pools and as the capacity of CBuffer.
        /// </summary>
        public const int MAX_LINES = 3000;
        /// <summary>
        /// Passed straight to the CircularBuffer constructor together with MAX_LINES.
        /// </summary>
        private static float Redundancy = 3;
        /// <summary>
        /// Lines that are rendered, one list per blend type; Update copies these into CBuffer.
        /// </summary>
        private static PooledLinkedLists<BlendType, Line> DrawnLines;
        /// <summary>
        /// Lines that are never copied into CBuffer, all under key 0; Update only runs the pool's
        /// validity pass over them.
        /// </summary>
        private static PooledLinkedLists<int, Line> StaticObstacleLines;
        private static Effect Effect;
        private static string NormalTechnique, DistortTechnique;
        private static IndexBuffer IndexBuffer;
        private static VertexBuffer MeshBuffer;

        /// <summary>
        /// Holds the vertex data for the drawn lines, partitioned by blend type so that Draw and
        /// DrawDistortionLines can render each partition with its own state.
        /// </summary>
        public static CircularBuffer<BlendType, VertexLine> CBuffer;

        /// <summary>
        /// The fields from here down are overwritten by every AddLine and AddAttachedLine call just
        /// before a Line is unpooled. They hold only the settings of the most recent line, not of
        /// any line already stored.
        /// </summary>
        public static IAnimated BaseTarget;
        public static Vector2 BasePosition;
        public static IAnimated EndTarget;
        public static Vector2 EndPosition;
        public static float BreakLength;
        public static float Width;
        public static float Duration;
        public static Vector2 TexCoordLocation, TexCoordSize;
        public static Color Tint;
        public static float ShiftSpeed;
        public static float FadeTime;
        /// <summary>
        /// Set to the animation's PixelAspectRatioReciprocal divided by the stretch factor, so a
        /// larger stretch samples less of the texture along the line.
        /// </summary>
        public static float TextureSampleAmount;

        /// <summary>
        /// Must be called once before any Add, Update or Draw call, because those use the effect,
        /// buffers and pools created here and fail on null until then.
        /// </summary>
        public static void Initialize(Game game)
        {
            Effect = game.Content.Load<Effect>("Shaders\\LineBatch");
            NormalTechnique = "Windows";
            DistortTechnique = "WindowsDistort";
            // A single quad mesh taken from DrawUtil.RectangleOffsetQuad; CBuffer draws it
            // instanced, once per line.
            MeshBuffer = new VertexBuffer(game.GraphicsDevice, VertexSpriteOffset.VertexDeclaration, DrawUtil.RectangleOffsetQuad.Length,
                            BufferUsage.WriteOnly);
            MeshBuffer.SetData<VertexSpriteOffset>(DrawUtil.RectangleOffsetQuad);
            // The quad's indices are stored as 32-bit ints to match DrawUtil.QuadIndexInt.
            IndexBuffer = new IndexBuffer(game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length,
                BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(DrawUtil.QuadIndexInt);

            // The pool expands when empty, and the same PartitionKeys as ParticleBatch keep the
            // blend-type lists in line with the CBuffer partitions built below.
            DrawnLines = new PooledLinkedLists<BlendType, Line>(MAX_LINES, BlendTypeEqualityComparer.Default,
                () => { return new Line(); }, true, Line.Initialize, null, null, Line.Clean,
                ParticleBatch.PartitionKeys);
            // Unlike DrawnLines, this pool gets no key comparer and passes
            // Line.NonDrawnValidityCheck as its validity check; its only partition key is 0.
            StaticObstacleLines = new PooledLinkedLists<int, Line>(MAX_LINES, null,
                () => { return new Line(); }, true, Line.Initialize, Line.NonDrawnValidityCheck, null, Line.Clean,
                0);

            // Built with the same PartitionKeys and comparer as DrawnLines, so each blend-type
            // list has a matching partition here.
            CBuffer = new CircularBuffer<BlendType, VertexLine>(MAX_LINES, Redundancy, BlendTypeEqualityComparer.Default, null, ParticleBatch.PartitionKeys);
        }

        #region Adding Lines
        /// <summary>
        /// Creates a line fixed between two world positions, with its X and Y mapped onto the
        /// line's plane. The settings are written into the static fields first, and only then is
        /// Unpool called with just the partition key. Keep that order if you add a setting. When
        /// isDrawn is false the blend argument is ignored and the line goes to StaticObstacleLines.
        /// </summary>
        public static Line AddLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            // An animation name missing from LineSheet.Animations fails here, before any static
            // field is touched.
            AnimationData2D ani = SpriteSheetManager.LineSheet.Animations[lineAnimationName];
            // The targets are cleared so that stale targets from an earlier AddAttachedLine call
            // are not left in the shared fields.
            BaseTarget = null;
            BasePosition = basePos;
            EndTarget = null;
            EndPosition = endPos;
            BreakLength = breakLength;
            Width = width;
            Duration = duration;
            TexCoordLocation = ani.Locations[0];
            TexCoordSize = ani.Size;
            Tint = tint;
            ShiftSpeed = shiftSpeed;
            FadeTime = fadeTime;
            // Clamping uStretch to MathUtil.Epsilon avoids dividing by zero or by a negative
            // stretch. For example, uStretch 2 halves the reciprocal and uStretch 0 divides by
            // Epsilon.
            TextureSampleAmount = ani.PixelAspectRatioReciprocal / Math.Max(MathUtil.Epsilon, uStretch);

            if (isDrawn)
                return DrawnLines.Unpool(blend).Value;
            return StaticObstacleLines.Unpool(0).Value;
        }
        /// <summary>
        /// Unpacks a LineData record, scaling its shift speed, fade time and stretch by the given
        /// multipliers. The blend type always comes from the data.
        /// </summary>
        public static Line AddLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            return AddLine(basePos, endPos, width, duration, tint, data.AnimationName, data.ShiftSpeed * uShiftMultiplier, data.Blend, data.FadeTime * fadeTimeMultiplier,
                data.UStretch * uStretchMultiplier, isDrawn, breakLength);
        }
        /// <summary>
        /// Adds one line per LineData entry, all sharing the same endpoints. Entries 1 and up are
        /// added first and entry 0 last, so the returned Line belongs to data[0]. An empty array
        /// throws on data[0].
        /// </summary>
        public static Line AddLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            LineData ld;
            for (int i = 1; i < data.Length; ++i)
            {
                ld = data[i];
                // enableVariableWidth is the lerp amount, so 0 keeps width and 1 gives width times
                // WidthMultiplier. For example, width 4 with multiplier 1.5 gives 6 when it is 1;
                // other values extrapolate.
                AddLine(basePos, endPos, MathHelper.Lerp(width, width * ld.WidthMultiplier, enableVariableWidth), duration, tint, ld.AnimationName,
                    ld.ShiftSpeed * uShiftMultiplier, ld.Blend, ld.FadeTime * fadeTimeMultiplier, ld.UStretch * uStretchMultiplier, isDrawn, breakLength);
            }
            ld = data[0];
            return AddLine(basePos, endPos, MathHelper.Lerp(width, width * ld.WidthMultiplier, enableVariableWidth), duration, tint, ld.AnimationName,
                ld.ShiftSpeed * uShiftMultiplier, ld.Blend, ld.FadeTime * fadeTimeMultiplier, ld.UStretch * uStretchMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// The end point is pos + dir * length. dir is not normalized here, so the real length is
        /// length times dir's magnitude: pos (0,0), dir (2,0) and length 10 end at (20,0).
        /// </summary>
        public static Line AddDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, lineAnimationName,
                shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
        }
        public static Line AddDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
        }
        public static Line AddDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// Adds numLines copies of the same segment, multiplying the width by widthGain after each
        /// one. Nothing is returned. For example, 3 lines with width 4 and gain 0.5 get widths 4, 2
        /// and 1; numLines of 0 or less adds nothing.
        /// </summary>
        public static void AddLinesWidthGain(int numLines, float widthGain, Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            for (int i = 0; i < numLines; ++i)
            {
                AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, lineAnimationName,
                    shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
                width *= widthGain;
            }
        }
        public static void AddLinesWidthGain(int numLines, float widthGain, Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddLinesWidthGain(numLines, widthGain, pos, dir, length, width, duration, tint, data.AnimationName, data.ShiftSpeed * uShiftMultiplier, data.Blend, data.FadeTime * fadeTimeMultiplier, data.UStretch * uStretchMultiplier,
                isDrawn, breakLength);
        }
        /// <summary>
        /// Repeats the width-gain series for every LineData entry, starting at index 0, so
        /// data.Length * numLines lines are added. The width lerp is applied to the starting width
        /// of each series only.
        /// </summary>
        public static void AddLinesWidthGain(int numLines, float widthGain, Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            for (int i = 0; i < data.Length; ++i)
            {
                AddLinesWidthGain(numLines, widthGain, pos, dir, length, MathHelper.Lerp(width, width * data[i].WidthMultiplier, enableVariableWidth), duration, tint,
                    data[i], uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
            }
        }

        /// <summary>
        /// Adds two lines over the same segment in opposite directions, end to base first. The Line
        /// returned is the base-to-end one.
        /// </summary>
        public static Line AddDoubleLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(endPos, basePos, width, duration, tint, lineAnimationName, shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
            return AddLine(basePos, endPos, width, duration, tint, lineAnimationName, shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
        }
        public static Line AddDoubleLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(endPos, basePos, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
            return AddLine(basePos, endPos, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
        }
        public static Line AddDoubleLine(Vector2 basePos, Vector2 endPos, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(endPos, basePos, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
            return AddLine(basePos, endPos, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// The end point is computed twice, once for each direction; both uses give the same pos +
        /// dir * length.
        /// </summary>
        public static Line AddDoubleDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), pos, width, duration, tint, lineAnimationName,
                    shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, lineAnimationName,
                shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
        }
        public static Line AddDoubleDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), pos, width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
        }
        /// <summary>
        /// Each direction goes through the LineData[] overload, so this adds 2 * data.Length lines
        /// and returns the base-to-end line of data[0].
        /// </summary>
        public static Line AddDoubleDirLine(Vector2 pos, Vector2 dir, float length, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddLine(new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), pos, width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
            return AddLine(pos, new Vector2(pos.X + dir.X * length, pos.Y + dir.Y * length), width, duration, tint, data,
                uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// Same staging as AddLine, but the targets are kept and the starting positions are read
        /// from GetPosition2D at creation. Both targets must be non-null, because they are read
        /// here.
        /// </summary>
        public static Line AddAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            AnimationData2D ani = SpriteSheetManager.LineSheet.Animations[lineAnimationName];
            BaseTarget = baseTarget;
            BasePosition = baseTarget.GetPosition2D();
            EndTarget = endTarget;
            EndPosition = endTarget.GetPosition2D();
            BreakLength = breakLength;
            Width = width;
            Duration = duration;
            TexCoordLocation = ani.Locations[0];
            TexCoordSize = ani.Size;
            Tint = tint;
            ShiftSpeed = shiftSpeed;
            FadeTime = fadeTime;
            TextureSampleAmount = ani.PixelAspectRatioReciprocal / Math.Max(MathUtil.Epsilon, uStretch);

            if (isDrawn)
                return DrawnLines.Unpool(blend).Value;
            return StaticObstacleLines.Unpool(0).Value;
        }
        public static Line AddAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            return AddAttachedLine(baseTarget, endTarget, width, duration, tint, data.AnimationName, data.ShiftSpeed * uShiftMultiplier, data.Blend,
                data.FadeTime * fadeTimeMultiplier, data.UStretch * uStretchMultiplier, isDrawn, breakLength);
        }
        /// <summary>
        /// Same ordering as the positional LineData[] overload: entry 0 is added last and is the
        /// one returned. An empty array throws.
        /// </summary>
        public static Line AddAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            LineData ld;
            for (int i = 1; i < data.Length; ++i)
            {
                ld = data[i];
                AddAttachedLine(baseTarget, endTarget, MathHelper.Lerp(width, width * ld.WidthMultiplier, enableVariableWidth), duration, tint,
                    ld.AnimationName, ld.ShiftSpeed * uShiftMultiplier, ld.Blend, ld.FadeTime * fadeTimeMultiplier, ld.UStretch * uStretchMultiplier, isDrawn, breakLength);
            }
            ld = data[0];
            return AddAttachedLine(baseTarget, endTarget, MathHelper.Lerp(width, width * ld.WidthMultiplier, enableVariableWidth), duration, tint, ld.AnimationName, 
                ld.ShiftSpeed * uShiftMultiplier, ld.Blend, ld.FadeTime * fadeTimeMultiplier, ld.UStretch * uStretchMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// The reversed line swaps the targets, so it runs from endTarget to baseTarget.
        /// </summary>
        public static Line AddDoubleAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, string lineAnimationName,
            float shiftSpeed = 20, BlendType blend = BlendType.Additive, float fadeTime = 0.25f, float uStretch = 1f, bool isDrawn = true, float breakLength = 0)
        {
            AddAttachedLine(endTarget, baseTarget, width, duration, tint, lineAnimationName, shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
            return AddAttachedLine(baseTarget, endTarget, width, duration, tint, lineAnimationName, shiftSpeed, blend, fadeTime, uStretch, isDrawn, breakLength);
        }
        public static Line AddDoubleAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, LineData data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddAttachedLine(endTarget, baseTarget, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
            return AddAttachedLine(baseTarget, endTarget, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, fadeTimeMultiplier, isDrawn, breakLength);
        }
        public static Line AddDoubleAttachedLine(IAnimated baseTarget, IAnimated endTarget, float width, float duration, Color tint, LineData[] data,
            float uShiftMultiplier = 1, float uStretchMultiplier = 1, int enableVariableWidth = 0, float fadeTimeMultiplier = 1, bool isDrawn = true, float breakLength = 0)
        {
            AddAttachedLine(endTarget, baseTarget, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
            return AddAttachedLine(baseTarget, endTarget, width, duration, tint, data, uShiftMultiplier, uStretchMultiplier, enableVariableWidth, fadeTimeMultiplier, isDrawn, breakLength);
        }

        /// <summary>
        /// Joins every unordered pair of vertices with two lines, one in each direction. n vertices
        /// give n(n-1) lines, so 3 give 6 and 4 give 12. Each vertex's X and Z become the 2D
        /// position, and duration defaults to float.MaxValue.
        /// </summary>
        public static void AddLines(LineData data, Color tint, Vector3[] verts, float width = 4f, float duration = float.MaxValue)
        {
            for (int i = 0; i < verts.Length; ++i)
            {
                for (int j = i + 1; j < verts.Length; ++j)
                {
                    // Both lines of a pair take their height from verts[i].Y, written onto each
                    // returned Line's vertex position after creation. A pair whose vertices have
                    // different heights is drawn at the first vertex's height.
                    AddLine(new Vector2(verts[i].X, verts[i].Z), new Vector2(verts[j].X, verts[j].Z), width, duration, tint, data).Vertex.Position.Y = verts[i].Y;
                    AddLine(new Vector2(verts[j].X, verts[j].Z), new Vector2(verts[i].X, verts[i].Z), width, duration, tint, data).Vertex.Position.Y = verts[i].Y;
                }
            }
        }
        #endregion

        /// <summary>
        /// Call once per frame, before Draw and DrawDistortionLines. Lines added since the last
        /// Update are not in CBuffer, so they are not drawn until it runs.
        /// </summary>
        public static void Update()
        {
            // All drawn lines are handed to CBuffer and the changes are committed before any draw
            // reads the partitions.
            CBuffer.Add(DrawnLines);
            CBuffer.CommitChanges();
            StaticObstacleLines.UpdateValidity();
        }
        /// <summary>
        /// With no argument, DepthStencilState.DepthRead is used. It is chosen inside the method
        /// because a class instance cannot be a default parameter value.
        /// </summary>
        public static void Draw(DepthStencilState depthStencilState = null)
        {
            if (depthStencilState == null)
                depthStencilState = DepthStencilState.DepthRead;
            // Nothing, including device state, is changed when both the alpha and additive
            // partitions are empty.
            if (CBuffer.GetPartitionCount(BlendType.Additive) + CBuffer.GetPartitionCount(BlendType.Alpha) > 0)
            {
                ClientManager.Device.Indices = IndexBuffer;
                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                ClientManager.Device.DepthStencilState = depthStencilState;
                // Culling is off so the quads show whichever way they face the camera.
                ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                // The effect is given the total elapsed game time in seconds, read from
                // ClientManager.
                Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
                Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.LineSheet.Texture);
                Effect.CurrentTechnique = Effect.Techniques[NormalTechnique];
                Effect.CurrentTechnique.Passes[0].Apply();
                // The alpha partition is drawn with NonPremultiplied blending before the additive
                // partition. The device is left with BlendState.Additive and these depth and
                // rasterizer states after this method returns.
                CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Alpha);
                ClientManager.Device.BlendState = BlendState.Additive;
                CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Additive);
            }
        }
        /// <summary>
        /// Draws only the distortion partition, with the distortion technique. It sets no blend,
        /// depth or rasterizer state, so it uses whatever state the device already has.
        /// </summary>
        public static void DrawDistortionLines()
        {
            if (CBuffer.GetPartitionCount(BlendType.Distortion) > 0)
            {
                ClientManager.Device.Indices = IndexBuffer;
                Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
                Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.LineSheet.Texture);
                Effect.CurrentTechnique = Effect.Techniques[DistortTechnique];
                Effect.CurrentTechnique.Passes[0].Apply();
                CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Distortion);
            }
        }
        /// <summary>
        /// Returns a new list of the drawn lines, across all blend keys, that pass the validLines
        /// test. Lines in StaticObstacleLines are never included. Changing the returned list does
        /// not change the pools.
        /// </summary>
        public static List<Line> GetLines(InstanceBool<Line> validLines)
        {
            List<Line> lines = new List<Line>();
            foreach (var key in DrawnLines.LinkedLists.Keys)
            {
                foreach (var line in DrawnLines.LinkedLists[key])
                {
                    if (validLines(line))
                        lines.Add(line);
                }
            }
            return lines;
        }
        /// <summary>
        /// Empties both pools and the circular buffer. Initialize does not need to run again,
        /// because the effect and the quad buffers are kept.
        /// </summary>
        public static void Unload()
        {
            StaticObstacleLines.Clear();
            DrawnLines.Clear();
            CBuffer.Clear();
        }
    }
}
