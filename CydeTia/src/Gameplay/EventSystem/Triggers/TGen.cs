/*
 * Event trigger driven by a caller-supplied condition. With no required duration, each update sets
 * Progress to 1 if the condition holds; with OneChanceToTrigger, only the first update checks it.
 * Otherwise the condition must hold for RequiredDuration seconds in a row: Progress reports the
 * fraction held, and any false result resets the time and ends a one-chance trigger's checks.
 */
namespace CydeTia.Gameplay.EventSystem.Triggers {
    public class TGen : EventTrigger {
        public BoolDelegate TriggerLogic;
        public bool OneChanceToTrigger;
        bool HasAttemptedToTrigger;
        float CurrentDuration;
        public float RequiredDuration;

        public TGen(BoolDelegate triggerLogic, bool oneChanceToTrigger = false, float requiredDuration = 0f) {
            TriggerLogic = triggerLogic;
            OneChanceToTrigger = oneChanceToTrigger;
            HasAttemptedToTrigger = false;
            RequiredDuration = requiredDuration;
        }

        public override bool Update() {
            if (!OneChanceToTrigger || !HasAttemptedToTrigger) {
                if (RequiredDuration == 0f) {
                    if (TriggerLogic()) Progress = 1;
                    HasAttemptedToTrigger = true;
                } else {
                    if (TriggerLogic()) CurrentDuration += ClientManager.ElapsedGameTimeSeconds;
                    else {
                        CurrentDuration = 0f;
                        HasAttemptedToTrigger = true;
                    }
                    // Not clamped: holding for 0.5 s of a 2 s requirement gives 0.25, and holding
                    // past the requirement gives values above 1.
                    Progress = CurrentDuration / RequiredDuration;
                }
            }
            return base.Update();
        }

        public override void Reset() {
            base.Reset();
            HasAttemptedToTrigger = false;
            CurrentDuration = 0f;
        }

        public override EventTrigger Clone() {
            // Only the settings are copied; the clone starts with no accumulated time and no
            // attempt recorded.
            return new TGen(TriggerLogic, OneChanceToTrigger, RequiredDuration);
        }

        public override string ToString() {
            return "[TGen] - OneChanceTrigger: " + OneChanceToTrigger + ", RequiredDuration: " + RequiredDuration;
        }
    }
}
