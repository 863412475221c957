/*
 * Builds capsule-shaped barrier obstacles between pairs of points, each with a drawn line, a
 * sprite at both ends and an optional sound. Endpoints come from one of three places: consecutive
 * pairs of target entities when AttachToEntities is set, attach nodes whose names start with
 * "barrier" on each target's hull, or consecutive pairs of fixed Positions when Targets is null.
 * In every case LineBatch.AddDoubleAttachedLine creates the line, which is wrapped in an O_Capsule
 * and registered through ClientManager.AddObstacle with the configured Factions and Obstructs.
 * Clone copies the full configuration, including the fields the constructor does not take.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;

using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

using CydeTia.Audio;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ABarrier : TargetableAction
    {
        /// <summary>
        /// Shared fallback colour, used when the constructor receives no tint.
        /// </summary>
        private static Color DefaultTint = CydeTia.Util.DrawUtil.TargetReticleGreen;

        public float Duration;
        public Color Tint;
        public ObstacleMaterialType Material;
        public ObstructType[] Obstructs;
        public LineData[] LineData;
        public FactionType[] Factions;
        public string SpriteAnim;
        public BlendType Blend;
        public SBType SoundBank; // Sound bank
        public string SoundCue; // Sound cue
        /// <summary>
        /// Read two entries at a time as the two ends of one barrier, so it needs an even length
        /// and must be set when Targets is null.
        /// </summary>
        public Vector2[] Positions; // Pairs.
        /// <summary>
        /// Not set by the constructor, so it stays 0 unless set in an initializer; it feeds line
        /// width, IANode width and the entity sprite scale.
        /// </summary>
        public float Width;
        public bool AttachToEntities;


        /// <summary>
        /// Null or empty arguments are replaced with shared static arrays, and the arrays are
        /// stored by reference rather than copied.
        /// </summary>
        public ABarrier(ETargets targets, float duration = 0f, FactionType[] factions = null, Color? tint = null, LineData[] lineData = null, string spriteAnim = "circleFilled", BlendType blend = BlendType.Additive,
            SBType soundBank = SBType.Ability, string soundCue = "shieldUp", ObstacleMaterialType material = ObstacleMaterialType.SmoothElastic, params ObstructType[] obstructs)
            : base(targets)
        {
            Duration = duration;
            if (tint == null) Tint = DefaultTint; else Tint = tint.Value;
            Material = material;
            // Passing no obstruct types makes the barrier obstruct everything in
            // Obstacle.ObstructAll.
            if (obstructs.Length == 0) obstructs = Obstacle.ObstructAll;
            Obstructs = obstructs;
            if (lineData == null) lineData = LineDataManager.RostrumLine;
            LineData = lineData;
            if (factions == null) factions = FactionManager.PlayableFactions;
            Factions = factions;
            SpriteAnim = spriteAnim;
            Blend = blend;
            SoundBank = soundBank;
            SoundCue = soundCue;
        }

        public override void DoActionLocal()
        {
            if (Targets != null)
            {
                // Refreshes TargetUIDs before they are read below.
                Targets.GetTargets(true);

                if (AttachToEntities)
                {
                    // UIDs are consumed pairwise, so [A, B, C, D] gives barriers A–B and C–D; an
                    // odd count would read past the end.
                    for (int i = 0; i < Targets.TargetUIDs.Count; i += 2)
                    {
                        Entity a = ClientManager.EByID[Targets.TargetUIDs[i]];
                        Entity b = ClientManager.EByID[Targets.TargetUIDs[i + 1]];
                        // Each endpoint entity gets Gen_IgnoreEnvironment from itself with a
                        // float.MaxValue duration.
                        BuffManager.Gen_IgnoreEnvironment.Apply(a.UID, a.UID, float.MaxValue, 0f, 0f);
                        BuffManager.Gen_IgnoreEnvironment.Apply(b.UID, b.UID, float.MaxValue, 0f, 0f);
                        // The third AddObstacle argument is true here, e.IsDynamic for hull nodes
                        // and false for fixed positions.
                        ClientManager.AddObstacle(new O_Capsule(LineBatch.AddDoubleAttachedLine(a, b, Width, Duration, Tint, LineData), Material), Factions, true, Obstructs);
                        if (SoundCue != null)
                            Audio.AudioManager.PlaySoundOnRay(SoundBank, SoundCue, a.GetPosition2D(), b.GetPosition2D());
                        // Sprite scale is Width divided by the entity radius; for example, Width
                        // 30 on a radius 15 entity gives a scale of 2.
                        ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                                ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, Width / a.GetRadius(), Width / a.GetRadius(), 0f, 0f, 0f, 0f, 0f, a);
                        ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                                ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, Width / b.GetRadius(), Width / b.GetRadius(), 0f, 0f, 0f, 0f, 0f, b);
                    }
                }
                else
                {
                    string[] attachNodeNames;
                    Entity e;
                    Hull hull;
                    CydeTia.Graphics.ThreeDimensional.Models.Hulls.EntityAttachNode value;
                    List<CydeTia.Graphics.ThreeDimensional.Models.Hulls.EntityAttachNode> nodes = new List<CydeTia.Graphics.ThreeDimensional.Models.Hulls.EntityAttachNode>();
                    // Each target is handled on its own, and the node list is cleared so nodes
                    // never pair across entities.
                    for (int ti = 0; ti < Targets.TargetUIDs.Count; ti++)
                    {
                        nodes.Clear();
                        e = ClientManager.EByID[Targets.TargetUIDs[ti]];
                        hull = e.GetHull();
                        // Sorted keys give a stable order, which decides which barrier nodes
                        // become neighbours and pair up below.
                        attachNodeNames = hull.SortedAttachNodeKeys;
                        for (int i = 0; i < attachNodeNames.Length; i++)
                        {
                            value = hull.EntityAttachNodes[attachNodeNames[i]];
                            // Compares the text before the first underscore, ignoring case:
                            // "Barrier_L" matches, but "barrierL" does not because it has no
                            // underscore.
                            string p = attachNodeNames[i].Split('_')[0];
                            if (string.Compare(p, "barrier", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                nodes.Add(value);
                            }
                        }
                        // A positive duration raises barriers; zero or less, the constructor
                        // default, only switches the matching nodes off.
                        if (Duration > 0)
                        {
                            int a, b;
                            // Nodes pair in sorted order (0–1, 2–3, …), so a hull needs an even
                            // number of barrier nodes.
                            for (int i = 0; i < nodes.Count; i += 2)
                            {
                                a = i + 1;
                                nodes[i].Live = 1;
                                nodes[a].Live = 1;
                                // The width comes from the first node's radius instead of Width.
                                ClientManager.AddObstacle(new O_Capsule(LineBatch.AddDoubleAttachedLine(nodes[i], nodes[a], nodes[i].Radius, Duration, Tint, LineData), Material), Factions, e.IsDynamic, Obstructs);
                                if (SoundCue != null)
                                    Audio.AudioManager.PlaySoundOnRay(SoundBank, SoundCue, nodes[i].GetPosition2D(), nodes[a].GetPosition2D());

                                // Node sprites use a fixed scale of 1, unlike the entity branch,
                                // which scales by Width over radius.
                                ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                                        ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, 1f, 1f, 0f, 0f, 0f, 0f, 0f, nodes[i]);
                                ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                                        ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, 1f, 1f, 0f, 0f, 0f, 0f, 0f, nodes[a]);
                            }
                        }
                        else
                        {
                            // Setting Live to 0 on every matching node clears them when no
                            // positive duration is given.
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                nodes[i].Live = 0;
                            }
                        }
                    }
                }
            }
            else
            {
                // Fixed-position mode makes each barrier end a new IANode, so the line has
                // attachable endpoints like the other branches.
                for (int i = 0; i < Positions.Length; i += 2)
                {
                    IANode a = ClientManager.AddIANode(Positions[i], Vector2.Zero, Vector2.Zero, Width, float.MaxValue);
                    IANode b = ClientManager.AddIANode(Positions[i + 1], Vector2.Zero, Vector2.Zero, Width, float.MaxValue);
                    ClientManager.AddObstacle(new O_Capsule(LineBatch.AddDoubleAttachedLine(a, b, Width, Duration, Tint, LineData), Material), Factions, false, Obstructs);
                    if (SoundCue != null)
                        Audio.AudioManager.PlaySoundOnRay(SoundBank, SoundCue, a.GetPosition2D(), b.GetPosition2D());

                    ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                            ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, 1f, 1f, 0f, 0f, 0f, 0f, 0f, a);
                    ClientManager.AddAnimatedSprite(SpriteAnim, AnimationType.Stop, Blend, Tint, Tint.A,
                            ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, Duration, 1f, 1f, 0f, 0f, 0f, 0f, 0f, b);
                }
            }
        }
        /// <summary>
        /// Replays the whole action, so everything DoActionLocal adds is created again.
        /// </summary>
        public override void FinishedOnJoinLogic()
        {
            DoActionLocal();
        }
        /// <summary>
        /// The clone shares Targets and every array (Positions, Obstructs, Factions, LineData) with
        /// the original by reference.
        /// </summary>
        public override EventAction Clone()
        {
            return new ABarrier(Targets, Duration, Factions, Tint, LineData, SpriteAnim, Blend, SoundBank, SoundCue, Material, Obstructs)
            {
                Positions = Positions,
                Width = Width,
                AttachToEntities = AttachToEntities
            };
        }
        /// <summary>
        /// Array fields print their type name, not their elements, because arrays use the default
        /// object ToString.
        /// </summary>
        public override string ToString()
        {
            return "[ABarrier] - "
                + "Duration: " + Duration
                + ", Tint: " + Tint
                + ", Material: " + Material
                + ", Obstructs: " + Obstructs
                + ", Factions: " + Factions
                + ", Width: " + Width;
        }
    }
}
