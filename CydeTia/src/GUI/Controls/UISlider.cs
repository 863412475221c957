/*
 * Draws a horizontal slider from one array of UI rects and edits a float between Min and Max with
 * the mouse, left and right buttons or a gamepad. The constructor builds the rects through
 * InitUIRects, and UpdateDisplayRect then lays them out inside the display rectangle and saves the
 * narrowed area that mouse input maps against. OnSelect grants input focus and opens an invisible
 * pop-up. While focus is held, Update routes to the mouse/keyboard or gamepad handler, and each
 * handler sets Current and calls UpdateKnob to move the knob and raise ValueChanged. When the
 * pop-up exits, ValueSelected receives the final value and focus is dropped.
 */
using System;

using Microsoft.Xna.Framework;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// Slot layout of UIRectData: slot 0 is the knob, slots 1 and 2 are the two end pieces, slot 3
    /// is the body bar, and slot 4 onward holds one notch per division.
    /// </summary>
    public class UISlider : UIControl
    {
        #region Consts.

        private const float RightStickSlideSpeed = 0.02f;
        #endregion

        #region Properties

        #region Public Properties

        public float                 Min, Max;
        /// <summary>
        /// Cached 1 / (Max - Min), so (Current - Min) * MinToMaxReciprocal is Current's 0..1
        /// position; it is computed only in the constructor, not when Min or Max are assigned
        /// later.
        /// </summary>
        private float                MinToMaxReciprocal;
        public float                 Current;
        public int                   NumDivisions;
        /// <summary>
        /// Cached 1 / NumDivisions, which turns a division index back into a 0..1 fraction; with
        /// zero divisions it is float infinity, and the only use is in spacing for a notch loop
        /// that never runs.
        /// </summary>
        private float                NumDivisionsReciprocal;
        
        public float                 EndHeightRatio;
        public float                 EndWidthRatio;
        public float                 KnotchHeightRatio, KnotchWidthRatio;
        /// <summary>
        /// Knob thickness per unit of knob length; InitUIRects derives it from the knob sprite's
        /// first pixel rect and the aspect ratio.
        /// </summary>
        public float                 KnobHeightToWidthRatio;
        #endregion

        #region Private Properties

        /// <summary>
        /// The display rectangle minus the body strip height and half a knob thickness on each
        /// side; the mouse handler maps cursor X across this area.
        /// </summary>
        private RectangleF           AdjustedDisplayRect;
        /// <summary>
        /// Set by OnSelect and cleared by the pop-up's exit logic; Update does nothing while it is
        /// false.
        /// </summary>
        private bool                 HasInputFocus;
        #endregion

        #region Event(s)
        /// <summary>
        /// Raised from UpdateKnob with Current on every handled input update, whether or not the
        /// value changed.
        /// </summary>
        public FloatInDelegate       ValueChanged;
        public FloatInDelegate       ValueSelected;
        #endregion

        #endregion
        #region Constructor(s)
        public UISlider(BlendType blendType,
                        string endTexture, string bottomTexture, string knotchTexture, string knobTexture, Color tint, Color highlightTint,
                        float endHeightRatio, float endWidthRatio, float knotchHeightRatio, float knotchWidthRatio, float min, float max,
                        float current, int numDivisions, UIGameScreen owningScreen)
        {
            Blend = blendType;
            Tint = tint;
            TintCursorOver = highlightTint;

            Min = min;
            Max = max;
            MinToMaxReciprocal = 1f / (max - min);
            Current = current;
            NumDivisions = numDivisions;
            NumDivisionsReciprocal = 1f / numDivisions;
            EndHeightRatio = endHeightRatio;
            EndWidthRatio = endWidthRatio;
            KnotchHeightRatio = knotchHeightRatio;
            KnotchWidthRatio = knotchWidthRatio;
            OwningScreen = owningScreen;

            InitUIRects(endTexture, bottomTexture, knotchTexture, knobTexture, tint);
        }
        /// <summary>
        /// Theme variant: the border sprite serves for the ends, the body and the notches, and the
        /// theme's slider knob sprite serves for the knob.
        /// </summary>
        public UISlider(BlendType blendType, UITheme theme, float min, float max, float current, int numDivisions, UIGameScreen owningScreen)
            : this(blendType, theme.Border, theme.Border, theme.Border, theme.SliderKnob, theme.BorderTint, theme.BorderHighlight, 
                   theme.SliderEndHeightRatio, theme.SliderEndWidthRatio, theme.SliderKnotchHeightRatio, theme.SliderKnotchWidthRatio, 
                   min, max, current, numDivisions, owningScreen)
        {
        }
        private void InitUIRects(string endTexture, string bottomTexture, string knotchTexture, string knobTexture, Color tint)
        {
            #region Object Declarations
            AnimationData2D endData = SpriteSheetManager.UISheet.Animations[endTexture];
            AnimationData2D bottomData = SpriteSheetManager.UISheet.Animations[bottomTexture];
            AnimationData2D knotchData = SpriteSheetManager.UISheet.Animations[knotchTexture];
            AnimationData2D knobData = SpriteSheetManager.UISheet.Animations[knobTexture];
            #endregion

            // Example: 4 divisions give 8 rects, with notches in slots 4 through 7.
            UIRectData = new VertexUIRect[NumDivisions + 4]; // + 4 for end parts

            UIRectData[0].Direciton = new Vector2(0, -1);
            UIRectData[0].ULength = 1f;
            UIRectData[0].UOffset = 0;
            UIRectData[0].Tint = tint;
            UIRectData[0].TexCoordLoc = knobData.Locations[0];
            UIRectData[0].TexCoordSize = knobData.Size;
            KnobHeightToWidthRatio = knobData.PixelRects[0].Height / (knobData.PixelRects[0].Width * ClientManager.AspectRatio);

            UIRectData[1].Direciton = new Vector2(0, -1); //Top rect
            UIRectData[1].ULength = 1f;
            UIRectData[1].UOffset = 0;
            UIRectData[1].Tint = tint;
            UIRectData[1].TexCoordLoc = endData.Locations[0];
            UIRectData[1].TexCoordSize = endData.Size;

            UIRectData[2].Direciton = new Vector2(0, -1); //Bottom rect
            UIRectData[2].ULength = 1f;
            UIRectData[2].UOffset = 0;
            UIRectData[2].Tint = tint;
            UIRectData[2].TexCoordLoc = endData.Locations[0];
            UIRectData[2].TexCoordSize = endData.Size;

            UIRectData[3].Direciton = new Vector2(1, 0); //Body rect
            UIRectData[3].ULength = 1f;
            UIRectData[3].UOffset = 0;
            UIRectData[3].Tint = tint;
            UIRectData[3].TexCoordLoc = bottomData.Locations[0];
            UIRectData[3].TexCoordSize = bottomData.Size;

            for(int c = 4; c < UIRectData.Length; ++c)
            {
                //Knotches
                UIRectData[c].Direciton = new Vector2(0, -1); //Body rect
                UIRectData[c].ULength = 1f;
                UIRectData[c].UOffset = 0;
                UIRectData[c].Tint = tint;
                UIRectData[c].TexCoordLoc = knotchData.Locations[0];
                UIRectData[c].TexCoordSize = knotchData.Size;
            }
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            #region Object Declarations
            RectangleF      drawRect = DisplayRectangle;
            #endregion

            // The body strip lies along the lower edge, and its thickness is the full width times
            // EndWidthRatio; example: position (0, 1), size (1, 0.2) and ratio 0.05 give thickness
            // 0.05 and Position.Y 0.85.
            UIRectData[3].Height = drawRect.Size.X * EndWidthRatio;
            UIRectData[3].Position.Y = drawRect.Position.Y - drawRect.Size.Y + UIRectData[3].Height;

            drawRect.Size.Y -= UIRectData[3].Height;
            float bottom = drawRect.Position.Y - drawRect.Size.Y;

            // Both ends share one length and top; with EndHeightRatio 1 they fill the remaining
            // 0.15 of height, up to Y 1.0.
            UIRectData[1].Length = drawRect.Size.Y * EndHeightRatio;
            UIRectData[1].Position.Y = bottom + UIRectData[1].Length;
            UIRectData[2].Length = UIRectData[1].Length;
            UIRectData[2].Position.Y = UIRectData[1].Position.Y;
            
            float knotchHeight = drawRect.Size.Y * KnotchHeightRatio;
            float bottomKnotch = bottom + knotchHeight;

            // The knob reaches from the end tops down to the notch tops; example with
            // KnotchHeightRatio 0.5: notches are 0.075 tall, so the knob spans from 1.0 down to
            // 0.925.
            UIRectData[0].Position.Y = UIRectData[1].Position.Y;
            UIRectData[0].Length = UIRectData[1].Position.Y - bottomKnotch;
            UIRectData[0].Height = UIRectData[0].Length * KnobHeightToWidthRatio;

            // Half a knob thickness is trimmed from each side, so the ends, the notches and the
            // mouse mapping all use the narrowed width.
            drawRect.Position.X += UIRectData[0].Height * 0.5f;
            drawRect.Size.X -= UIRectData[0].Height;
            // Knob X runs from the left edge plus one knob thickness at Min to the right edge at
            // Max; UpdateKnob repeats this formula, so change both together.
            UIRectData[0].Position.X = MathHelper.Lerp(DisplayRectangle.Position.X + UIRectData[0].Height, DisplayRectangle.Position.X + DisplayRectangle.Size.X, (Current - Min) * MinToMaxReciprocal);

            float endWidth = drawRect.Size.X * EndWidthRatio;
            float endWidthHalf = endWidth * 0.5f;
            float knotchWidth = drawRect.Size.X * KnotchWidthRatio;

            UIRectData[1].Height = endWidth;
            UIRectData[1].Position.X = drawRect.Position.X + endWidthHalf; 
            UIRectData[2].Height = endWidth;
            UIRectData[2].Position.X = drawRect.Position.X + drawRect.Size.X + endWidthHalf;
            UIRectData[3].Position.X = drawRect.Position.X - endWidthHalf;
            UIRectData[3].Length = drawRect.Size.X + endWidth;



            // Notches are spaced evenly: the first sits one interval in from the left and the last
            // at the right edge of the narrowed area, both shifted by half a notch width.
            float separatorInterval = drawRect.Size.X * NumDivisionsReciprocal;
            float divPos = drawRect.Position.X + separatorInterval + (0.5f * knotchWidth);
            float halfKnotchHeight = knotchHeight * 0.5f;
            float knotchHeightBottom = bottom + halfKnotchHeight;
            for(int c = 4; c < UIRectData.Length; ++c)
            {
                UIRectData[c].Height = knotchWidth;
                UIRectData[c].Position.X = divPos;

                // With an odd division count every notch is full height; with an even count, even
                // slots are half height. Example: 4 divisions fill slots 4 to 7 as half, full,
                // half, full, so the middle and last notches are full.
                if(c % 2 != 0 || (NumDivisions % 2 != 0))
                {
                    UIRectData[c].Length = knotchHeight;
                    UIRectData[c].Position.Y = bottomKnotch;
                }
                else
                {
                    // A half-height notch keeps the same bottom edge as a full one, because its
                    // top is lowered by the same half height.
                    UIRectData[c].Length = halfKnotchHeight;
                    UIRectData[c].Position.Y = knotchHeightBottom;
                }
                divPos += separatorInterval;
            }

            AdjustedDisplayRect = drawRect;
        }
        private void UpdateKnob()
        {
            // Same knob X formula as in UpdateDisplayRect, so the knob follows Current between
            // layouts.
            UIRectData[0].Position.X = MathHelper.Lerp(DisplayRectangle.Position.X + UIRectData[0].Height, DisplayRectangle.Position.X + DisplayRectangle.Size.X, (Current - Min) * MinToMaxReciprocal); ;
            if(ValueChanged != null)
            {
                ValueChanged(Current);
            }
        }
        public override void Update()
        {
            if(!HasInputFocus)
            {
                return;
            }
            if(OwningScreen != null)
            {
                #region Mouse Case
                // The cursor must be over the slider for either handler to run, the gamepad
                // handler included.
                if (DisplayRectangle.Intersects(UIManager.Cursor.Position))
                {
                    if (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse)
                    {
                        KeyboardMouseUpdate();
                    }
                    else
                    {
                        GamepadUpdate();
                    }
                }
                #endregion
            }
        }
        private void KeyboardMouseUpdate()
        {
            if(SKeyboard.MouseDelta.LengthSquared() > 0)
            {
                if (NumDivisions != 0)
                {
                    int endID = 0;
                    // Adding 0.5 before truncating rounds to the nearest division; example: 4
                    // divisions with the cursor 60% across give 2.4 + 0.5 = 2.9, so index 2 and
                    // Current at the midpoint of Min and Max.
                    endID = (int)(MathHelper.Clamp((UIManager.Cursor.Position.X - AdjustedDisplayRect.Position.X) / AdjustedDisplayRect.Size.X, 0, 1) * NumDivisions + 0.5f);
                    Current = MathHelper.Lerp(Min, Max, endID * NumDivisionsReciprocal);
                }
                else
                {
                    Current = MathHelper.Lerp(Min, Max, MathHelper.Clamp((UIManager.Cursor.Position.X - AdjustedDisplayRect.Position.X) / AdjustedDisplayRect.Size.X, 0, 1));
                }
            }
            else if (NumDivisions != 0)
            {
                int nextID = 0;
                nextID += InputManager.UIController.Buttons.Left.State == ButtonWrapperState.JustReleased ? -1 : 0;
                nextID += InputManager.UIController.Buttons.Right.State == ButtonWrapperState.JustReleased ? 1 : 0;


                // Rounds Current to its nearest division before stepping; example: Min 0, Max 10,
                // 5 divisions and Current 6.1 give 3.05, so index 3, and a Right release then
                // gives index 4 and Current 8.
                float nextValue = ((Current - Min) / (Max - Min)) * NumDivisions;
                int nextDiv = (int)(nextValue + 0.5f);

                nextDiv += nextID;
                nextDiv = (int)MathHelper.Clamp(nextDiv, 0, NumDivisions);
                Current = MathHelper.Lerp(Min, Max, nextDiv * NumDivisionsReciprocal);
            }
            else
            {
                int direction = 0;
                direction += InputManager.UIController.Buttons.Left.State == ButtonWrapperState.Pressed ? -1 : 0;
                direction += InputManager.UIController.Buttons.Right.State == ButtonWrapperState.Pressed ? 1 : 0;


                // Moves 1% of the range per update while a button reads Pressed; unlike the
                // gamepad path, this step is not scaled by ClientManager.TS.
                float deltaValue = direction * (Max - Min) * RightStickSlideSpeed * .5f;
                // Update the value
                Current += deltaValue;
                // Clamp
                Current = MathHelper.Clamp(Current, Min, Max);
            }
            UpdateKnob();
        }
        private void GamepadUpdate()
        {
            #region Object Declarations
            float LeftFlickDirection = InputManager.UIController.Buttons.LeftStickFlick.Direction.X;
            float stickValue = InputManager.UIController.ThumbSticks.Left.X;
            #endregion

            if (NumDivisions != 0)
            {
                // Stepped mode moves one division per completed flick; a direction X of zero or
                // below counts as a step down.
                if (InputManager.UIController.Buttons.LeftStickFlick.State == ButtonWrapperState.JustReleased)
                {
                    float nextValue = ((Current - Min) / (Max - Min)) * NumDivisions;
                    int nextDiv = (int)(nextValue + 0.5f);
                    if (LeftFlickDirection > 0)
                    {
                        ++nextDiv;
                    }
                    else
                    {
                        --nextDiv;
                    }
                    nextDiv = (int)MathHelper.Clamp(nextDiv, 0, NumDivisions);
                    Current = MathHelper.Lerp(Min, Max, nextDiv * NumDivisionsReciprocal);
                    UpdateKnob();
                }
            }
            else
            {
                // Example: a range of 10 at full deflection adds 0.2 times ClientManager.TS per
                // update before clamping.
                float deltaValue = stickValue * (Max - Min) * RightStickSlideSpeed * ClientManager.TS;
                // Update the value
                Current += deltaValue;
                // Clamp
                Current = MathHelper.Clamp(Current, Min, Max);
                UpdateKnob();
            }
        }
        /// <summary>
        /// Event that is triggered when the player selects this slider for modification.
        /// </summary>
        public override void OnSelect()
        {
            #region Object Declarations
            HasInputFocus = true;
            UIManager.SliderActive = true;
            UIManager.OnSelect(this);
            #endregion

            // The pop-up covers exactly the slider's rectangle and is made invisible below, so it
            // only handles input and exit.
            UIPopUpScreen pop = GameScreenManager.CreatePopUp(OwningScreen, null, 1f, false, this,
                                                              DisplayRectangle.TopLeft, DisplayRectangle.Size, new string[] { "" })
                                                              .SetTransitionEdges(UIPopUpScreen.AllEdges);
            pop.TransitionInDuration *= .25f;
            pop.TransitionOutDuration *= .25f;
            pop.MainControl.SetForegroundColor(Color.Transparent);
            pop.MainControl.SetBackgroundAlpha(0);

            // On exit the chosen value is reported first, and focus is released after it.
            pop.OnExitLogic = delegate()
            {
                if (ValueSelected != null)
                {
                    ValueSelected(Current);
                }
                HasInputFocus = false;
                UIManager.SliderActive = false;
            };

            // Releasing A confirms the value through the pop-up's Back call.
            pop.HandleInputLogic = delegate()
            {
                if(InputManager.UIController.Buttons.A.State == ButtonWrapperState.JustReleased)
                {
                    pop.Back(true);
                }
            };
        }
        #endregion
    }
}
