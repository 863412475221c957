using System.Collections.Generic;

namespace CydeTia.Gameplay.Items
{
	/// <summary>
	/// Equality comparer for EquipType objects storage in HashSets and Dictionaries.
	/// </summary>
	public class EquipTypeEqualityComparer : IEqualityComparer<EquipType>
	{
		/// <summary>
		/// Lazily created on first access; the check is not locked.
		/// </summary>
		private static EquipTypeEqualityComparer _Instance;

		public static EquipTypeEqualityComparer Default
		{
			get { if (_Instance == null) { _Instance = new EquipTypeEqualityComparer(); } return _Instance; }
		}

		public bool Equals(EquipType x, EquipType y)
		{
			return x == y;
		}

		public int GetHashCode(EquipType obj)
		{
			// Uses the byte value of the enum as the hash, which avoids boxing in dictionaries.
			return (byte)obj;
		}
	}
}
