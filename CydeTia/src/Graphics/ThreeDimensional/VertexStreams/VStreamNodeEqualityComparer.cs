/*
 * Treats VStreamNode values as equal under == and hashes each one as its byte conversion; one
 * shared instance is exposed through Default.
 */
using System.Collections.Generic;

namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    /// <summary>
    /// Equality comparer for VStreamNode objects storage in HashSets and Dictionaries.
    /// </summary>
    public class VStreamNodeEqualityComparer : IEqualityComparer<VStreamNode>
    {
        private static VStreamNodeEqualityComparer _Instance;

        public static VStreamNodeEqualityComparer Default
        {
            // The instance is created on first read and reused afterwards.
            get { if (_Instance == null) { _Instance = new VStreamNodeEqualityComparer(); } return _Instance; }
        }

        public bool Equals(VStreamNode x, VStreamNode y)
        {
            return x == y;
        }

        public int GetHashCode(VStreamNode obj)
        {
            // The byte cast limits hash codes to 0..255.
            return (byte)obj;
        }
    }
}
