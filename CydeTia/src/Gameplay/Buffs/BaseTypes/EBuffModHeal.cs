/*
 * Buff that hooks into EventManager.ModifyHealAmount while it is applied, so it can change heal
 * amounts involving the affected entity. OnHealReceived decides whether it reacts when that entity
 * is the heal recipient or the healer. A matching heal is passed to Action, and any other heal
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
namespace CydeTia.Gameplay.Buffs.BaseTypes
{
  public class EBuffModHeal : Buff
  {
    public EBuffModHeal()
    {
    }

    public EBuffModHeal(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
			 Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump.Emitter emitter, TempEmitterData tempEmitterData,
			 Graphics.ThreeDimensional.LineSystem.Data.LineData[] lineData, Graphics.ThreeDimensional.Sprite3D.AnimatedSprite sprite, Color tint, 
			 string soundCueName, ModifyHealAmount action, bool onHealRecieved = true, params CydeTia.Gameplay.Buffs.Enums.BuffType[] buffTypes)
      : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath,
							emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
    {
      Action = action;
      // Defaults to true, which matches heals received rather than heals given.
      OnHealReceived = onHealRecieved;
			BuffTypes = buffTypes;
    }

    protected override void DoSpecialApplyLogic(Entity effected)
    {
      // Each apply adds one subscription; it must be matched by the unapply below, or the handler
      // keeps running after the buff ends.
      EventManager.ModifyHealAmount += ModifyHealAmount;
    }

    protected override void DoSpecialUnapplyLogic(Entity effected)
    {
      EventManager.ModifyHealAmount -= ModifyHealAmount;
    }

    /// <summary>
    /// Returns Action's result for a matching heal and returns amount unchanged otherwise. Action
    /// also receives amount by reference.
    /// </summary>
    public float ModifyHealAmount(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
    {
      if (OnHealReceived)
      {
        if (EffectedEntityUID == recipientUID)
        {
          return Action(ability, ref amount, healerUID, recipientUID);
        }
      }
      else
      {
        if (EffectedEntityUID == healerUID)
        {
          return Action(ability, ref amount, healerUID, recipientUID);
        }
      }
      return amount;
    }

    public override void CopyTo(Buff copyTo)
    {
      base.CopyTo(copyTo);
      // copyTo must be an EBuffModHeal; any other type makes the as-cast yield null.
      EBuffModHeal b = copyTo as EBuffModHeal;
      b.Action = Action;
      b.OnHealReceived = OnHealReceived;
    }

    public ModifyHealAmount Action;
    public bool OnHealReceived;
  }
}
