/*
 * Event action that, when run locally with AddScreen set, opens a dialogue choice screen listing
 * Options, aligned by HAlign and VAlign and given Name.
 */
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI;

namespace CydeTia.Gameplay.EventSystem.Actions {
    public class AChatOption : EventAction {
        public string Name;
        static float ScaleX = 0.5f;
        static float ScaleYPerOption = 0.1f;
        public string[] Options;
        public Alignment HAlign;
        public Alignment VAlign;
        public bool AddScreen;

        public AChatOption(params string[] options) : base() {
            Options = options;
            AddScreen = true;
        }

        public override void DoActionLocal() {
            if (AddScreen) GameScreenManager.AddScreen(new DialogueOptionScreen(Options, HAlign, VAlign, Name));
        }

        public override EventAction Clone() {
            // The clone shares this action's Options array instead of getting its own copy.
            return new AChatOption(Options) { VAlign = VAlign, HAlign = HAlign, Name = Name, AddScreen = AddScreen };
        }

        public override string ToString() {
            return "[AChatOption] - Options: " + Options + ", HAlign: " + HAlign + ", VAlign: " + VAlign;
        }
    }
}
