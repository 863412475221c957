namespace CydeTia.Interfaces
{
    /// <summary>
    /// Item looked up by a numeric ID.
    /// </summary>
    public interface IDable
    {
        ushort GetID();
    }
}
