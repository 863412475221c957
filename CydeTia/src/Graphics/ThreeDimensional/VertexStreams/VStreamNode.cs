namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    /// <summary>
    /// The groups of hull emitter nodes that trail vertex streams.
    /// </summary>
    public enum VStreamNode
    {
        Engine,
        Afterburner,
        LeftTurn,
        RightTurn
    }
}
