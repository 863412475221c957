/*
 * Grants a single piece of equipment, looked up by ID in EquipmentManager, as an event bonus. It
 * is offered only to the local ship while the item is not yet owned, and it marks the item
 * unlocked and owned on completion. Its first UI control opens an equipment info popup, which can
 * move on to the ability inspection.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.GUI;
using CydeTia.GameStateManagement;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Fields;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses
{
	/// <summary>
	/// Common Types:
	///		Loot drop
	///		Level rewards
	///		Quest and tutorial rewards
	/// </summary>
	public class ABonusEQ : ABonus
	{
		public ushort EquipId;

		public ABonusEQ(ETargets recipients, string name, ushort equipId, string description = null)
			: base (recipients, name, description)
		{
			EquipId = equipId;
		}

		public override bool CheckAvailable(Entity e, UIGameScreen screen)
		{
			// Any other entity, or an item that is already owned, makes the bonus unavailable.
			return base.CheckAvailable(e, screen) && e == ClientManager.LocalShip && !EquipmentManager.EquipmentByID[EquipId].Owned;
		}

		public override void OnCompletion()
		{
			base.OnCompletion();
			// Both flags are set together, so the item ends up unlocked as well as owned.
			EquipmentManager.EquipmentByID[EquipId].Unlocked = true;
			EquipmentManager.EquipmentByID[EquipId].Owned = true;
		}

		public override string GetUniqueMessage()
		{
			return "Equipment Acquired - " + EquipmentManager.EquipmentByID[EquipId].Name;
		}

		public override List<UIControl> GetControls(UIGameScreen screen)
		{
			List<UIControl> output = base.GetControls(screen);
			// Selecting the first control opens the info popup; when the equipment asks for it,
			// the ability inspection opens once the popup has finished transitioning in.
			output[0].OnSelectLogic = () =>
				{
					// Show description on select and allow inspect
					var eqInspect = GameScreenManager.CreatePopUp(output[0].OwningScreen, 
						new UIEquipmentInfo(EquipId, (byte)EquipmentManager.EquipmentByID[EquipId].EquipSlot, UIThemes.Standard, output[0].OwningScreen), 0.075f, false, output[0],
						UIManager.SafeArea.ScaleFromCenter(0.5f, 1));

					// If the description should be transitioned to the ability inspection after display
					if (EquipmentManager.EquipmentByID[EquipId].ShouldAutoTransitionToAbilityInfo())
						eqInspect.OnTransitionInCompleteLogic = () => ((UIEquipmentInfo)eqInspect.Body).AbilityName.OnInspection();
				};
			// Inspection reuses the same handler, so both actions open the same popup.
			output[0].OnInspectionLogic = output[0].OnSelectLogic;
			return output;
		}

		public override EventAction Clone()
		{
			// Cloning is set on this instance before the copy is built, and LegacyName is copied
			// separately because the constructor does not take it.
			Cloning = true;
			return new ABonusEQ(Recipients, Name, EquipId, Description){ LegacyName = LegacyName };
		}

		public override string ToString()
		{
			return CommonToString("ABonusEQ") + ", Equipment: " + EquipmentManager.EquipmentByID[EquipId].Name;
		}
	}
}
