/*
 * Casts a single laser ray from the owner along its facing. A hit enemy receives the G_EnergyChain
 * buff and the owner gets timed environment protection. A miss draws the chain line with a burst
 * and a sound. The local client decides hit or miss and appends a boolean to the activation
 * packet, so remote clients replay the same miss media. The AI scores it only in the Aggressive
 * strategy against a movable target, and the score grows with distance.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class EnergyChain : LaserAbility
    {
        public float Duration;

        public EnergyChain(string name, AbilityType type, AbilityAlignment alignment, float length, float width,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float duration)
            : base(name, type, alignment, length, width, 0, 1, 0,0,0, cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload)
        {
            Duration = duration;
        }
        
        private EnergyChain(string name, AbilityType type, AbilityAlignment alignment, float length, float width,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, float duration, ushort id)
            : base(name, type, alignment, length, width, 0, 1, 0, 0,0, cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Duration = duration;
            CanHitImmovable = false;
        }

        public override void Activate()
        {
            ActivationPosition = ClientManager.EByID[OwnerUID].Position2D;
            ActivationDirection = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection;
            // GetLaserCollisions returns how far along the ray the hit lies, and the collision
            // point is built from it. For example, origin (0,0), direction (0,1) and length 300
            // give (0,300).
            CollisionLength = ClientManager.GetLaserCollisions(this);
            CollisionPoint.X = ActivationPosition.X + ActivationDirection.X * CollisionLength;
            CollisionPoint.Y = ActivationPosition.Y + ActivationDirection.Y * CollisionLength;
            // Miss media plays locally only when nothing was hit. The same condition is written
            // into the packet for remote clients.
            if (HitEnemyEntityUIDs.Count == 0)
            {
                DoNoHitMedia();
            }
            DoLocalHitLogic();
            WriteActivationPacket();
            ClearHitLists();
        }

        private void DoNoHitMedia()
        {
            float scale = 2f;

            // The line width is the data's default width scaled by Width/12, so a Width of 24
            // draws the line at twice the default.
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength,
               Width * LineDataManager.EnergyChainPull.DefaultWidth / 12f,
               0.25f, Color.Aquamarine, LineDataManager.EnergyChainPull, 1f, 1f, scale, true);
            ParticleCreator.Burst(ActivationPosition, ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * 2,
                BurstDataManager.E_PlasmaHit, Color.Aquamarine, 20, 1f, 1, 3f, false);
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * CollisionLength,
                BurstDataManager.L_RostrumRectCollision, Color.Aquamarine, Width * 0.8f, 1f, 1, CollisionLength * 0.00066f, false);

            AudioManager.PlaySoundOnRay(SBType.Ability, "grappleHard", ActivationPosition, ActivationPosition + ActivationDirection * CollisionLength, 1f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // Latency is measured from the activation time. The chain buff keeps the full Duration
            // and gets the latency for its prediction. The owner's protection lasts Duration -
            // latency + 1, so Duration 3 and latency 0.2 give 3.8.
            float latency = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
            float fireDuration = Duration - latency;
            BuffManager.G_EnergyChain.Apply(OwnerUID, entityUID, Duration, 0, 0).OnApplyPrediction(ClientManager.EByID[entityUID].Position2D,
                OwnerUID, latency);
            ParticleCreator.Burst(ref ClientManager.EByID[entityUID].Position2D, ref ClientManager.EByID[entityUID].DisplayState.Velocity, BurstDataManager.E_LaserHit,
                Color.Aquamarine, 21, 1f, 1, 1f, false);
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[entityUID]);
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID]);
            BuffManager.E_EnvProtection75.Apply(OwnerUID, OwnerUID, fireDuration + 1f, 0, 0);
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationTime();
            base.WriteUniqueActivationData();
            // The miss flag is written after the base data, so ReadActivationPacket must read it
            // only after base.ReadActivationPacket.
            NetManager.Writer.Write(HitEnemyEntityUIDs.Count == 0);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            base.ReadActivationPacket();
            if (NetManager.Reader.ReadBoolean())
            {
                DoNoHitMedia();
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.ActiveStrategy == AIStrategy.Aggressive && ai.TargetUID != 0 &&!ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
               // The base score is scaled by distance / (Length × (1 + OneMinusSqrtPiloting)). For
               // example, distance 400, Length 500 and 0.25 give 400/625 = 0.64. The result is not
               // clamped, so far targets can push it above 1.
               return base.ShouldActivateUniqueLogic(ai) * (ai.DistanceToTarget / (this.Length * (1 + ai.OneMinusSqrtPiloting)));
            }
            return 0f;
        }

        public override Ability Clone()
        {
            return new EnergyChain(Name, Type, Alignment, Length, Width, Cooldown, EnergyCost, HeatCost,
            ShieldCost, HullCost, MaxPayload, 
            GlobalCooldown, Duration, ID);
        }
    }
}
