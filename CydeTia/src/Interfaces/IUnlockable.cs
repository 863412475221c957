/*
 * Contract that pairs a string key with separate unlocked and owned flags, each of which can be
 * read and set.
 */
namespace CydeTia.Interfaces
{
    public interface IUnlockable
    {
        string GetKey();
        bool IsUnlocked();
        bool IsOwned();
        void SetUnlocked(bool unlocked);
        void SetOwned(bool owned);
    }
}
