/*
 * Heals each entity the field reaches that has no enemy flag set and intersects the circle. Each
 * heal is credited to the owner's ability, and the owner is optionally skipped. The constructor
 * raises the tick interval to at least one sixtieth.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
namespace CydeTia.Gameplay.Fields.FieldEffects
{
	public class HealFieldEffect : FieldEffect
	{
		public float Heal;

		public ushort OwnerUID;

		public ushort AbilityID;

		public bool HealOwner;

		public HealFieldEffect(float healAmount, ushort ownerUID, ushort abilityID, float tickInterval, bool healOwner = true)
			: base(tickInterval, 0, 0, 1, 0)
		{
			Heal = healAmount;
			OwnerUID = ownerUID;
			AbilityID = abilityID;
			HealOwner = healOwner;
			TickInterval = Math.Max(TickInterval, MathUtil.OneOver60);
		}

		public override void DoEntityEffect(Entity entity, ref Circle circle)
		{
			if (HealOwner || entity.UID != OwnerUID)
			{
				// Only intersecting circles and a positive Heal amount trigger healing, so zero or
				// negative values do nothing.
				if (circle.Intersected == 1 && Heal > 0f)
				{
					// The owner and the ability index must still be valid whenever a tick heals
					// someone.
					entity.Heal(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Heal, OwnerUID, true, true);
				}
			}
		}
	}
}
