/*
 * Lists the active ship's abilities that still need binding and lets the player bind one to the
 * ability node chosen in the parent's AbilityBindScreen. The list is rebuilt each time the screen
 * starts transitioning in, and each row's delegates look the ability up by ID when they fire.
 * Selecting a row binds the ability, removes this screen and re-adds the bind screen. The screen
 * expects Parent to be a CustomizeMainScreen: the row delegates and UpdateTransition cast Parent
 * to it and use its AbilityBindScreen or StatScreen.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Input;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens;
using CydeTia.Util;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens
{
    public class CustomizeLooseAbilityScreen : UIGameScreen
    {
		#region Controls

		public UIList LooseAbilityList;
		public UILabel Header;

		#endregion

		#region Constructors

		public CustomizeLooseAbilityScreen() :
			base("Customize - LooseAbility", 0.5f, 0.5f, 0.5f, 0.5f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true)
		{
		}

		#endregion

		#region FrameWork Code

		public override void Load()
		{
			// Two rows, 7.5% for the header and 92.5% for the list, in one column; MainControl
			// must exist before base.Load adds it to the UI manager.
			MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, 
			                         new GridDefinition(PartitionType.Row, 0.075f),
			                         new GridDefinition(PartitionType.Row, 0.925f),
			                         new GridDefinition(PartitionType.Column, 1));
			
			LooseAbilityList = new UIList(UIThemes.StandardLightBorder, 11, 0.03f);
			
			Header = new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "Select Ability to Bind", false);
			
			(MainControl as UIGrid).SetUIControls(Header, LooseAbilityList);
			
			base.Load();
		}

		public void InitializeLooseAbilityList()
		{
			// Clearing first stops rows from piling up when the screen transitions in again.
			this.LooseAbilityList.ClearList();

			foreach (Ability ability in HullManager.ActiveShip.Abilities.Values)
			{
				// Same test as NumberOfAbilitiesThatNeedBinding, so that count matches the number
				// of rows built here.
				if (HullManager.ActiveShip.AbilityNeedsToBeBound(ability))
				{
					// The ID is copied per iteration so each row's delegates capture their own
					// ability, and the ability is looked up from the ship when they run.
					ushort abilityID = ability.ID;

					// Row layout: a 7.5% icon column tinted with the ability's alignment colour
					// and a 92.5% name column.
					UIGrid abilityInstance = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, this, 
					                                    new GridDefinition(PartitionType.Column, 0.075f),
					                                    new GridDefinition(PartitionType.Column, 0.925f),
					                                    new GridDefinition(PartitionType.Row, 1));
					
					abilityInstance.SetBackgroundAlpha(0);
					abilityInstance.SetUIControls(new UIGraphic(Alignment.Center, BlendType.Additive, ability.GetIcon(), AbilityManager.AbilityAlignmentColors[ability.Alignment], AbilityManager.AbilityAlignmentColors[ability.Alignment]),
					                             new UILabel(BlendType.Additive, UIThemes.Standard, ability.Name));

					this.LooseAbilityList.Add(abilityInstance);

					// Hovering rewrites the header to name this ability and the input mapped, for
					// the bind screen's active gamepad setting, to the command of the chosen
					// node's button.
					abilityInstance.OnCursorOverDelegate = delegate()
					{
						Header.SetText("BIND [" + HullManager.ActiveShip.Abilities[abilityID].Name + "] to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[(this.Parent as CustomizeMainScreen).AbilityBindScreen.ActiveAbilityNode.Button.Type], (this.Parent as CustomizeMainScreen).AbilityBindScreen.ActiveGamepad) + "]");
					};

					// The ability is made active and bound to the node before this screen is
					// removed and the bind screen re-added.
					abilityInstance.OnSelectLogic = delegate()
					{
						HullManager.ActiveAbility = HullManager.ActiveShip.Abilities[abilityID];
						(this.Parent as CustomizeMainScreen).AbilityBindScreen.ActiveAbilityNode.BindAbility(HullManager.ActiveAbility);
						GameScreenManager.RemoveScreen(this);
						GameScreenManager.AddScreen((this.Parent as CustomizeMainScreen).AbilityBindScreen);
					};

					// Inspecting opens a UIAbilityInfo pop-up anchored to this row, using the
					// row's rectangle and this screen's main control rectangle.
					abilityInstance.OnInspectionLogic = delegate()
					{
						GameScreenManager.CreatePopUp(this, new UIAbilityInfo(abilityID, UIThemes.Standard, this), 0.075f,
						                              true, abilityInstance, abilityInstance.DisplayRectangle.Position, abilityInstance.DisplayRectangle.Size, this.MainControl.DisplayRectangle.Position, this.MainControl.DisplayRectangle.Size, new string[0]);
					};
				}
			}
		}

		/// <summary>
		/// Counts with the same filter as the list, without building any controls.
		/// </summary>
		public int NumberOfAbilitiesThatNeedBinding()
		{
			int count = 0;

			foreach (Ability ability in HullManager.ActiveShip.Abilities.Values)
			{
				if (HullManager.ActiveShip.AbilityNeedsToBeBound(ability))
					count++;
			}

			return count;
		}

		public override void UpdateTransition()
		{
			// The panel sits under the parent's stat panel, taking its x and width; its top slides
			// from 1 up to the stat panel's bottom while its height grows, keeping the lower edge
			// at 1. E.g. with the stat bottom at 0.4 and TransitionPosition 0.5, top is 0.7 and
			// height 0.3; at 1, top is 0.4 and height 0.6.
			RectangleF abilityListScreenRect = this.MainControl.GetDisplayRectOfOtherControlRelativeToThisParent((this.Parent as CustomizeMainScreen).StatScreen.MainControl);
			this.MainControl.UpdateDisplayRectRelativeToParent(abilityListScreenRect.Position.X, MathHelper.Lerp(1, abilityListScreenRect.BottomParentSpace, TransitionPosition), abilityListScreenRect.Size.X, (1 - abilityListScreenRect.BottomParentSpace) * TransitionPosition);
			// The panel fades in and out with the same position.
			this.MainControl.SetAlphaMultiplier(this.TransitionPosition);
		}

		public override void OnBeginTransitionIn()
		{
			base.OnBeginTransitionIn();
			// Rebuilt on every entry so bindings made since the last visit show up.
			this.InitializeLooseAbilityList();
			this.ForceCursorTransition = false;

			// Focus left from an earlier visit is dropped; default focus and the forced cursor
			// move are set only when the list has at least one row, pointing at the first.
			this.LastSelectedControl = null;
			this.TransitionCompleteDefaultFocus = null;

			if (this.LooseAbilityList.Controls.Count > 0)
			{
				this.ForceCursorTransition = true;
				this.TransitionCompleteDefaultFocus = this.LooseAbilityList.Controls[0];
			}
		}

		#endregion
	}
}
