/*
 * Draws an ability's payload as a bar that follows whichever ability is bound to one button. The
 * constructor and OnAbilityBind set Max from the ability, and each Update eases Current toward the
 * ability's current payload before the base bar draws it. The bar subscribes to
 * EventManager.OnAbilityBind while it is in the manager. The Listening flag keeps the constructor
 * and AddControlToManager from subscribing twice.
 */
namespace CydeTia.GUI.Controls
{
    using System;

    using Microsoft.Xna.Framework;

    using CydeTia.Util;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Abilities;
    using CydeTia.Gameplay.Input;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Gameplay.EventSystem;

    public class UIPayloadBar : UIBar
    {
        public static Color Tint = new Color(0, 255, 0, 220);
        public static Color InfiniteTint = new Color(0, 255, 255, 220);

        private const float EaseSpeed = 0.2f;

        #region Fields

        public Ability Ability;
        public ButtonType Button;

        public float DesiredCurrent;

        private bool Listening;

        #endregion //Fields
        #region Constructors

        public UIPayloadBar(Ability ability, ButtonType button) : base( Alignment.Bottom, BlendType.Alpha, "hudPayloadBar", Tint, Tint, 0, 1f, 0f, null) {
            this.Ability = ability;
            this.Button = button;
            if (this.Ability != null) {
                // Max is at least 1, so an ability with MaxPayload 0 still gets a nonzero bar
                // range.
                this.Max = Math.Max((byte)1, this.Ability.MaxPayload);
            }

            AddListener();
        }

        #endregion //Constructors
        #region Methods

        public override void Update()
        {
            if (this.Ability != null) {
                // A BasePayload of 0 shows as a full bar in InfiniteTint instead of a payload
                // count.
                if (this.Ability.BasePayload == 0) {
                    this.Current = this.Max;
                    UIRectData[0].Tint = InfiniteTint;
                } else {
                    this.DesiredCurrent = this.Ability.CurrentPayload;
                    // Moves a fifth of the remaining gap per call, not scaled by time step: going
                    // from 0 toward 10, Current becomes 2, then 3.6, then 4.88.
                    this.Current += (this.DesiredCurrent - this.Current) * EaseSpeed;
                    UIRectData[0].Tint = Tint;
                }
            }

            base.Update();
        }

        public override void AddControlToManager() {
            AddListener();
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager() {
            RemoveListener();
            base.RemoveControlFromManager();
        }

        public void OnAbilityBind(Ability ability, ButtonType button)
        {
            if (button == this.Button)
            {
                // A null ability keeps the old Max and leaves Current where it is, since Update
                // then skips both branches.
                this.Ability = ability;

                if (this.Ability != null)
                {
                    this.Max = Math.Max((byte)1, this.Ability.MaxPayload);
                }
            }
        }

        private void AddListener() {
            if (!Listening) {
                EventManager.OnAbilityBind += OnAbilityBind;
                Listening = true;
            }
        }

        private void RemoveListener() {
            if (Listening) {
                EventManager.OnAbilityBind -= OnAbilityBind;
                Listening = false;
            }
        }

        #endregion //Methods
    }
}
