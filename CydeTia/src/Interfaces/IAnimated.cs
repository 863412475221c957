namespace CydeTia.Interfaces
{
    /// <summary>
    /// Anything that sprites, emitters, lines, sounds and cameras can follow.
    /// </summary>
    public interface IAnimated : IMoveable, ILocation
    {
        /// <summary>
        /// 1 while live, 0 once dead.
        /// </summary>
        int IsLive();
        /// <summary>
        /// The owning entity's UID, or 0 when there is none.
        /// </summary>
        ushort GetUID();
        /// <summary>
        /// 1 when fully visible, 0 when hidden.
        /// </summary>
        float Visibility();
    }
}
