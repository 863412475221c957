/*
 * Runs a gameplay screen whose background is a rostrum grid, dark-energy specks and a single star.
 * InitLevel does the base setup without a background and resets the rostrum manager. When asked
 * to, it then builds the grid from the mission's rostrum settings, places the star, spawns the
 * dark energy and sets SatelliteManager.BackgroundCreated. Each frame the rostrum is updated, and
 * it is drawn before the dark energy. UnloadBackground tears down all three parts and clears the
 * flag, while SpecialCaseClear unloads only the rostrum and clears the grid's maps.
 */
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.Rostrum;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.GameStateManagement.Screens.GameplayScreens
{
    public class RostrumGameplayScreen: GameplayScreen
    {

        #region Initialization


        public RostrumGameplayScreen(Mission mission)
            : base(mission, false)
        {
            
        }



        #endregion

        #region Update Functions

        protected override void UpdateBackground()
        {
            RostrumManager.Update();
        }


        protected override void UnloadBackground()
        {
            RostrumManager.Unload();
            RostrumGridGPU.Unload();
            SpaceSpeck3DManager.Unload();
            // Clears the flag set at the end of InitLevel, so it matches the unloaded background.
            SatelliteManager.BackgroundCreated = false;
        }


        protected override void SpecialCaseClear()
        {
            RostrumManager.Unload();
            // Clears the grid's maps instead of calling RostrumGridGPU.Unload, which
            // UnloadBackground uses.
            RostrumGridGPU.ClearMaps();
        }


        #endregion

        #region Draw Functions


        protected override void InitLevel(bool createBackground = true)
        {
            // Passes false so the base skips its own createBackground path, because this override
            // builds the rostrum background below.
            base.InitLevel(false);
            RostrumManager.Initialize();
            if (createBackground)
            {
                // Falls back to RostrumData.Default when the mission has none, so the grid always
                // gets settings.
                RostrumData data = MissionManager.CurrentMission.RostrumData != null ? MissionManager.CurrentMission.RostrumData : RostrumData.Default;
                // The failure count resets only on a full build; InitLevel(false) leaves it
                // unchanged.
                MissionManager.MissionFailureCount = 0;
                RostrumGridGPU.Initialize(data.GridResolution, data.GridScale, data.LowHSV, data.MidHSV, data.HighHSV, (float)Math.Sqrt(566.9999957084656), data.EMForceMultiplier, data.NonBurstEMForceMultiplier, data.Friction, data.SpringConstant);
                SatelliteManager.ActiveStar = new Star(new Vector3(0, 10000, 0), 1);
                SatelliteManager.ActiveStar.Color = new Vector3(1, 1, 1);
                SatelliteManager.ActiveStar.SetEntityLighting(1);
                SpaceSpeck3DManager.CreateDarkEnergy(data.NumDarkEnergy);
                SatelliteManager.BackgroundCreated = true;
            }
        }

        
        protected override void DrawBackground()
        {
            RostrumManager.Draw();
            SpaceSpeck3DManager.DrawDarkEnergy(1);
        }
        #endregion
    }
}
