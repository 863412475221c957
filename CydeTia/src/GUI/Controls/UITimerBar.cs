/*
 * Counts the bar's Current value down on each Update and clamps it at zero before the base bar
 * updates, so it drains to empty over the given time.
 */
using System;
using System.Linq;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;

namespace CydeTia.GUI.Controls
{
    public class UITimerBar : UIBar
    {
        public bool EGT;

        public UITimerBar(Alignment alignment, BlendType blend, UITheme theme, float time, UIGameScreen owningScreen = null, bool egt = false)
            : base(alignment, blend, theme, 0, time, time, owningScreen)
        {
            EGT = egt;
        }

        public override void Update()
        {
            // EGT picks which ClientManager time value is subtracted: ElapsedGameTimeSeconds when
            // true, GameTimeSeconds otherwise.
            Current -= EGT ? ClientManager.ElapsedGameTimeSeconds : ClientManager.GameTimeSeconds; 
            Current = Math.Max(0, Current);

            base.Update();
        }
    }
}
