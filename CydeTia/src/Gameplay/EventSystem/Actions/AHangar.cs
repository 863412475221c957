/*
 * Implements an event action that shows a ship hull in a hangar scene through the image sequencer.
 * The hangar textures load in the constructor only while the static LoadAssets flag is set. Clone
 * sets that flag just before constructing and the constructor clears it, so only the instance
 * built right after a Clone call loads textures. DoActionLocal builds a transition frame with the
 * hangar background and a hull model control, or queues an empty image when Hull is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AHangar : EventAction
    {
        /// <summary>
        /// Shared across all instances; it is true only between a Clone call and the constructor it
        /// triggers.
        /// </summary>
        private static bool LoadAssets;

        public Hull Hull;
        public Factions.FactionType Faction;
        public Texture2D Hangar;
        public TextureCube EnvMap;
        public TextureCube LumMap;

        /// <summary>
        /// Used for both the transition-in and transition-out times.
        /// </summary>
        private static float TransTime = 1;

        public AHangar(Hull model, Factions.FactionType faction = Factions.FactionType.Runners)
        {
            Hull = model;
            Faction = faction;
            if (LoadAssets)
            {
                Hangar = GameStateManagement.GameScreenManager.ActiveGameplayScreen.Content.Load<Texture2D>("Textures\\Hanger\\main");
                EnvMap = GameStateManagement.GameScreenManager.ActiveGameplayScreen.Content.Load<TextureCube>("Textures\\Hanger\\envMap");
                LumMap = GameStateManagement.GameScreenManager.ActiveGameplayScreen.Content.Load<TextureCube>("Textures\\Hanger\\lumMap");
                LoadAssets = false;
            }
        }

        public override void DoActionLocal()
        {
            if (Hull != null)
            {
                TransitionFrame TF = new TransitionFrame(new UITexture(Hangar, Alignment.Center, true, false), TransTime, TransTime, new Vector2(-1, 1), new Vector2(-1, 1), new Vector2(2, 2), new Vector2(2, 2), Color.White, Color.White, 0, 1);
                TF.Main.AddUIControl(0, 0, 1, 1, new UIHangarModel(Hull, Faction, EnvMap, LumMap));
                // The frame queued here uses whatever Hangar, EnvMap and LumMap this instance
                // holds, which are null unless it loaded them.
                ImageSequencer.AddImage(TF, Hangar);
            }
            else
            {
                ImageSequencer.AddImage(null, null);
            }
        }

        public override EventAction Clone()
        {
            // Setting the flag before constructing makes the new instance load the hangar textures
            // and cube maps.
            LoadAssets = true;
            return new AHangar(Hull, Faction);
        }

        public override string ToString()
        {
            return "[AHangar] - Hull: " + (Hull != null ? Hull.Name : "N/A") + ", Faction: " + Faction;
        }
    }
}
