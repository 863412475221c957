namespace CydeTia.Util.DataStructures
{
    /// <summary>
    /// Parses a T from its string form.
    /// </summary>
    public delegate T StringConvert<T>(string value);
}
