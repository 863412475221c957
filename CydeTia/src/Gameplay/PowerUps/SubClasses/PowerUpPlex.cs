/*
 * Drops a plex pickup whose rank, and from it both the plex amount and the tint, is drawn at
 * creation and then sent to other clients in the creation packet. When collected, DoUniqueEffect
 * picks who gets paid: the whole faction's manned ships plus the local ship, or only the collector
 * if it is a FreeLancer. DoSingleEffect then grants plex and adds the visual and UI feedback.
 */
using System;
using System.Collections.Generic;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Audio;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GUI;
using System.IO;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    public class PowerUpPlex : PowerUp
    {
        public const string AnimationName = "PowerUpPlex";
        /// <summary>
        /// Midpoint between the base animated sprite scale and 0.25.
        /// </summary>
        static readonly float AScale = (AnimSpriteScale + 0.25f) * 0.5f;
        /// <summary>
        /// Each entry is equally likely, so the weights are rank 1 at 5 of 15, rank 2 at 4 of 15,
        /// rank 3 at 3 of 15, rank 4 at 2 of 15 and rank 5 at 1 of 15.
        /// </summary>
        static List<byte> RankChance = new List<byte>() { 1,1,1, 1,1, 2,2,2,2, 3,3,3, 4,4, 5 }; //for each plex powerup, how likely is it to have a plex value? Smaller chances throw out the loot distribution a bit, but that's fine.
        static Dictionary<byte, int> RankToPlex = new Dictionary<byte, int>() { { 1, 500 }, { 2, 1000 }, { 3, 1500 }, { 4, 2000 }, { 5, 2500 } }; //how much plex per ranking? Loot is balanced assuming a base 500 tho, so this can only be changed on official patches.
        static Dictionary<byte, Color> RankToTint = new Dictionary<byte, Color>() { { 1, Color.White }, { 2, PowerUp.InteractableTint }, { 3, new Color(140, 236, 255) }, { 4, new Color(248, 145, 255) }, { 5, new Color(255, 190, 120) } }; //hex: FFFFFF, C4FFFF, 8CECFF (tossup), F891FF, FFBE78

        const float Lifetime = 120.0f; //2m

        public byte Rank;

        /// <summary>
        /// Used by CloneEmpty; Rank stays at its default until ReadCreationPacket fills it in.
        /// </summary>
        public PowerUpPlex()
            : base("PowerUpPlex", Lifetime)
        {
            Type = PowerUpType.Plex;
        }

        public PowerUpPlex(Vector2 position, params FactionType[] eligibleFactions)
            : base(Lifetime, "PowerUpPlex", position, PowerUpType.Plex, eligibleFactions)
        {
            // For example, Next(15) returning 6 lands on an entry of 2, which RankToPlex turns
            // into 1000 plex.
            Rank = RankChance[ClientManager.Rand.Next(RankChance.Count)];
        }

        public override void DoUniqueEffect(Entity entity)
        {
            Entity local;
            FactionType f = entity.Faction.Type;

            // Faction members share the reward; FreeLancers have no team, so only the collector is
            // paid.
            if (f != FactionType.FreeLancers)
            {
                for (int i = 0; i < ClientManager.Entities[f].Count; i++)
                {
                    local = ClientManager.Entities[f][i];

                    // The local ship qualifies even if IsManned is false, so the local player
                    // always gets their share.
                    if (local.IsManned() || local.UID == ClientManager.LocalShip.UID)
                    {
                        DoSingleEffect(local);
                    }
                }
            }
            else
            {
                DoSingleEffect(entity);
            }
        }

        void DoSingleEffect(Entity e)
        {
            // The grant happens for every chosen entity; only the sprite below depends on
            // visibility.
            e.GrantPlex(RankToPlex[Rank]);

            // The sprite is shown only on live, targetable, non-stealthed entities.
            if (e.Live == 1 && e.IsTargetable > 0 && e.InStealth < 1)
            {
                ClientManager.AddAnimatedSprite("plex", AnimationType.Loop, BlendType.Alpha, RankToTint[Rank], 255, ref TDManager.ScaleAlphaRotationZero, 1, ref TDManager.ScaleAlphaRotationZero, AnimSpriteTransOut, 0, AScale, AScale, 0, -1, 0, 0, 0, e, 0); //When looted
            }
            // The message and sound are only for the local player's ship.
            if (e.UID == ClientManager.LocalShip.UID)
            {
                UIManager.AddCompletionMessage("[" + RankToPlex[Rank] + "] Plex Obtained!", null, 0, null, null, SBType.KillStreaks);
                AudioManager.PlaySound(SBType.UI, AnimationName);
            }
        }

        public override Color GetActiveTint()
        {
            return RankToTint[Rank];
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            byte rank = reader.ReadByte();
            // An unknown rank byte falls back to RankChance[0], which is rank 1 (500 plex), so
            // later lookups by Rank still find a key.
            this.Rank = RankToPlex.ContainsKey(rank) && RankToTint.ContainsKey(rank) ? rank : RankChance[0];
        }

        public override void WriteCreationPacket(BinaryWriter writer, bool writeHeader = true)
        {
            base.WriteCreationPacket(writer, writeHeader);
            // Written after the base fields, in the order ReadCreationPacket reads them back.
            writer.Write(this.Rank);
        }

        public override PowerUp CloneEmpty()
        {
            return new PowerUpPlex();
        }
    }
}
