/*
 * Rebuilds a buff application read from the network and holds it until its owner and target
 * entities both exist on this client. CheckIsReady is called repeatedly and returns 2 to drop, 1
 * to apply or 0 to keep waiting; DoPendingApply belongs after a 1.
 */
#region USINGZ

using CydeTia.Gameplay;
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;

#endregion

namespace CydeTia.Networking
{
	public struct PendingBuffApply
	{
		#region VARS.......

		public ushort BuffID;

		ushort OwnerUID,
		       EffectedUID;

		float Duration;

		Vector2 Direction;

		bool AddedThroughEvent;

		#endregion

		#region CTORS......

		/// <summary>
		/// The read order fixes the wire layout, and the target UID comes from the caller rather
		/// than the stream.
		/// </summary>
		public PendingBuffApply(ushort effectedEntityUID, BinaryReader reader)
		{
			BuffID = reader.ReadUInt16();

			OwnerUID = reader.ReadUInt16();
			EffectedUID = effectedEntityUID;

			var hf = new HalfSingle { PackedValue = reader.ReadUInt16() };
			Duration = hf.ToSingle();

			var dirAngle = reader.ReadHalfSingle();
			Direction = new Vector2 { X = (float)Math.Cos(dirAngle), Y = (float)Math.Sin(dirAngle) };

			AddedThroughEvent = reader.ReadBoolean();
		}


		#endregion

		#region METHODS....

		public int CheckIsReady()
		{
			// Because this is a struct, the decrement persists only on the stored instance, not on
			// a copy.
			Duration -= ClientManager.ElapsedGameTimeSeconds;

			if (Duration <= 0)
				return 2; //Buff elapsed before entities existed.
			else if (ClientManager.EByID.Keys.Contains(OwnerUID) && ClientManager.EByID.Keys.Contains(EffectedUID))
				return 1; //Entities are alive and ready to apply buff.
			else
				return 0; //Waiting for entities to spawn.
		}

		public void DoPendingApply()
		{
			// Passes the remaining duration, already shortened by the time spent waiting.
			var mB = BuffManager.Buffs[BuffID].Apply(OwnerUID, EffectedUID, Duration, Direction.X, Direction.Y);
			mB.AddedThroughEvent = AddedThroughEvent;
		}

		#endregion
	}
}
