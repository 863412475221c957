namespace CydeTia.Graphics
{
    /// <summary>
    /// Element that tells whether it is still valid; invalid ones are dropped from the buffers.
    /// </summary>
    public interface IValidCheck
    {
        bool ValidCheck();
    }
}
