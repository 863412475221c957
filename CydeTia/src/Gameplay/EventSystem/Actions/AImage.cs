/*
 * Event action that queues an image on ImageSequencer, moving from initial to final position,
 * scale, colour and alpha over the in and out times. Textures load only while the static
 * LoadAssets flag is set. Clone raises the flag and the constructor clears it after one load, so
 * an instance built directly without the flag keeps a null Texture. DoActionLocal then queues a
 * null entry instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GameStateManagement;
using CydeTia.GUI;
using CydeTia.GUI.Controls;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AImage : EventAction
    {
        /// <summary>
        /// Read and cleared by the next constructor call, so it covers exactly one instance.
        /// </summary>
        public static bool LoadAssets;

        protected string Image;
        public float InTime;
        public float OutTime;
        public Vector2 InitPos, FinalPos;
        public Vector2 InitScale, FinalScale;
        public Color InitColor, FinalColor;
        public float InitAlpha, FinalAlpha;
        public Alignment Align;

        protected Texture2D Texture;

        /// <summary>
        /// Defaults: position (-1, 1) throughout, scale (2, 2), colour black to white, alpha 0 to
        /// 1.
        /// </summary>
        public AImage(string image, float inTime = 1f, float outTime = 1f, Alignment alignment = CydeTia.GUI.Alignment.Center)
            : this(image, inTime, outTime, new Vector2(-1f, 1f), new Vector2(-1f, 1f), new Vector2(2f, 2f), new Vector2(2f, 2f), Color.Black, Color.White, 0f, 1f, alignment)
        {
        }

        /// <summary>
        /// Same defaults, but the tint is used as both start and end colour.
        /// </summary>
        public AImage(string image, Color tint, float inTime = 1f, float outTime = 1f, Alignment alignment = CydeTia.GUI.Alignment.Center)
            : this(image, inTime, outTime, new Vector2(-1f, 1f), new Vector2(-1f, 1f), new Vector2(2f, 2f), new Vector2(2f, 2f), tint, tint, 0f, 1f, alignment)
        {
        }

        public AImage(string image, float inTime, float outTime, Vector2 iPos, Vector2 fPos, Vector2 iSize, Vector2 fSize, Color iCol, Color fCol, float iAlpha = 0f, float fAlpha = 1f,
            Alignment align = CydeTia.GUI.Alignment.Center)
        {
            Image = image;
            InTime = inTime;
            OutTime = outTime;
            InitPos = iPos;
            FinalPos = fPos;
            InitScale = iSize;
            FinalScale = fSize;
            InitColor = iCol;
            FinalColor = fCol;
            InitAlpha = iAlpha;
            FinalAlpha = fAlpha;
            Align = align;
            if (LoadAssets)
            {
                if (image != null)
                {
                    // Loads from the active gameplay screen's content manager under
                    // Textures\Images.
                    Texture = GameScreenManager.ActiveGameplayScreen.Content.Load<Texture2D>("Textures\\Images\\" + image);
                }
                // Cleared even when image is null, so the flag never carries over to a later
                // instance.
                LoadAssets = false;
            }
        }

        public override void DoActionLocal()
        {
            if (Texture != null)
            {
                ImageSequencer.AddImage(new TransitionFrame(new UITexture(Texture, Align), InTime, OutTime, InitPos, FinalPos, InitScale, FinalScale, InitColor, FinalColor, InitAlpha, FinalAlpha), Texture);
            }
            else
            {
                // With no texture, a null frame and null texture are still queued.
                ImageSequencer.AddImage(null, null);
            }
        }

        public override EventAction Clone()
        {
            // Makes the copy built below load its texture.
            LoadAssets = true;
            return new AImage(Image, InTime, OutTime, InitPos, FinalPos, InitScale, FinalScale, InitColor, FinalColor, InitAlpha, FinalAlpha, Align);
        }

        public override string ToString()
        {
            return "[AImage] - Image: " + Image + ", Align: " + Align;
        }
    }
}
