/*
 * Grants a hull as a bonus. It is offered only to the local ship while that hull is not yet owned,
 * completion marks the hull both unlocked and owned in HullManager, and its first UI control opens
 * the hull inspection screen.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Factions;
using CydeTia.GameStateManagement;
using Microsoft.Xna.Framework;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses
{
    /// <summary>
    /// Grants the given hull
    /// </summary>
    public class ABonusHull : ABonus
    {
        public ushort HullId;      

        public ABonusHull(ETargets recipients, string name, ushort hullId, string description = null)
            : base(recipients, name, description)
        {
            HullId = hullId;
        }

        public override bool CheckAvailable(Entity e, UIGameScreen screen)
        {
            return base.CheckAvailable(e, screen) && e == ClientManager.LocalShip && !HullManager.Hulls[HullId].Owned;
        }

        public override void OnCompletion()
        {
            base.OnCompletion();

            HullManager.Hulls[HullId].Unlocked = true;
            HullManager.Hulls[HullId].Owned = true;
        }

        public override string GetUniqueMessage()
        {
            return "Hull Acquired - " + HullManager.Hulls[HullId].Name;
		}

		public override List<UIControl> GetControls(UIGameScreen screen)
		{
			List<UIControl> controls = base.GetControls(screen);

			UIControl label = controls[0];
			// This assumes base.GetControls returns at least one control; selecting or inspecting
			// that control opens the inspection for HullId.
			label.OnSelectLogic = (() =>
			{
				GameScreenManager.CreateHullInspect(HullId, label.OwningScreen, label, false);
			});
			label.OnInspectionLogic = label.OnSelectLogic;

			return controls;
		}

        public override EventAction Clone()
        {
            // Cloning is set before the copy is built, and LegacyName is carried over because the
            // constructor does not take it.
            Cloning = true;
            return new ABonusHull(Recipients, Name, HullId, Description) { LegacyName = LegacyName };
        }

        public override string ToString()
        {
            return CommonToString("ABonusHull") + ", Hull: " + HullManager.Hulls[HullId].Name;
        }
    }
}
