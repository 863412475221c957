/*
 * Completes an event trigger when a dialogue option whose text matches Option is selected.
 */
using System;

namespace CydeTia.Gameplay.EventSystem.Triggers {
    public class TChatOption : EventTrigger {
        public string Option;
        public TChatOption(string option) {
            this.Option = option;
        }

        public override void Initialize() {
            base.Initialize();
            EventManager.OnDialogueSelect += OnDialogueSelect;
        }

        public override void Dispose() {
            base.Dispose();
            EventManager.OnDialogueSelect -= OnDialogueSelect;
        }

        /// <summary>
        /// Subscribed in Initialize and removed in Dispose. CompareTo uses a culture-sensitive
        /// comparison, and a match sets Progress to 1, which nothing here lowers again.
        /// </summary>
        public void OnDialogueSelect(string option) {
            if(option.CompareTo(this.Option) == 0) {
                this.Progress = 1f;
            }
        }

        public override EventTrigger Clone() {
            return new TChatOption(Option);
        }

        public override string ToString() {
            return "[TChatOption] - Option: "+Option;
        }
    }
}
