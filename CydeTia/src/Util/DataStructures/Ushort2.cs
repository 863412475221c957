/*
 * Pairs two ushorts. The int constructor casts without range checks, so in an unchecked context
 * 65536 becomes 0.
 */
namespace CydeTia.Util.DataStructures
{
    public struct Ushort2
    {
        public ushort X;
        public ushort Y;

        public Ushort2(ushort x, ushort y)
        {
            X = x;
            Y = y;
        }

        public Ushort2(int x, int y)
        {
            X = (ushort)x;
            Y = (ushort)y;
        }
    }
}
