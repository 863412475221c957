/*
 * Event action whose local action does nothing. Clone returns another empty instance.
 */
namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ANull : EventAction
    {
        public ANull()
        {
        }

        public override void DoActionLocal()
        {
        }

        public override EventAction Clone()
        {
            return new ANull();
        }

        public override string ToString()
        {
            return "[ANull]";
        }
    }
}
