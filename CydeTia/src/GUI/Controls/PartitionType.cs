namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// Whether a GridDefinition entry is a row or a column.
    /// </summary>
    public enum PartitionType
    {
        Row,
        Column
    }
}
