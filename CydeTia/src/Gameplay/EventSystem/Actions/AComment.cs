/*
 * Shows lines as a comment screen when the action runs, or appends them to the comment already
 * open; Clone passes the same Dialogue array on.
 */
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AComment : EventAction
    {
        public Chat[] Dialogue;

        public AComment(params Chat[] dialogue)
        {
            Dialogue = dialogue;
        }

        #region Main Methods

        public override void DoActionLocal()
        {
            // A comment is dropped entirely while a dialogue is active, so dialogues take priority
            // over comments.
            if (UIManager.ActiveDialogue != null)
                return;

            if (UIManager.ActiveComment == null)
                GameScreenManager.AddScreen(new CommentScreen(Dialogue));
            else
                UIManager.ActiveComment.AddAdditionalDialogue(Dialogue);
        }

        #endregion

        public override EventAction Clone()
        {
            return new AComment(Dialogue);
        }

        public override string ToString()
        {
            return "[AComment] - DialogueCount: " + Dialogue.Length;
        }
    }
}
