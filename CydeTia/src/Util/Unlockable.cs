/*
 * Holds a copy of unlocked and owned flags taken from another IUnlockable, which SetData can write
 * back. GetKey returns null, so this copy has no key.
 */
using CydeTia.Interfaces;

namespace CydeTia.Util
{
    public class Unlockable : IUnlockable
    {
        public bool Unlocked, Owned;

        public Unlockable(IUnlockable data)
        {
            Unlocked = data.IsUnlocked();
            Owned = data.IsOwned();
        }

        public void SetData(IUnlockable i)
        {
            i.SetUnlocked(Unlocked);
            i.SetOwned(Owned);
        }

        public string GetKey()
        {
            return null;
        }

        public bool IsUnlocked()
        {
            return Unlocked;
        }

        public bool IsOwned()
        {
            return Owned;
        }

        public void SetUnlocked(bool unlocked)
        {
            Unlocked = unlocked;
        }

        public void SetOwned(bool owned)
        {
            Owned = owned;
        }
    }
}
