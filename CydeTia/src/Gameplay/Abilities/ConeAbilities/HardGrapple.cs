/*
 * Grabs an enemy that the cone hits, holds it at a distance from the owner for a time, then throws
 * it in the direction the owner faces. OnEnemyHit applies the grapple buff in one buff package,
 * along with mitigation, protection, mass and thrust buffs. When that grapple buff unapplies,
 * OnBuffUnapply runs on the owner's local client only: it scales the throw by the target's mass,
 * sends it in an update packet and runs DoThrowLogic. Remote clients get the same data through
 * ReadUpdatePacket and run DoThrowLogic with their own latency. Offset and ThrowImpulse carry
 * state between the hit, the throw and the packets.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class HardGrapple : ConeAbility
    {
        /// <summary>
        /// Exponent applied to the target's maximum mass in OnBuffUnapply. Because it is below 1, a
        /// target ten times heavier has its throw cut by about 10^0.92 ≈ 8.3 rather than by 10.
        /// </summary>
        public const float MassPower = .92f;

        public float HoldDuration;
        public float ThrowForce;
        public float ThrowDuration;

        public Buff Buff;

        //Vars for throwing
        private Vector2 ThrowImpulse;

        /// <summary>
        /// Hold distance passed to the grapple buff. It is computed only on the owner's local
        /// client in OnEnemyHit, and other clients read it from the activation packet.
        /// </summary>
        private float Offset;

        public HardGrapple(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
            byte maxPayload, PersistentCone cone, float holdDuration, float throwForce, float throwDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, "", cone)
        {
            HoldDuration = holdDuration;
            ThrowForce = throwForce;
            ThrowDuration = throwDuration;
            IsMeleeAbility = true;
            IsAEAbility = false;
        }

        /// <summary>
        /// Used by Clone. Unlike the public constructor, it subscribes OnBuffUnapply to the global
        /// buff-unapply event, and Dispose removes that handler.
        /// </summary>
        private HardGrapple(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, float globalCooldown, PersistentCone cone, ushort id, float holdDuration, float throwForce, float throwDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, "", cone, id)
        {
            ThrowForce = throwForce;
            HoldDuration = holdDuration;
            ThrowDuration = throwDuration;

            EventManager.OnBuffUnapply += OnBuffUnapply;
        }

        public override bool UniqueCanActivate()
        {
            return true;
        }

        public override void Activate()
        {
            base.Activate();
            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "cargoLoaderGrab", ClientManager.EByID[OwnerUID]);
        }

        /// <summary>
        /// Latency is 0 on the throwing client and the measured delay on receivers, so the disable
        /// ends at about the same moment everywhere. If the target is not in EByID, nothing is
        /// done.
        /// </summary>
        private void DoThrowLogic(float latency)
        {
            if (ClientManager.EByID.ContainsKey(TargetUID))
            {
                Entity target = ClientManager.EByID[TargetUID];

                AudioManager.PlaySound3D(SBType.Ability, "cargoLoaderRelease", ref target.Position2D);

                // Clears this owner's grapple debuff from the target before pushing it, so the
                // hold does not keep acting during the throw.
                target.RemoveDebuffsByID(BuffManager.G_HardGrapple.ID, 99999, OwnerUID);
                target.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ThrowImpulse, null, 1, 0, ActivationPosition);
                // The spin lasts as long as the disable buff actually got after clamping, not the
                // requested ThrowDuration - latency.
                float duration = BuffManager.State_Disable.Apply(OwnerUID, TargetUID, ThrowDuration - latency, 0, 0).ClampedDurationLeft();
                target.SpinOutOfControl(duration);


                ParticleCreator.Burst(ActivationPosition, SVector2.Normalize(ThrowImpulse), BurstDataManager.C_RepulseCone, Color.Aquamarine, 300, 1, 1, MathHelper.Pi / 6, false);
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            BuffManager.BeginPackage();

            Entity target = ClientManager.EByID[entityUID];
            float latencyAverage = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);

            // The side buffs are shortened by the owner's measured delay; for example,
            // HoldDuration 3 and latency 0.2 give 2.8 seconds.
            float actualHoldDuration = HoldDuration - latencyAverage;
            BuffManager.E_CargoLoaderMitigation.Apply(entityUID, entityUID, actualHoldDuration, 0, 0);
            BuffManager.E_EnvProtection50.Apply(OwnerUID, entityUID, actualHoldDuration, 0, 0);

            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.IsLocal == 1)
            {
                // Example: target radius 20 and owner radius 30 give an offset of (20 + 30) * 1.5
                // = 75.
                Offset = (target.BoundingSphere.Radius + owner.BoundingSphere.Radius) * 1.5f;
            }

            // The grapple buff gets the full HoldDuration and corrects for latency through
            // OnApplyPrediction from the target's current position. Keeping it in Buff lets the
            // unapply handler see that the hold is over.
            Buff = BuffManager.G_HardGrapple.Apply(OwnerUID, entityUID, HoldDuration, Offset, 0);
            Buff.OnApplyPrediction(target.Position2D, OwnerUID, latencyAverage);


            BuffManager.S_MultiplyMass4.Apply(OwnerUID, OwnerUID, actualHoldDuration, 0, 0);
            BuffManager.E_EnvProtection75.Apply(OwnerUID, OwnerUID, actualHoldDuration, 0, 0);
            BuffManager.S_ThrustBoost100.Apply(OwnerUID, OwnerUID, actualHoldDuration, 0, 0);


            BuffManager.EndPackage();
        }

        public void OnBuffUnapply(Buff buff)
        {
            // The event fires for every buff that unapplies anywhere, so only the grapple buff
            // belonging to this ability's owner is handled.
            if (buff.OwnerUID == OwnerUID && buff.ID == BuffManager.G_HardGrapple.ID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                if (owner.IsLocal == 1)
                {
                    Entity target = ClientManager.EByID[buff.EffectedEntityUID];
                    Buff = null;

                    ActivationPosition = target.Position2D;
                    NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
                    TargetUID = buff.EffectedEntityUID;
                    
                    // Example: ThrowForce 1000 on a target with maximum mass 100 gives 1000 /
                    // 100^0.92 ≈ 1000 / 69.2 ≈ 14.45, and that value scales the owner's unit
                    // facing direction.
                    float forceQuotient = ThrowForce / (float)Math.Pow(target.Statistics.Mass.Max, MassPower);
                    ThrowImpulse.X = owner.DisplayState.FaceDirection.X * forceQuotient;
                    ThrowImpulse.Y = owner.DisplayState.FaceDirection.Y * forceQuotient;
                    // The packet is written after the impulse, position, time and TargetUID are
                    // set, because WriteUniqueUpdatePacket serialises those fields.
                    WriteUpdatePacket();


                    DoThrowLogic(0);
                }
            }
        }

        public override void WriteUniqueActivationData()
        {
            // The write order must match ReadActivationPacket: time, then the half-precision
            // Offset, then the base data.
            WriteActivationTime();
            NetManager.Writer.WriteAsHalfSingle(Offset);
            base.WriteUniqueActivationData();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            Offset = NetManager.ReadHalfSingle();
            base.ReadActivationPacket();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Same order as ReadUpdatePacket: position, time, impulse as a half vector, then
            // TargetUID.
            WriteActivationPosition();
            WriteActivationTime();
            NetManager.Writer.WriteAsHalfVector2(ThrowImpulse);
            NetManager.Writer.Write(TargetUID);
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadActivationTime();
            ThrowImpulse = NetManager.Reader.ReadHalfVector2();
            TargetUID = NetManager.Reader.ReadUInt16();
            DoThrowLogic(NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float rating = base.ShouldActivateUniqueLogic(ai);

            // The AI rating is the base rating multiplied by GlobalCooldownLong.
            return rating * GlobalCooldownLong;
        }

        public override Ability Clone()
        {
            return new HardGrapple(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID, HoldDuration, ThrowForce, ThrowDuration);
        }

        public override void Dispose()
        {
            EventManager.OnBuffUnapply -= OnBuffUnapply;
            base.Dispose();
        }

    }
}
