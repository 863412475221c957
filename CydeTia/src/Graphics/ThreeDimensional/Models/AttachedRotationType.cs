namespace CydeTia.Graphics.ThreeDimensional.Models
{
    /// <summary>
    /// How an attached hull turns with what it is attached to. None, the default, leaves it free.
    /// </summary>
    public enum AttachedRotationType
    {
        None = 0,
        Locked,
        ConstantSpeed
    }
}
