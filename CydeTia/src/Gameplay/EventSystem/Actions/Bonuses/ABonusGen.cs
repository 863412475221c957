/*
 * Defines a bonus action that shows a fixed message and, on completion, runs a caller-supplied
 * delegate after the base completion logic. Clones carry over the same recipients, name, message,
 * delegate, description and legacy name.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses
{
    public class ABonusGen : ABonus
    {
        #region Declarations
        public VoidDelegate CompletionLogic;

        public string Message;
        #endregion

        #region Construction
        public ABonusGen(ETargets recipients, string name, string message, VoidDelegate completionLogic, string description = null)
            : base(recipients, name, description)
        {
            CompletionLogic = completionLogic;

            Message = message;
        }
        #endregion

        #region Logic
        public override void OnCompletion()
        {
            base.OnCompletion();

            // A null delegate is allowed, and completion then does only the base behaviour.
            if (CompletionLogic != null)
            {
                CompletionLogic();
            }
        }

        public override string GetUniqueMessage()
        {
            return Message;
        }

        public override EventAction Clone()
        {
            // Cloning is set on this instance and not on the copy. LegacyName is copied in the
            // initializer because the constructor does not take it.
            Cloning = true;

            return new ABonusGen(Recipients, Name, Message, CompletionLogic, Description)
            {
                LegacyName = LegacyName,
            };
        }
        #endregion
    }
}
