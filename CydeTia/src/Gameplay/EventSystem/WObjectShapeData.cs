/*
 * Holds a base element count and object data, and gives a count that grows with an action's
 * activations. Example: 3 elements with 2 activations and a spawn delta of 4 give 11. The byte
 * casts make totals above 255 wrap modulo 256.
 */
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.EventSystem
{
    public class WObjectShapeData
    {
        public byte NumElements;
        public WObjectData ObjectData;

        public WObjectShapeData(byte numElements, WObjectData objectData)
        {
            NumElements = numElements;
            ObjectData = objectData;
        }

        public byte GetNumElements(EventSystem.Actions.AWObject a)
        {
            return (byte)(NumElements + (byte)(a.NumActivations * a.NumSpawnDelta));
        }
    }
}
