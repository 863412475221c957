using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
	/// <summary>
	/// An event-derived buff class that allows a character to *not die* when hit, by prevent certain modifications from happening.
	/// </summary>
	public class EBuffOnDeathPrevent : Buff
	{
		/// <summary>
		/// The action to spawn and remove when this buff is applied and removed.
		/// </summary>
		public ModifyDirectDamageEvent Action;

		/// <summary>
		/// For cloning.
		/// </summary>
		public EBuffOnDeathPrevent() { }

		/// <param name="isDebuff">Whether or not this can be considered a debuff for GUI.</param>
		/// <param name="isRemovedOnOwnerDisable">The buff is removed when the owner is disabled if before its apply time is over.</param>
		/// <param name="isRemovedOnOwnerDeath">The buff is removed when the owner of the buff dies if before its apply time is over.</param>
		/// <param name="isRemovedOnEffectedDeath">Same as OnOwnerDeath.</param>
		/// <param name="emitter">The emitter reference to use with the buffs.</param>
		/// <param name="tempEmitterData">The standard emitter data to use with the buffs.</param>
		/// <param name="lineData">The line data to use for the buffs.</param>
		/// <param name="sprite">The sprite to use for the buffs.</param>
		/// <param name="tint">The tint for the emitter or sprite.</param>
		/// <param name="soundCueName">The sound cue name to use when buffs are activated. Also accessed for looping sounds while the buff is active.</param>
		/// <param name="buffTypes">The types of buffs to apply.</param>
		public EBuffOnDeathPrevent(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath,
			int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData,
			LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, ModifyDirectDamageEvent action,
			params BuffType[] buffTypes)
			: base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData,
			lineData, sprite, tint, soundCueName)
		{
			Action = action;
			BuffTypes = buffTypes;
		}

		#region Properties - Buff Overrides
		
		protected override void DoSpecialApplyLogic(Entity effected)
		{
			// Hooks a global event, so each applied instance sees damage to every entity and
			// filters by receiver in ModifyDirectDamage.
			EventManager.ModifyDamageDeathPrevent += ModifyDirectDamage;
		}

		protected override void DoSpecialUnapplyLogic(Entity effected)
		{
			EventManager.ModifyDamageDeathPrevent -= ModifyDirectDamage;
		}

		/// <summary>
		/// Hands damage only to the buffed entity's Action and returns the damage unchanged for
		/// every other receiver.
		/// </summary>
		public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
		{
			if (EffectedEntityUID == recieverUID)
				return Action(ability, ref damage, dealerUID, recieverUID, hitDirection);
			return damage;
		}

		public override void CopyTo(Buff copyTo)
		{
			base.CopyTo(copyTo);
			EBuffOnDeathPrevent b = (EBuffOnDeathPrevent)copyTo;
			// Action is shared by reference between the source and the copy, not duplicated.
			b.Action = Action;
		}

		#endregion
	}
}
