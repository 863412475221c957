/*
 * Shared static burst registry state: a ushort counter that starts at zero and the list of
 * registered BurstData.
 */
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters {
    public static partial class BurstDataManager {

        public static ushort BurstID = 0;

        public static List<BurstData> Bursts = new List<BurstData>();

    }

}
