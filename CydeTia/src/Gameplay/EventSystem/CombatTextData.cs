/*
 * Sums amounts per entity and periodically turns each total into floating HUD stat text. Callers
 * check ShouldAdd and then Add; Update, run regularly, emits one text for each entity whose total
 * has reached MinThreshold and whose last text is at least TimeBetweenText old, then zeroes that
 * total and stamps the time. Speed and colour move from Min to Max values as the total goes from
 * MinThreshold to MaxThreshold. The named game option disables the feature when "Off" and selects
 * the abbreviated mode when "On".
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.GUI;
using CydeTia.Gameplay.Managers;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem
{
    public class CombatTextData
    {
        public const float Def_TimeBetweenText = 1f/30f;
        public const float Def_MinThreshold = 25f;
        public const float Def_MaxThreshold = 600f;
        public const float Def_LerpPower = 0.5f;
        public const float Def_MinSpeed = 0.4f;
        /// <summary>
        /// The default MaxSpeed is lower than MinSpeed, so larger totals drift more slowly.
        /// </summary>
        public const float Def_MaxSpeed = 0.05f;

        protected string Option;
        /// <summary>
        /// Running total per entity UID.
        /// </summary>
        protected Dictionary<ushort, float> Buffer;
        /// <summary>
        /// Game time of each entity's last emitted text; new entries start at 0.
        /// </summary>
        protected Dictionary<ushort, float> Times;
        /// <summary>
        /// UIDs emitted in the current Update, applied after the loop because Buffer cannot change
        /// while its keys are enumerated.
        /// </summary>
        protected List<ushort> Resets;

        public float TimeBetweenText;
        public float MinThreshold;
        public float MaxThreshold;
        public float LerpPower;
        public Color MinTint;
        public Color MaxTint;
        public Vector2 Direction;
        public float MinSpeed;
        public float MaxSpeed;
        public string PostFix;
        public InstanceBool<Entity> ValidEntity;
        public float DirectionAngleVariation;
        public int AngleVariationPower;
        public Vector2 Acceleration;

        public CombatTextData(string option, Vector2 direction, Color minTint, Color maxTint,
            float minThreshold = Def_MinThreshold, float maxThreshold = Def_MaxThreshold, float lerpPower = Def_LerpPower,
            float minSpeed = Def_MinSpeed, float maxSpeed = Def_MaxSpeed, string postFix = "", InstanceBool<Entity> validEntity = null,
            float directionAngleVariation = 0, int angleVariationPower = 2, Vector2? acceleration = null)
        {
            Option = option;
            Buffer = new Dictionary<ushort, float>();
            Times = new Dictionary<ushort, float>();
            Resets = new List<ushort>();
            Direction = direction;
            MinTint = minTint;
            MaxTint = maxTint;
            MinThreshold = minThreshold;
            MaxThreshold = maxThreshold;
            LerpPower = lerpPower;
            MinSpeed = minSpeed;
            MaxSpeed = maxSpeed;
            PostFix = postFix;
            if (validEntity == null)
            {
                // By default only the local ship gets combat text.
                validEntity = (e => e.UID == ClientManager.LocalShip.UID);
            }
            ValidEntity = validEntity;
            DirectionAngleVariation = directionAngleVariation;
            AngleVariationPower = angleVariationPower;
            // With no acceleration given, text does not accelerate.
            Acceleration = acceleration != null ? acceleration.Value : Vector2.Zero;
        }

        public void Update()
        {
            // In abbreviated mode speed and acceleration are halved and the smaller standard font
            // is used.
            bool abbreviate = OptionsManager.Strings["Game"][Option] == "On";
            float abbreviateMulti = abbreviate ? 0.5f : 1;
            Vector2 acceleration = Acceleration * abbreviateMulti;
            foreach (ushort uid in Buffer.Keys)
            {
                float amount = Buffer[uid];
                if (amount >= MinThreshold && ClientManager.TotalElapsedGameTimeSeconds - Times[uid] >= TimeBetweenText)
                {
                    Entity e = ClientManager.EByID[uid];
                    // Example with defaults: a total of 168.75 lies a quarter of the way from 25
                    // to 600, and 0.25^0.5 gives 0.5, so speed is 0.225 and the tint is midway;
                    // totals past 600 clamp to 1.
                    float lerpAmount = (float)Math.Pow(MathHelper.Clamp(MathUtil.GetLerpAmount(MinThreshold, MaxThreshold, amount), 0, 1), LerpPower);
                    float speed = MathHelper.Lerp(MinSpeed, MaxSpeed, lerpAmount) * abbreviateMulti;
                    Color clr = Color.Lerp(MinTint, MaxTint, lerpAmount);
                    // The amount is rounded to the nearest integer, and the direction is rotated
                    // by a random angle within plus or minus DirectionAngleVariation, shaped by
                    // AngleVariationPower.
                    HudMainScreen.AddStatText((int)(amount + 0.5f), e, clr,
                        MathUtil.RotateVector2(Direction, MathUtil.LerpMean(-DirectionAngleVariation, DirectionAngleVariation, (float)ClientManager.Rand.NextDouble(),
                        AngleVariationPower)) * speed, acceleration, abbreviate ? UIThemes.Standard.Font : UIThemes.StandardLargeFont.Font,
                        PostFix);
                    Resets.Add(uid);
                }
            }
            // Iterates backwards so RemoveAt keeps earlier indices valid; the list ends empty.
            for (int i = Resets.Count - 1; i >= 0; i--)
            {
                Buffer[Resets[i]] = 0;
                Times[Resets[i]] = ClientManager.TotalElapsedGameTimeSeconds;
                Resets.RemoveAt(i);
            }
        }

        public bool Active
        {
            // Any value other than "Off", including "On", counts as active.
            get { return OptionsManager.Strings["Game"][Option] != "Off"; }
        }

        public bool CheckValid(ushort uid)
        {
            return CheckValid(ClientManager.EByID[uid]);
        }

        public bool CheckValid(Entity e)
        {
            return ValidEntity(e);
        }

        public void Add(ushort uid, float amount)
        {
            // Both dictionaries gain the UID together; a time of 0 lets the first text appear as
            // soon as the threshold is met.
            if (!Buffer.ContainsKey(uid))
            {
                Buffer.Add(uid, 0);
                Times.Add(uid, 0);
            }
            Buffer[uid] += amount;
        }

        public bool ShouldAdd(ushort uid)
        {
            return Active && CheckValid(ClientManager.EByID[uid]);
        }

        public void Reset(ushort uid)
        {
            // Only the total is cleared; the last emission time is kept.
            if (Buffer.ContainsKey(uid))
            {
                Buffer[uid] = 0;
            }
        }

        public void Remove(ushort uid)
        {
            // Removes the UID from both dictionaries; an absent UID changes nothing.
            Buffer.Remove(uid);
            Times.Remove(uid);
        }

        public void Clear()
        {
            Buffer.Clear();
            Times.Clear();
            Resets.Clear();
        }
    }
}
