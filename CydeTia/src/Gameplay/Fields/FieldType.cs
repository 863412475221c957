namespace CydeTia.Gameplay.Fields
{
    /// <summary>
    /// The physical effect of a field, if any.
    /// </summary>
    public enum FieldType
    {
        Null,
        Gravity,
        Friction
    }
}
