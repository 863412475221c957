namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// The part of a statistic's range that a stat bar shows.
    /// </summary>
    public enum StatBarType
    {
        MinToMax,
        MaxToAbsoluteMax,
        AbsoluteMinToAbsoluteMax
    }
}
