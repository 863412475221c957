namespace CydeTia.Util.DataStructures
{
    /// <summary>
    /// Maps one input value to an output value of another type.
    /// </summary>
    public delegate O InstanceOut<I, O>(I input);
}
