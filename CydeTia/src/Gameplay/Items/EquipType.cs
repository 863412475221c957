namespace CydeTia.Gameplay.Items
{
    /// <summary>
    /// Equipment slots. A value up to MasterNode is also the slot's id in EquipTypeManager, which
    /// registers them in this order; EquipmentManager sizes its tables for all 33 members.
    /// </summary>
    public enum EquipType
    {
        Null,
        Engine,
        AuxiliaryDrives,
        PowerHub,
        Shield,
        HeatSink,
        Utility,
        Weapons,
        AgileDrive,
        AdvancedHeatSink,
        FixedCannon,
        MiningRig,
        GravmagPlatform,
        KineticDrive,
        CasterDrive,
        MassEmitter,
        DimensionalArray,
        Cloak,
        SubterfugeSystems,
        GeminiArray,
        AdvancedWeapons,
        HeavyWeaponsPlatform,
        Turret,
        Corona,
        Veterancy,
        ArsenalVeterancy,
        CasterVeterancy,
        GrapplerVeterancy,
        FighterVeterancy,
        RogueVeterancy,
        MasterNode,
        Generic,
        RostrumNode
    }
}
