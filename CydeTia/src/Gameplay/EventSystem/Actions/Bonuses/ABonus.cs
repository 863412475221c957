/*
 * A base class for mission bonus actions. When triggered, it resolves its recipients and runs
 * per-entity logic on each one. For the local player's ship it also shows a completion message,
 * counts the completion and records the player's hull in the pilot's saved bonus table. That
 * record is keyed by mission, bonus legacy name and lowest difficulty. Subclasses supply the
 * message text and may override per-entity logic, availability and GUI controls.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses
{
    public abstract class ABonus : EventAction
    {
        /// <summary>
        /// A static flag shared by all bonuses. The constructor clears it after one registration,
        /// so setting it affects only the next bonus that is constructed.
        /// </summary>
        protected static bool Cloning;
        public ETargets Recipients;
        public string LegacyName;
        public string Name;
        public string Description;
        public ushort Completed;

        public ABonus(ETargets recipients, string name, string description)
        {
            if (Cloning)
            {
                MissionManager.MissionBonuses.Add(this);
                Cloning = false;
            }

            Recipients = recipients;
            Name = name;
            // LegacyName starts equal to Name, and saving uses LegacyName as its key.
            LegacyName = name;
            Description = description;
        }

        #region EventAction Members
        public override void DoActionLocal()
        {
            // GetTargets(false) fills TargetUIDs before the loop reads it.
            Recipients.GetTargets(false);

            Entity entity;
            for (int i = 0; i < Recipients.TargetUIDs.Count; i++)
            {
                entity = ClientManager.EByID[Recipients.TargetUIDs[i]];

                EntitySpecificBonusLogic(entity);
                // Only the local player's ship gets the message, the counter increment and the
                // save.
                if (entity.UID == ClientManager.LocalShip.UID)
                {
                    if (Name != null && UIManager.CompletionMessages != null)
                        UIManager.CompletionMessages.AddMessage("Bonus Completed!", null, 0, Name, null, SBType.KillStreaks);

                    Completed++;

                    DoSaveLogic();
                }
            }
        }
        #endregion

        #region Logic

        private void DoSaveLogic()
        {
            // Each check returns early, so the hull is recorded only in a mission, bonus and
            // difficulty entry that already exists; no entry is created here.
            if (LegacyName == null || LegacyName == "" || MissionManager.CurrentMission == null)
                return;
            if (!Managers.Pilot.Bonuses.ContainsKey(MissionManager.CurrentMission.LegacyName))
                return;
            if (!Managers.Pilot.Bonuses[MissionManager.CurrentMission.LegacyName].ContainsKey(LegacyName))
                return;
            if (!Managers.Pilot.Bonuses[MissionManager.CurrentMission.LegacyName][LegacyName].ContainsKey((byte)EventManager.GetLowestDifficulty()))
                return;

            // AddUnique keeps repeated completions with the same hull from adding duplicates.
            Managers.Pilot.Bonuses[MissionManager.CurrentMission.LegacyName][LegacyName][(byte)EventManager.GetLowestDifficulty()].AddUnique(ClientManager.GetPlayerHullLegacy());
        }

        public virtual void OnCompletion()
        {
        }

        public virtual void EntitySpecificBonusLogic(Entity e)
        {
        }

        public virtual bool CheckAvailable(Entity e, UIGameScreen screen)
        {
            return Recipients.CheckValid(e, false);
        }

        public string GetMessage()
        {
            // For example, the name "Speed" with the unique text "x" gives "Speed: x", and a null
            // name gives just "x".
            return (Name != null ? Name + ": " : "") + GetUniqueMessage();
        }

        public abstract string GetUniqueMessage();
        #endregion

        #region GUI

        public virtual List<UIControl> GetControls(UIGameScreen screen)
        {
            List<UIControl> ret = new List<UIControl>();

            ret.Add(new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, MissionEndScreen.SuccessTint, MissionEndScreen.SuccessTint, GetMessage(), false, null));
            // ret[0] is the label that was just added, so clicking or inspecting it shows the
            // description.
            SetInspectDescriptionLogic(ret[0]);

            return ret;
        }

        public void SetInspectDescriptionLogic(UIControl control)
        {
            UIEvent evt = null;
            if (Description != null)
            {
                UIControl c = control;
                // evt is null at this point, so ?? builds the lambda, and the same delegate is
                // assigned to both the inspection and the select handler.
                control.OnInspectionLogic = control.OnSelectLogic = evt ??
                    (evt = () =>
                    {
                        // The popup height is 0.5, and its width is corrected from 16:9 to the
                        // current aspect ratio. At 16:9 the width is 0.5; at 4:3 it is about
                        // 0.667.
                        Vector2 scale = new Vector2(0.5f * (16f / 9f) / ClientManager.AspectRatio, 0.5f);
                        GameScreenManager.CreatePopUp(control.OwningScreen, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, Description, control.OwningScreen),
                            0, false, control, Vector2.Zero, Vector2.Zero,
                            new Vector2(-scale.X * 0.5f, scale.Y * 0.5f), scale);
                    });
            }
        }

        protected string CommonToString(string name)
        {
            // For example, the name "Kill" gives "[Kill] - Recipients: ..., Name: ...,
            // Description: ...".
            return "[" + name + "] - Recipients: " + ETargets.ToString(Recipients) +
                ", Name: " + Name + ", Description: " + Description;
        }
        #endregion
    }
}
