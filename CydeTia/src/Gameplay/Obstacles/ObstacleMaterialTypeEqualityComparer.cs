/*
 * Equality comparer for ObstacleMaterialType that compares values with == and hashes each one by
 * its int value; Default lazily builds a single shared instance the first time it is read.
 */
namespace CydeTia.Gameplay.Obstacles {
	using System.Collections.Generic;

	public class ObstacleMaterialTypeEqualityComparer : IEqualityComparer<ObstacleMaterialType> {
		private static ObstacleMaterialTypeEqualityComparer _Instance;
		public static ObstacleMaterialTypeEqualityComparer Default {
			get {
				if (_Instance == null) {
					_Instance = new ObstacleMaterialTypeEqualityComparer();
				}

				return _Instance;
			}
		}

		public bool Equals(ObstacleMaterialType x, ObstacleMaterialType y) {
			return (x == y);
		}

		public int GetHashCode(ObstacleMaterialType obj) {
			return (int)obj;
		}

	}
}
