/*
 * A bonus that, on top of the base ABonus handling, grants a fixed Plex amount to each recipient
 * entity. Its message shows the amount and, after repeated completions, a multiplier.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses
{
    public class ABonusPlex : ABonus
    {
        public int Plex;

        public ABonusPlex(ETargets recipients, string name, int plex, string description = null)
            : base(recipients, name, description)
        {
            Plex = plex;
        }

        public override void EntitySpecificBonusLogic(Entity e)
        {
            // The base bonus logic runs before the Plex is granted.
            base.EntitySpecificBonusLogic(e);

            e.GrantPlex(Plex);
        }

        public override string GetUniqueMessage()
        {
            // With Completed at 3 the text ends in " - 3x"; at 1 or below there is no suffix.
            return MathUtil.AddCommasToNumber(Plex) + " Plex" + (Completed > 1 ? " - " + Completed + "x" : "");
        }

        public override EventAction Clone()
        {
            // Cloning is set before the copy is built, and LegacyName is carried over with an
            // object initializer.
            Cloning = true;
            return new ABonusPlex(Recipients, Name, Plex, Description) { LegacyName = LegacyName };
        }

        public override string ToString()
        {
            return CommonToString("ABonusPlex") + ", Plex: " + Plex;
        }
    }
}
