using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Audio;
using CydeTia.Networking;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Kill-streak passive that spends its stacks to cancel a lethal hit, then phases, shields and
    /// heals the owner in proportion to the stacks spent.
    /// </summary>
    public class Shroud : KillStreakBuff
    {
        #region Fields

        public float PhaseDurationPerStack;

        /// <summary>
        /// Stack count captured at local activation and sent in the packet, so remote clients use
        /// the same value after the stacks are removed.
        /// </summary>
        private byte ActiveStacks;

        private List<AnimatedSprite> Sprites;

        #endregion

        #region Constructors

        public Shroud(string name, float phaseDurationPerStack, params Buff[][] rankBuffs)
            : base(name, rankBuffs)
        {
            PhaseDurationPerStack = phaseDurationPerStack;
            // Lets the passive fire while abilities are disabled and skips the usual activation
            // cost, since it triggers from a killing blow rather than player input.
            DisabledActivateEnabled = true;
            DoActivationCostLogic = false;
        }

        /// <summary>
        /// Cloning constructor: only clones subscribe to damage and buff events, so the public
        /// template instance never reacts in play.
        /// </summary>
        protected Shroud(string name, ushort id, float phaseDurationPerStack, ushort[][] rankBuffs, Dictionary<ushort, ushort> buffStacks)
            : base(name, id, rankBuffs, buffStacks)
        {
            PhaseDurationPerStack = phaseDurationPerStack;

            EventManager.ModifyDamageDeathPrevent += ModifyDirectDamage;
            EventManager.OnBuffApply += BuffEvent;
            EventManager.OnBuffUnapply += BuffEvent;

            Sprites = new List<AnimatedSprite>();
        }

        #endregion

        #region Methods

        public override void Activate()
        {
            // The count must be read before CommonActivate, which strips every kill-streak stack.
            Entity owner = ClientManager.EByID[OwnerUID];

            // NOTE: Assume the buff stack cache is the most recent that was synched (it should be 
            // if this method is being called)
            ActiveStacks = (byte)owner.GetNumberOfBuffsByID(BuffManager.E_ShroudBS.ID, ushort.MinValue);

            CommonActivate();

            base.Activate();
        }

        /// <param name="latency"></param>
        public override void ActivateRemote(float latency)
        {
            // ActiveStacks here comes from ReadActivationPacket, not from the remote entity's buff
            // cache.
            CommonActivate();

            base.ActivateRemote(latency);
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Apply a status effect equal to the number of active stacks in duration
            float duration = ActiveStacks * PhaseDurationPerStack - EstimatedLatency;
            // Duration is stacks times PhaseDurationPerStack less the estimated latency, e.g. 3
            // stacks at 1.5s with 0.1s latency gives 4.4s of phase, invulnerability and target
            // jamming.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, duration, ushort.MinValue, 0f);
            BuffManager.E_Invulnerability.Apply(OwnerUID, OwnerUID, duration, ushort.MinValue, 0);
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, duration, ushort.MinValue, 0);

            // Remove all immobilize debuffs
            if (owner.IsLocal == 1)
            {
                // Not a client command for this abilit to work, so still put in "synched unapply"
                BuffManager.BeginSynchedUnapply();
                // Only the owning client strips immobilize and grapple debuffs; wrapping the
                // removal in a synched unapply lets the other clients see it.
                owner.RemoveDebuffsByType(Buffs.Enums.BuffType.MoveImpare, 99999);
                owner.RemoveDebuffsByType(Buffs.Enums.BuffType.Grapple, 99999);
                BuffManager.EndSynchedUnapply();
            }

            // Heal to full at 5 stacks, else set HP and SP proportional to the stacks
            float healRatio = ActiveStacks / 5f;
            // Shield and hull are set to a fraction of max, not added to; 5 stacks gives 1.0
            // (full) and 2 stacks gives 0.4.
            owner.Statistics.Shield.Current = healRatio * owner.Statistics.Shield.Max;
            owner.Statistics.Hull.Current = healRatio * owner.Statistics.Hull.Max;

            // Remove all buff stacks of the kill streak buff
            foreach (ushort buffID in BuffStacks.Keys)
            {
                // Removes every buff of each kill-streak rank, so the stack count resets to zero
                // after use.
                owner.RemoveBuffsByID(buffID, 99999, ushort.MinValue);
            }

            // Cosmetic activation effect
            {
                // The square root softens the scaling: 1 stack gives about 0.45 of full size and 5
                // stacks gives 1.0.
                float burstScale = (float)Math.Sqrt(healRatio);
                ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.A_Shroud, owner.Faction.BrightTint,
                    burstScale * 100f, 1f, 0, burstScale, false);
                AudioManager.PlaySound3D(SBType.Shot, "rogueShadow", ref ActivationPosition, 1f);
            }
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            // Must stay in the same order as ReadActivationPacket: position first, then the
            // one-byte stack count.
            NetManager.Writer.Write(ActiveStacks);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ActiveStacks = NetManager.Reader.ReadByte();
        }

        /// <summary>
        /// Runs on every client for damage that would kill the owner. A lethal hit is cancelled
        /// whenever at least one stack exists, but only the local owner actually activates.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // This applies to the local and remote logic because there needs to be a way to ensure both 
            // report the killing blow (by the actual miser bullet, not the phase from shroud) even if the 
            // remote "relative position" is off
            if (recieverUID == OwnerUID)
            {
                Entity entity = ClientManager.EByID[OwnerUID];

                // NOTE: Assume the buff stack cache is the most recent that was synched (it should be 
                // if this method is being called)

                // Activate if at any amount of shroud stacks (because phase duration is applied)
                if (damage >= entity.CurrentHPEffective &&
                    entity.GetNumberOfBuffsByID(BuffManager.E_ShroudBS.ID, ushort.MinValue) > ushort.MinValue)
                {
                    // NOTE: Only assign the damage to 0 if we want it to be local canactivate logic, 
                    // otherwise just use estimation
                    damage = 0;

                    // Only use it when local to do the "canactivate" check even though local and remote 
                    // logic are the same
                    if(entity.IsLocal == (byte)1)
                    {
                        // Forces the activation checks through, so the death-prevent can still
                        // fire when cooldown or disabled state would normally block it.
                        ForceCanActivate = true;
                        TryActivate(false);
                    }
                }
            }

            // Returns the damage that remains, which is zero when the death was prevented.
            return damage;
        }

        /// <param name="b"></param>
        public void BuffEvent(Buff b)
        {
                // If this skill is being used by the user of this game client, make a particle called "kill mark" above the ship with the stacks of this passive to communicate 
                // to the user and opponent that this skill is yet to be utilized
                if (OwnerUID == ClientManager.LocalShip.UID && b.EffectedEntityUID == OwnerUID && b.ID == BuffManager.E_ShroudBS.ID)
                {
                        // Only the local player's own ship redraws the kill-mark notches, and only
                        // when its shroud stack buff changes.
                        DoLocalPlayerKillMarkLogic();
                }
        }

        private void DoLocalPlayerKillMarkLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            int activeStacks = owner.GetNumberOfBuffsByID(BuffManager.E_ShroudBS.ID, ushort.MinValue);

            // Clean up the old sprites
            for (int i = 0; i < Sprites.Count; i++)
            {
                // Old notch sprites are deactivated before the list is cleared, so stale notches
                // stop drawing.
                Sprites[i].IsActive = (byte)0;
            }
            Sprites.Clear();

            // Create the notches
            float birthTangentNotchOffset = 0.225f;
            float deathTangentNotchOffset = 0.3f;
            float birthNormalSpacing = 0.3f;
            float birthNormalZOffset = 1f + birthNormalSpacing * GlobalCooldownMedium;
            Color notchColor = new Color(255, 225, 120, 255);

            // Up to four notches are spread evenly across the tangent offset: i/3 gives lerp
            // positions of -0.225, -0.075, 0.075 and 0.225.
            for(int i = 0; i < Math.Min(4, activeStacks); i++)
            {
                Sprites.Add(ClientManager.AddAnimatedSprite("notch", AnimationType.None, BlendType.Alpha, notchColor,
                    255, ref TDManager.AlphaRotationZero, 0f, ref TDManager.AlphaRotationZero, 0f, float.MaxValue,
                    birthNormalSpacing, deathTangentNotchOffset, MathHelper.Lerp(-1 * birthTangentNotchOffset,
                    birthTangentNotchOffset, i / 3f), birthNormalZOffset, 0f, MathHelper.PiOver2, 0f, owner));
            }

            // In the case of 5 stacks add a notch in the center as well
            if (activeStacks == 5)
            {
                // A fifth stack gets its own centered notch instead of a fifth slot in the row.
                Sprites.Add(ClientManager.AddAnimatedSprite("notch", AnimationType.None, BlendType.Alpha, notchColor,
                    255, ref TDManager.AlphaRotationZero, 0f, ref TDManager.AlphaRotationZero, 0f, float.MaxValue,
                    birthNormalSpacing, deathTangentNotchOffset, ushort.MinValue, birthNormalZOffset, 0f, 0f, 0f, owner));
            }
        }

        public override Ability Clone()
        {
            return new Shroud(Name, ID, PhaseDurationPerStack, RankBuffs, BuffStacks);
        }

        public override void Dispose()
        {
            base.Dispose();
            EventManager.ModifyDamageDeathPrevent -= ModifyDirectDamage;
            EventManager.OnBuffApply -= BuffEvent;
            EventManager.OnBuffUnapply -= BuffEvent;
        }

        #endregion
    }
}
