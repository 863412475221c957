/*
 * Equality comparer for FactionType that compares values with == and hashes each one by its byte
 * value; Default lazily creates one shared instance.
 */
namespace CydeTia.Gameplay.Factions {
	using System.Collections.Generic;

	public class FactionTypeEqualityComparer : IEqualityComparer<FactionType> {
		private static FactionTypeEqualityComparer _Instance;
		public static FactionTypeEqualityComparer Default {
			get {
				if (_Instance == null) {
					_Instance = new FactionTypeEqualityComparer();
				}

				return _Instance;
			}
		}

		public bool Equals(FactionType x, FactionType y) {
			return (x == y);
		}

		public int GetHashCode(FactionType obj) {
			return (byte)obj;
		}
	}
}
