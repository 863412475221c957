using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class HelpTests
    {
        private readonly GameFixture game;

        public HelpTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Help > Controls > Keyboard &amp; Mouse, its text made long enough to scroll (the
        /// placeholder font's lines are one pixel high): holding the UI select key with the cursor
        /// on the text's lower part, away from the scroll bar, leaves the text where it is; only a
        /// press on the bar drags it.
        /// </summary>
        [Fact]
        public void APressOnTheTextAwayFromTheScrollBarDoesNotScrollIt()
        {
            Menus.Select(game.Game, "Help");
            ((UIList)GameScreenManager.ActivePopUp.Body).ScrollToLabel("Controls");
            Menus.Select(game.Game, "Controls");
            Menus.Select(game.Game, "Keyboard & Mouse");
            Menus.RunUntil(game.Game, () => GameScreenManager.ActivePopUp.Body is UIScrollText && GameScreenManager.ActivePopUp.TransitionState == ScreenTransitionState.Active);
            UIScrollText text = (UIScrollText)GameScreenManager.ActivePopUp.Body;
            text.SetText(string.Join("|", Enumerable.Range(1, 600).Select(i => "Line " + i)), UIThemes.Standard);
            Assert.True(text.MaxYOffset > text.LineHeight * 100, "the text does not scroll");

            // The key the game's keyboard holds down, as SDL's key-down event adds it.
            List<Keys> keysDown = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Keys select = (Keys)SKeyboard.GetKey(SKeyboard.UI_SELECT).Key;
            UIManager.Cursor.Position = new Vector2(text.DisplayRectangle.Position.X + text.DisplayRectangle.Size.X * 0.25f, text.DisplayRectangle.Position.Y - text.DisplayRectangle.Size.Y * 0.8f);
            keysDown.Add(select);
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    for (int frame = 0; frame < 10; frame++)
                    {
                        game.Game.RunOneFrame();
                    }
                });
                Assert.Equal(ButtonWrapperState.Pressed, InputManager.UIController.Buttons.A.State);
            }
            finally
            {
                keysDown.Remove(select);
            }
            game.Game.RunOneFrame();

            Assert.Equal(0f, text.YOffset);
            Menus.ToTitle(game.Game);
        }
    }
}
