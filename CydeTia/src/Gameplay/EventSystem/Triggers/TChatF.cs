/*
 * A trigger that completes when a dialogue finishes. It subscribes to
 * EventManager.OnDialogueFinish in Initialize and unsubscribes in Dispose. A named trigger
 * completes when its name appears in the finished list. An unnamed one consumes one count from the
 * shared numFinished, passed by ref, so several unnamed triggers each take one while any remain.
 */
using System.Collections.Generic;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TChatF : EventTrigger
    {
        public string Name;

        public TChatF(string name = null)
        {
            Name = name;
        }

        public override void Initialize()
        {
            EventManager.OnDialogueFinish += OnDialogueFinish;

            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnDialogueFinish -= OnDialogueFinish;

            base.Dispose();
        }

        public void OnDialogueFinish(List<string> names, ref ushort numFinished)
        {
            if (Name != null)
            {
                if (names.Contains(Name))
                    Progress = 1;
            }
            else if (numFinished > 0)
            {
                Progress = 1;
                numFinished--;
            }
        }

        public override EventTrigger Clone()
        {
            return new TChatF(Name);
        }

        public override string ToString()
        {
            return "[TChatF] - Name: " + Name;
        }
    }
}
