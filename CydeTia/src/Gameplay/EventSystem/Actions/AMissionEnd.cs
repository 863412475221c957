/*
 * Ends the mission once: it runs the campaign completion logic and opens a MissionEndScreen for
 * the winning faction. EventManager.MissionComplete guards this step, so later activations of this
 * or any other AMissionEnd do nothing.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Factions;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AMissionEnd : EventAction
    {
        //  Public Members - - - - - - - - - - - -
        public FactionType WinningFaction;
        /// <summary>
        /// Either delegate may be null; a null SpecialAnimList gives the screen a null anim list.
        /// </summary>
        public OutDelegate<List<UIControl>> GetPrefixControls;
        public OutDelegate<UIAnimList> SpecialAnimList;
        public bool ShowMissionStats;

        //  Constructors - - - - - - - - - - - - - 
        public AMissionEnd(FactionType winningFaction, OutDelegate<List<UIControl>> getPrefixControls = null, 
                           OutDelegate<UIAnimList> specialAnimList = null, bool showMissionStats = true)
        {
            WinningFaction = winningFaction;
            GetPrefixControls = getPrefixControls;
            SpecialAnimList = specialAnimList;
            ShowMissionStats = showMissionStats;
        }

        public override void DoActionLocal()
        {
            if (!EventManager.MissionComplete)
            {
                MissionManager.DoCampaignMissionCompleteLogic();
                // The flag is set only after DoCampaignMissionCompleteLogic returns, so if that
                // call throws, the flag stays false.
                EventManager.MissionComplete = true;
                // SpecialAnimList is invoked here at activation, while GetPrefixControls is passed
                // on as a delegate without being called.
                GameScreenManager.AddScreen(new MissionEndScreen(WinningFaction, GetPrefixControls, 
                                                                 SpecialAnimList != null ? SpecialAnimList() : null, ShowMissionStats));
            }
        }

        public override EventAction Clone()
        {
            // The clone shares the same delegate instances.
            return new AMissionEnd(WinningFaction, GetPrefixControls, SpecialAnimList, ShowMissionStats);
        }

        public override string ToString()
        {
            return "[AMissionEnd] - WinningFaction: " + WinningFaction;
        }
    }
}
