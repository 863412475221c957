/*
 * Detonates the owner's decoys: UniqueCanActivate collects the positions of decoys that belong to
 * the owner, have a Target UID of 0 and lie within Range. Activate then runs one circle query, hit
 * pass and hit packet per position, with ActivationPosition switched to each decoy in turn. The
 * positions travel to other clients as a counted list of half-precision vectors, where
 * ActivateRemote only plays the effects. DoDetonateMedia empties the position list, so it has to
 * come after everything that reads it. The AI score counts the enemies around each qualifying
 * decoy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class DetonateDecoys : Ability
    {
        public float Range;
        public float Radius;
        /// <summary>
        /// Range squared, compared with squared distances so no square root is taken.
        /// </summary>
        float RangeSquared;
        public float Damage;
        /// <summary>
        /// Decoy positions gathered by UniqueCanActivate or ReadActivationPacket; DoDetonateMedia
        /// empties it.
        /// </summary>
        List<Vector2> ActivationPositions;

        public DetonateDecoys(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float range, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.Range = range;
            this.Radius = radius;
            this.Damage = damage;
            IsAEAbility = true;
            this.WritesRelativeHitPositions = true;
            // Let the ability activate in the state DisabledActivateEnabled names.
            this.DisabledActivateEnabled = true;
        }
        private DetonateDecoys(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id,
            float range, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            this.Range = range;
            this.Radius = radius;
            this.Damage = damage;
            this.RangeSquared = this.Range * this.Range;
            this.ActivationPositions = new List<Vector2>();
        }

        public override bool UniqueCanActivate()
        {
            var owner = ClientManager.EByID[this.OwnerUID];
            AIDecoy decoy;
            var decoyPos = default(Vector2);
            var distVec = default(Vector2);
            // The list is rebuilt on every check, so positions left from an earlier check never
            // carry over.
            this.ActivationPositions.Clear();
            for (int i = 0; i < ClientManager.AIDecoysChecked.Count; i++)
            {
                decoy = ClientManager.AIDecoysChecked[i];
                // Only decoys owned by this ability's owner and whose Target UID is 0 can be
                // detonated.
                if (decoy.OwnerUID == this.OwnerUID && decoy.Target.GetUID() == 0)
                {
                    decoyPos = decoy.Target.GetPosition2D();
                    distVec.X = owner.Position2D.X - decoyPos.X;
                    distVec.Y = owner.Position2D.Y - decoyPos.Y;
                    if (distVec.X * distVec.X + distVec.Y * distVec.Y <= this.RangeSquared)
                        this.ActivationPositions.Add(decoyPos);
                }
            }

            if (this.ActivationPositions.Count > 0)
                return true;
            else
            {
                // With no decoy in range the check fails and, when allowed, shows the no-hologram
                // error.
                if (this.CanAddErrorMessage())
                    AddErrorMessage(GUI.ErrorMessage.AbilityNoValidHologramFound);
            }
            return false;
        }

        public override void Activate()
        {
            base.Activate();
            // Takes one sixtieth of a second off the cooldown that base.Activate set.
            this.CooldownRemaining -= 1.0f / 60.0f;
            for (int i = 0; i < this.ActivationPositions.Count; i++)
            {
                // OnEnemyHit reads ActivationPosition, so it is set to each decoy before that
                // decoy's query and hit pass.
                this.ActivationPosition = this.ActivationPositions[i];
                ClientManager.GetEnemyCircleCollisions(this, this.ActivationPosition, this.Radius, true, true);
                this.DoLocalHitLogic();
                this.WriteTickHitPacket();
                // Clearing after each decoy keeps one decoy's hits out of the next decoy's packet.
                this.ClearHitLists();
            }
            // Runs last because it empties ActivationPositions.
            this.DoDetonateMedia();
        }
        public override void ActivateRemote(float latency)
        {
            // The positions come from ReadActivationPacket; remote clients only play the effects
            // here.
            this.DoDetonateMedia();
        }
        void DoDetonateMedia()
        {
            var factionColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            for (int i = 0; i < ActivationPositions.Count; i++)
            {
                ParticleCreator.Burst(this.ActivationPositions[i], Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, this.Radius, 1.0f, 1, GlobalCooldownMedium);
                ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, factionColor, 255, ref TDManager.Identity, 0, ref TDManager.ScaleAlphaRotationZero, 1.0f, 0f, 1, 1, 0f, 0f, 0f, 0f, 0f, ClientManager.AddIANode(ActivationPositions[i], Vector2.Zero, Vector2.Zero, this.Radius, 0), 0);
                AudioManager.PlaySound3D(Audio.SBType.Shot, "haunt", ActivationPositions[i], 1.0f);
            }
            ActivationPositions.Clear();
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            var enemy = ClientManager.EByID[entityUID];
            // The direction points from the enemy toward the detonation point.
            enemy.DealDirectDamage(this, this.Damage, OwnerUID, new Vector2(this.ActivationPosition.X - enemy.Position2D.X, this.ActivationPosition.Y - enemy.Position2D.Y));
        }

        #region Packets

        public override void WriteUniqueActivationData()
        {
            // A ushort count followed by half-precision vectors; ReadActivationPacket reads them
            // back in the same order, at reduced precision.
            NetManager.Writer.Write((ushort)this.ActivationPositions.Count);
            for (int i = 0; i < this.ActivationPositions.Count; i++)
                NetManager.WriteAsHalfVector2(this.ActivationPositions[i]);
        }

        #region Ability Packets

        public override void ReadActivationPacket()
        {
            var count = NetManager.Reader.ReadUInt16();
            this.ActivationPositions.Clear();
            for (int i = 0; i < count; i++)
                ActivationPositions.Add(NetManager.ReadHalfVector2());
        }

        #endregion

        public override void WriteOnActivateHitPacket()
        {
            // Puts the position ahead of the base hit data; ReadHitPacket reads it back first, so
            // remote hits use the right decoy.
            WriteActivationPosition();
            base.WriteOnActivateHitPacket();
        }
        public override void ReadHitPacket()
        {
            this.ReadActivationPosition();
            base.ReadHitPacket();
        }

        #endregion

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            float score = 0;
            AIDecoy decoy;
            var decoyPos = default(Vector2);
            var distVec = default(Vector2);
            // HitEnemyEntityUIDs is used as scratch space here and is emptied before and after.
            this.HitEnemyEntityUIDs.Clear();
            for (int i = 0; i < ClientManager.AIDecoysChecked.Count; i++)
            {
                decoy = ClientManager.AIDecoysChecked[i];
                if (decoy.OwnerUID == this.OwnerUID && decoy.Target.GetUID() == 0)
                {
                    decoyPos = decoy.Target.GetPosition2D();
                    distVec.X = ai.Position2D.X - decoyPos.X;
                    distVec.Y = ai.Position2D.Y - decoyPos.Y;
                    if (distVec.X * distVec.X + distVec.Y * distVec.Y <= this.RangeSquared)
                    {
                        var scatter = (float)ClientManager.Rand.NextDouble();
                        // The test radius grows randomly up to (2 − Piloting) times Radius;
                        // scatter squared favours small growth. With Piloting 0.5 and scatter 1
                        // the factor is 1.5, and with Piloting 1 it is always 1.
                        ClientManager.GetEnemyCircleCollisions(this, decoyPos, this.Radius * MathHelper.Lerp(1.0f, 2.0f - ai.Piloting, scatter * scatter), true, true);
                        // Each query adds the current hit count times GlobalCooldownMedium to the
                        // score.
                        score += this.HitEnemyEntityUIDs.Count * GlobalCooldownMedium;
                    }
                }
            }
            this.HitEnemyEntityUIDs.Clear();
            return score;
        }

        public override Ability Clone()
        {
            // The private constructor carries GlobalCooldown and ID into the copy.
            return new DetonateDecoys(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, Radius, Damage);
        }
    }
}
