/*
 * Declares one method that takes two ushort coordinates, so each coordinate can range from 0 to
 * 65535.
 */
namespace CydeTia.Interfaces
{
    public interface IQuadTreeObject
    {
        void AddToPartition(ushort x, ushort y);
    }
}
