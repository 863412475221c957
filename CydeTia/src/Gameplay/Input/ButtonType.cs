namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// Every button of the virtual gamepad. The value is the button's index in
    /// Buttons.ButtonArray and in a player ship's ability nodes (30 nodes, 0 to 29). Buttons
    /// updated on their own come before LB_A; the LB_ combinations from LB_A on are reached
    /// through their ModifierButton; the keyboard-only buttons follow; MaxButton is the count.
    /// </summary>
    public enum ButtonType : byte
    {
        A = 0,
        X = 1,
        B = 2,
        Y = 3,
        LeftBumper = 4,
        RightBumper = 5,
        LeftStick = 6,
        RightStickButton = 7,
        Back = 8,
        Start = 9,
        XboxButton = 10,
        DPadUp = 11,
        DPadDown = 12,
        DPadLeft = 13,
        DPadRight = 14,
        LeftTrigger = 15,
        RightTrigger = 16,
        RightStickFlick = 17,
        ModRightStickFlick = 18,
        LeftStickFlick = 19,
        LB_A = 20,
        LB_X = 21,
        LB_B = 22,
        LB_Y = 23,
        LB_RightStick = 24,
        LB_Up = 25,
        LB_Down = 26,
        LB_Left = 27,
        LB_Right = 28,
        LB_Start = 29,
        MB4 = 30,
        MB5 = 31,
        ECK = 32,
        F13 = 33,
        F14 = 34,
        MaxButton = 35
    }
}
