namespace CydeTia.GUI
{
    /// <summary>
    /// Logic run by a UI control or screen: on select, inspection, cursor over and out, update.
    /// </summary>
    public delegate void UIEvent();
}
