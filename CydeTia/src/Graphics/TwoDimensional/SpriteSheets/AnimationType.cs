namespace CydeTia.Graphics.TwoDimensional.SpriteSheets
{
    /// <summary>
    /// How an animation steps through its frames over time; each of the first four picks the
    /// AnimationData2D logic of the same name.
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// Plays forward and starts again from the first frame.
        /// </summary>
        Loop,
        /// <summary>
        /// Plays forward once and stays on the last frame.
        /// </summary>
        Stop,
        /// <summary>
        /// Plays forward, then backward, and again.
        /// </summary>
        Pendulum,
        /// <summary>
        /// Plays backward and starts again from the last frame.
        /// </summary>
        Reverse,
        /// <summary>
        /// Keeps the frame it starts on.
        /// </summary>
        None
    }
}
