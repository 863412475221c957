namespace CydeTia.Graphics
{
    /// <summary>
    /// Writes an object's vertices into a CircularBuffer's staging array.
    /// </summary>
    public interface IVertexTransfer<T>
    {
        /// <summary>
        /// Writes the vertices starting at index, and advances index past the last one written.
        /// </summary>
        void TransferVertexData(T[] instanceData, ref int index);
    }
}
