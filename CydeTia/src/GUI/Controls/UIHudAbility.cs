/*
 * A HUD slot for the ability bound to one button. It stacks an icon bar, a tinted backing bar and
 * a cooldown bar on the same rectangle, plus a count label for deploy abilities. Update fills the
 * two bars from the ability's own cooldown or the owner's global cooldown, whichever is showing.
 * The slot listens to EventManager.OnAbilityBind; when its button gets a new ability, it
 * unregisters its children, rebuilds them with InitControls and, if active, registers and lays
 * them out again. The subscription follows manager add and remove, and the Listening flag keeps it
 * from being added twice.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using CydeTia.GUI;

namespace CydeTia.GUI.Controls
{
    public class UIHudAbility : UIControl
    {
        /// <summary>
        /// Backing alpha at a full bar; it scales down linearly as the bar empties.
        /// </summary>
        public const byte MaxCooldownBackAlpha = 50;

        private UIBar Icon, CooldownBack, CooldownBar;
        private UIShadowedLabel DeploysLeft;

        /// <summary>
        /// Cached so the label text is only rebuilt when the count actually changes.
        /// </summary>
        private int LastDeploysLeft;

        public Ability Ability;
        public ButtonType Button;
        private bool Listening;

        public UIHudAbility(Ability ability, ButtonType button, Alignment alignment = Alignment.Left)
        {
            Ability = ability;
            Button = button;
            Alignment = alignment;
            // InitControls reads Ability, so Ability must be assigned before it runs.
            InitControls();
            UIRectData = new Graphics.TwoDimensional.GUI.Vertices.VertexUIRect[0];

            // Subscribes at construction, so binds are heard even before the slot is added to a
            // manager.
            AddListener();
        }

        private void InitControls()
        {
            // Defaults for a null ability: a "blank" icon and a fully transparent tint, with no
            // count label.
            string iconName = "blank";
            Color cooldownTint = new Color(0, 0, 0, 0); // Black, see-through

            if (Ability != null)
            {
                iconName = Ability.GetIcon();
                cooldownTint = AbilityManager.AbilityAlignmentColors[Ability.Alignment];

                // Only deploy abilities get a count label, so DeploysLeft stays null for every
                // other kind.
                if (Ability is DeployAbility)
                {
                    LastDeploysLeft = (Ability as DeployAbility).DeploysLeft;
                    DeploysLeft = new UIShadowedLabel(Alignment.Center,
                        BlendType.Alpha,
                        UIThemes.StandardLargeFont.Font,
                        Color.White,
                        Color.White,
                        LastDeploysLeft.ToString());
                }
            }

            // The icon keeps a fixed grey, partly transparent tint and is always left aligned,
            // while both cooldown bars use the slot's Alignment.
            Icon = new UIBar(
                Alignment.Left,
                BlendType.Alpha,
                iconName,
                new Color(128, 128, 128, 160),
                new Color(128, 128, 128, 160),
                0.0f,
                1.0f,
                1.0f);

            CooldownBack = new UIBar(
                Alignment,
                BlendType.Alpha,
                "solid",
                cooldownTint,
                cooldownTint,
                0.0f,
                1.0f,
                1.0f);
            // Uses the icon texture again, tinted with the ability's alignment colour, so the
            // filled part shows a coloured copy of the icon over the grey one.
            CooldownBar = new UIBar(
                Alignment,
                BlendType.Alpha,
                iconName,
                cooldownTint,
                cooldownTint,
                0.0f,
                1.0f,
                1.0f);
        }

        public override void Update()
        {
            if (Ability != null)
            {
                Entity owner = ClientManager.EByID[Ability.OwnerUID];

                // The ability's own cooldown is shown when it outlasts the global one, or when the
                // ability has no global cooldown. For example, 2 s left of an 8 s cooldown gives 1
                // - 2/8 = 0.75; otherwise 0.5 s left of a 1 s global cooldown gives 0.5.
                if (Ability.CooldownRemaining > owner.GlobalCooldown.CooldownRemaining || Ability.GlobalCooldown == 0.0f)
                {
                    CooldownBar.Current = 1.0f - (Ability.CooldownRemaining / Ability.Cooldown);
                }
                else if (Ability.GlobalCooldown != 0.0f)
                {
                    CooldownBar.Current = 1.0f - (owner.GlobalCooldown.CooldownRemaining / owner.GlobalCooldown.LastCooldown);
                }

                CooldownBack.Current = CooldownBar.Current;
                // Change the cooldown alpha with respect to the amount left.
                CooldownBack.UIRectData[0].Tint.A = (byte)(MaxCooldownBackAlpha * CooldownBack.Current);

                if (DeploysLeft != null)
                {
                    // DeploysLeft is only created when InitControls saw a DeployAbility, and a
                    // rebind clears it first, so the cast matches the current ability here.
                    int deploysLeft = (Ability as DeployAbility).DeploysLeft;

                    if (deploysLeft != LastDeploysLeft)
                    {
                        LastDeploysLeft = deploysLeft;
                        DeploysLeft.SetText(LastDeploysLeft.ToString());
                    }
                }
            }
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            // All parts get the same rectangle and are registered in this order, so each later
            // part sits over the earlier ones.
            Icon.UpdateDisplayRect(rect);
            CooldownBack.UpdateDisplayRect(rect);
            CooldownBar.UpdateDisplayRect(rect);

            if (DeploysLeft != null)
            {
                DeploysLeft.UpdateDisplayRect(rect);
            }

            base.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            // Subscribes again after an earlier RemoveControlFromManager; the flag makes this a
            // no-op if the slot is already listening.
            AddListener();

            Icon.AddControlToManager();
            CooldownBack.AddControlToManager();
            CooldownBar.AddControlToManager();

            if (DeploysLeft != null)
            {
                DeploysLeft.AddControlToManager();
            }

            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            RemoveListener();

            Icon.RemoveControlFromManager();
            CooldownBack.RemoveControlFromManager();
            CooldownBar.RemoveControlFromManager();

            if (DeploysLeft != null)
            {
                DeploysLeft.RemoveControlFromManager();
            }

            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            Icon.Hide();
            CooldownBack.Hide();
            CooldownBar.Hide();

            if (DeploysLeft != null)
            {
                DeploysLeft.Hide();
            }

            base.Hide();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            Icon.SetAlphaMultiplier(multiplier);
            CooldownBack.SetAlphaMultiplier(multiplier);
            CooldownBar.SetAlphaMultiplier(multiplier);

            if (DeploysLeft != null)
            {
                DeploysLeft.SetAlphaMultiplier(multiplier);
            }

            base.SetAlphaMultiplier(multiplier);
        }

        public void OnAbilityBind(Ability ability, ButtonType button)
        {
            // Binds for other buttons are ignored.
            if (button == Button)
            {
                Ability = ability;

                // The old parts are unregistered before InitControls replaces the fields;
                // otherwise they would stay registered with nothing left referring to them. The
                // label is cleared so it is only recreated for a deploy ability.
                Icon.RemoveControlFromManager();
                CooldownBack.RemoveControlFromManager();
                CooldownBar.RemoveControlFromManager();

                if (DeploysLeft != null)
                {
                    DeploysLeft.RemoveControlFromManager();
                    DeploysLeft = null;
                }

                InitControls();

                // A slot that is not active only gets its parts rebuilt; they are registered later
                // by AddControlToManager.
                if (IsActive)
                {
                    AddControlToManager();

                    UpdateDisplayRect(DisplayRectangle);
                }
            }
        }

        private void AddListener()
        {
            if (!Listening)
            {
                EventManager.OnAbilityBind += OnAbilityBind;

                Listening = true;
            }
        }

        private void RemoveListener()
        {
            if (Listening)
            {
                EventManager.OnAbilityBind -= OnAbilityBind;

                Listening = false;
            }
        }
    }
}
