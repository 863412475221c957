/*
 * Shows an entity's name, found through UID, as a shadowed label. It stays current while active by
 * handling EventManager.OnNameChange. The handler is attached when the tag is added to the manager
 * and detached when it is removed or hidden. At those times the current name is also read from
 * ClientManager.EByID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.GUI.Controls
{
    public class UINameTag : UIShadowedLabel
    {
        public ushort UID;

        public UINameTag(ushort uid, Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint,
                               string text, bool isFontVertical = false, UIGameScreen owningScreen = null)
            : base(alignment, blendType, font, tint, cursorOverTint, text, isFontVertical, owningScreen)
        {
            UID = uid;
        }

        /// <summary>
        /// Changes for other entities are ignored, and so are changes that arrive while the tag is
        /// inactive.
        /// </summary>
        public void OnNameChange(ushort uid, string name)
        {
            //UID - unique id of the affected entity.
            //Name - The new name of the entity.

            if (uid == UID && IsActive)
            {
                SetText(name);
            }
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            // The multiplier is squared, so the tag fades faster than linearly. For example, 0.5
            // becomes 0.25.
            base.SetAlphaMultiplier(multiplier * multiplier);
        }

        public override void AddControlToManager()
        {
            // IsActive is checked before the base call. So the name is refreshed and the handler
            // attached only when the tag was inactive at the time of the call.
            if (!IsActive)
            {
                SetText(ClientManager.EByID[UID].Name);
                EventManager.OnNameChange += OnNameChange;
            }
            base.AddControlToManager();
        }
        public override void RemoveControlFromManager()
        {
            // The handler is detached only while active, pairing with the attach in
            // AddControlToManager.
            if (IsActive)
            {
                EventManager.OnNameChange -= OnNameChange;
            }
            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            if (IsActive)
            {
                EventManager.OnNameChange -= OnNameChange;
            }
            base.Hide();
        }

    }
}
