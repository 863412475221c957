/*
 * Draws a row of four equal-width segments across its display rect, one for each slot of the local
 * ship's beacon target list, and lights the segments whose slot holds this bar's target UID. The
 * constructor sets the tint and builds the four rects from the first frame of a UI sprite-sheet
 * animation, and UpdateDisplayRect lays them out side by side. The Gemini apply and remove events
 * recompute which segments are lit. Event subscription follows the control's active state:
 * handlers are added when the control is added while inactive, and dropped on removal or hide
 * while active. The bar draws only while at least one segment is lit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;

namespace CydeTia.GUI.Controls
{
    public class UIGeminiBar : UIControl
    {
        #region Fields

        /// <summary>
        /// Set by ResetNotches when any beacon slot matches TargetUID and checked by ShouldDraw. It
        /// starts false, so the bar stays hidden until a matching apply or remove event arrives.
        /// </summary>
        private bool BeaconActive;

        /// <summary>
        /// Compared against both the event's hit UID and each entry of the local ship's beacon
        /// target list.
        /// </summary>
        public ushort TargetUID;

        #endregion Fields

        #region Constructors

        public UIGeminiBar(string animation, Color tint, ushort targetUID)
        {
            Tint = tint;
            TintCursorOver = tint;

            TargetUID = targetUID;

            InitializeRects(animation);
        }

        #endregion Constructors

        #region Methods

        private void InitializeRects(string animation)
        {
            // ResetNotches lights the segment whose index equals the matching beacon slot's index.
            UIRectData = new VertexUIRect[4];

            AnimationData2D data = SpriteSheetManager.UISheet.Animations[animation];

            for (int i = 0; i < UIRectData.Length; i++)
            {
                UIRectData[i].Direciton = new Vector2(1, 0);

                // Every segment uses only the animation's first frame.
                UIRectData[i].TexCoordLoc = data.Locations[0];
                UIRectData[i].TexCoordSize = data.Size;

                UIRectData[i].Tint = Tint;

                UIRectData[i].ULength = 1;
            }
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            // Each segment is a quarter of the width, one quarter for each of the four segments.
            float length = rect.Size.X * 0.25f;

            float startX = rect.Left;
            float endX = rect.Right;
            
            for (int i = 0; i < UIRectData.Length; i++)
            {
                // The factor i/4 gives 0, 0.25, 0.5 and 0.75. For a rect from x=100 to x=300, the
                // segments start at 100, 150, 200 and 250 and, being 50 wide, tile the rect
                // without gaps.
                float factor = (float)i / UIRectData.Length;

                UIRectData[i].Position.X = MathHelper.Lerp(startX, endX, factor);
                UIRectData[i].Position.Y = rect.Position.Y;

                UIRectData[i].Length = length;
                UIRectData[i].Height = rect.Size.Y;
            }

            base.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            // Subscribes only when not already active, so adding an active control does not
            // register the handlers a second time.
            if (!IsActive)
            {
                EventManager.OnGeminiApply += OnGeminiApply;
                EventManager.OnGeminiRemove += OnGeminiRemove;
            }
            base.AddControlToManager();
        }
        public override void RemoveControlFromManager()
        {
            if (IsActive)
            {
                EventManager.OnGeminiApply -= OnGeminiApply;
                EventManager.OnGeminiRemove -= OnGeminiRemove;
            }
            base.RemoveControlFromManager();
        }
        public override void Hide()
        {
            // Hiding unsubscribes in the same way as removal.
            if (IsActive)
            {
                EventManager.OnGeminiApply -= OnGeminiApply;
                EventManager.OnGeminiRemove -= OnGeminiRemove;
            }
            base.Hide();
        }

        public override bool ShouldDraw()
        {
            return BeaconActive && base.ShouldDraw();
        }

        private void OnGeminiApply(ushort ownerUID, ushort hitUID, byte numBeacon)
        {
            // Reacts only to beacons owned by the local ship that hit this bar's target.
            if (hitUID == TargetUID && ownerUID == ClientManager.LocalShip.UID)
            {
                ResetNotches();
            }
        }
        private void OnGeminiRemove(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess)
        {
            if (hitUID == TargetUID && ownerUID == ClientManager.LocalShip.UID)
            {
                ResetNotches();
            }
        }

        private void ResetNotches()
        {
            // First hides every segment, then re-lights each beacon slot that holds TargetUID. For
            // example, a list of [7, 3, 7] with TargetUID 7 lights segments 0 and 2.
            Entity entity = ClientManager.LocalShip;

            for (int i = 0; i < UIRectData.Length; i++)
            {
                UIRectData[i].Tint.A = 0;
            }

            BeaconActive = false;

            for (int i = 0; i < entity.BeaconTargetUIDS.Count; i++)
            {
                if (entity.BeaconTargetUIDS[i] == TargetUID)
                {
                    UIRectData[i].Tint.A = 255;
                    BeaconActive = true;
                }
            }
        }

        #endregion Methods
    }
}
