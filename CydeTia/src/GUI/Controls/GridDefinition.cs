/*
 * Pairs a PartitionType with a float size ratio as a mutable value type; the constructor stores
 * both arguments exactly as given.
 */
using System;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public struct GridDefinition
    {
        #region Public Members

        public PartitionType Type;
        public float SizeRatio;

        #endregion

        #region Public Methods

        public GridDefinition(PartitionType type, float sizeRatio)
        {
            Type = type;
            SizeRatio = sizeRatio;
        }

        #endregion
    }
}
