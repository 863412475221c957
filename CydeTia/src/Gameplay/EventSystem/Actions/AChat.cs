/*
 * Opens or extends an on-screen chat when the event action runs. With no network room, it first
 * removes any active comment screen, then opens a DialogueScreen, adds to the active dialogue, or
 * replaces it when OverrideChat is set. Inside a room, the same lines go to a CommentScreen
 * instead. Clone copies the three fields into a new instance.
 */
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AChat : EventAction
    {
        public Chat[] Dialogue;
        public string Name;
        public bool OverrideChat;

        #region Constructors

        public AChat(params Chat[] dialogue)
        {
            Dialogue = dialogue;
        }

        protected AChat(Chat[] dialogue, string name, bool overrideChat)
        {
            Dialogue = dialogue;
            Name = name;
            OverrideChat = overrideChat;
        }

        #endregion

        public override void DoActionLocal()
        {
            // A missing room selects the full dialogue path, and a present room selects the
            // comment path.
            if (NetManager.Room == null)
            {
                if (UIManager.ActiveComment != null)
                {
                    GameScreenManager.RemoveScreen(UIManager.ActiveComment);
                }

                if (UIManager.ActiveDialogue == null)
                {
                    GameScreenManager.AddScreen(new DialogueScreen(Dialogue));
                }
                else if (!OverrideChat)
                {
                    UIManager.ActiveDialogue.AddAdditionalDialogue(Dialogue);
                }
                else
                {
                    GameScreenManager.RemoveScreen(UIManager.ActiveDialogue);
                    GameScreenManager.AddScreen(new DialogueScreen(Dialogue));
                }

                // This runs after the screen changes above, so Name goes to the dialogue that is
                // active after them.
                if (Name != null)
                    UIManager.ActiveDialogue.Names.Add(Name);
            }
            else
            {
                if (UIManager.ActiveComment == null)
                    GameScreenManager.AddScreen(new CommentScreen(Dialogue));
                else
                    UIManager.ActiveComment.AddAdditionalDialogue(Dialogue);
            }
        }

        public override EventAction Clone()
        {
            // The clone shares the same Dialogue array with this instance.
            return new AChat(Dialogue, Name, OverrideChat);
        }

        public override string ToString()
        {
            return "[AChat] - Name: " + (Name == null ? "N/A" : Name) + ", DialogueCount: " + Dialogue.Length + ", OverrideChat: " + OverrideChat;
        }
    }
}
