/*
 * Binds a fill bar to one statistic of an entity looked up by EntityUID in ClientManager.EByID.
 * Each Update eases Current, Min and Max toward the entity's values, then recolours the vertex.
 * Colour channels blend from Tint at empty to TintCursorOver at full. Alpha comes either from the
 * same blend or from an eased distance to PassiveRatio. The base Update then sets the bar's length
 * from the eased values.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using System;

namespace CydeTia.GUI.Controls
{
    public class UIStatBar : UIBar
    {
        #region Definitions
        /// <summary>
        /// AlphaEaseSpeed is a fixed fraction per call, so the passive alpha eases per update
        /// rather than per unit of time.
        /// </summary>
        public const float AlphaEaseSpeed = .175f;

        #endregion
        #region Instance Fields
        public ushort EntityUID;
        public StatType StatType;
        public StatBarType BarType;
        public float EaseSpeed;

        public float PassiveRatio;
        public bool PassiveAlphaEnabled;
        public float CurrentAlphaLerp;
        /// <summary>
        /// PassiveAlpha applies when the fill sits at PassiveRatio, and ActiveAlpha applies as it
        /// moves away from it.
        /// </summary>
        public byte PassiveAlpha, ActiveAlpha;

        #endregion

        #region Constructors
        
        public UIStatBar(Alignment alignment, BlendType blend, string animation, Color emptyTint, Color fullTint,
            byte passiveAlpha, byte activeAlpha, ushort entityUID, StatType statType, StatBarType barType, float easeSpeed, float passiveRatio)
            : base(alignment, blend, animation, emptyTint, emptyTint, 0f, 1f, 0f, null)
        {
            EntityUID = entityUID;
            StatType = statType;
            BarType = barType;
            EaseSpeed = easeSpeed;
            TintCursorOver = fullTint;
            PassiveAlphaEnabled = true;
            PassiveAlpha = passiveAlpha;
            ActiveAlpha = activeAlpha;
            PassiveRatio = passiveRatio;
        }
        public UIStatBar(Alignment alignment, BlendType blend, string animation, Color emptyTint, Color fullTint, 
            ushort entityUID, StatType statType, StatBarType barType, float easeSpeed)
            : base(alignment, blend, animation, emptyTint, emptyTint, 0f, 1f, 0f, null)
        {
            EntityUID = entityUID;
            StatType = statType;
            BarType = barType;
            EaseSpeed = easeSpeed;
            TintCursorOver = fullTint;
            PassiveAlphaEnabled = false;
        }

        #endregion

        #region Public Methods
        public override void Update()
        {
            // If the entity is gone, the bar keeps its last vertex data, and base.Update is
            // skipped as well.
            if (!ClientManager.EByID.Keys.Contains(EntityUID))
                return;

            // The per-call easing fraction comes from EaseSpeed and ClientManager.TS. Each eased
            // value then moves that fraction of the way to its target: with lerp 0.2, Current 50
            // and target 100 it becomes 60.
            float lerp = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(EaseSpeed, ClientManager.TS);

            // A Shield bar with this range type tracks the entity's HP from 0 to MaxHP instead of
            // reading the Statistics table.
            if (StatType == StatType.Shield && BarType == StatBarType.AbsoluteMinToAbsoluteMax)
            {
                Entity e = ClientManager.EByID[EntityUID];
            
                Current += (e.CurrentHP - Current) * lerp;
                Min += (0 - Min) * lerp;
                Max += (e.MaxHP - Max) * lerp;
            }
            else
            {
                Statistic stat = ClientManager.EByID[EntityUID].Statistics.Stats[(int)StatType];

                // Current is eased before Min and Max, so its setter caps it against the previous
                // update's Max.
                Current += (stat.Current - Current) * lerp;
                switch (BarType)
                {
                    case StatBarType.MinToMax:
                        Min += (stat.Min - Min) * lerp;
                        Max += (stat.Max - Max) * lerp;
                        break;

                    case StatBarType.MaxToAbsoluteMax:
                        // MaxToAbsoluteMax shows only the part between the stat's Max and its
                        // AbsoluteMax.
                        Min += (stat.Max - Min) * lerp;
                        Max += (stat.AbsoluteMax - Max) * lerp;
                        break;

                    case StatBarType.AbsoluteMinToAbsoluteMax:
                        Min += (stat.Min - Min) * lerp;
                        Max += (stat.AbsoluteMax - Max) * lerp;
                        break;

                    default:
                        break;
                }
            }

            float fillratio = (Current - Min) * LengthNormalizeFactor;
            fillratio = MathHelper.Clamp(fillratio, 0f, 1f);

            // Each channel is a linear blend from empty to full. An empty R of 200, a full R of 0
            // and fill 0.5 give 100.
            UIRectData[0].Tint.R = (byte)(Tint.R - (Tint.R - TintCursorOver.R) * fillratio);
            UIRectData[0].Tint.G = (byte)(Tint.G - (Tint.G - TintCursorOver.G) * fillratio);
            UIRectData[0].Tint.B = (byte)(Tint.B - (Tint.B - TintCursorOver.B) * fillratio);
            if (PassiveAlphaEnabled)
            {
                // The fourth root of the distance from PassiveRatio makes small departures show
                // quickly. With PassiveRatio 1 and fill 0.9 the target is 0.1^0.25 ≈ 0.56, and at
                // exactly PassiveRatio it is 0, which gives PassiveAlpha.
                CurrentAlphaLerp += ((float)Math.Pow(Math.Abs(PassiveRatio - fillratio), .25f) - CurrentAlphaLerp) * AlphaEaseSpeed;
                UIRectData[0].Tint.A = (byte)MathHelper.Lerp(PassiveAlpha, ActiveAlpha, CurrentAlphaLerp);
            }

            else
                UIRectData[0].Tint.A = (byte)(Tint.A - (Tint.A - TintCursorOver.A) * fillratio);
            // Runs last so the base length and ULength use the values eased in this call.
            base.Update();
        }

        #endregion
    }
}
