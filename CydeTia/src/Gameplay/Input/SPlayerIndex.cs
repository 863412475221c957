namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// Controller slots: the four gamepads (same values as XNA's PlayerIndex) and keyboard and
    /// mouse. None is below every slot.
    /// </summary>
    public enum SPlayerIndex
    {
        None = -1,
        GamePad_One = 0,
        GamePad_Two = 1,
        GamePad_Three = 2,
        GamePad_Four = 3,
        KeyboardAndMouse = 4
    }
}
