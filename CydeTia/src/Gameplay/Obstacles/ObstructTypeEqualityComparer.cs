/*
 * Compares ObstructType values directly and hashes each as its underlying number, so Movement and
 * NONE, both 0, act as one key.
 */
using System.Collections.Generic;


namespace CydeTia.Gameplay.Obstacles
{
	public class ObstructTypeEqualityComparer : IEqualityComparer<ObstructType>
	{
		static ObstructTypeEqualityComparer _Instance;
		public static ObstructTypeEqualityComparer Default
		{
			get
			{
				if (_Instance == null)
					_Instance = new ObstructTypeEqualityComparer();
				return _Instance;
			}
		}

		public bool Equals(ObstructType x, ObstructType y)
		{
			return x == y;
		}

		public int GetHashCode(ObstructType obj)
		{
			return (byte)obj;
		}
	}
}
