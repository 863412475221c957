/*
 * Places a field at the activation point and records the owner's velocity, rotation and stat
 * ratios. When the field runs out, the owner is snapped back to it with those values restored.
 * Activate takes the snapshot, and CreateField builds the field and its lens sprites and adds it
 * to ClientManager.ActiveFields. UpdateLocalAbilityLogic watches the field; when it reaches zero
 * it runs DoCallBack and sends the snapshot in an update packet, which remote clients apply
 * through ReadUpdatePacket and their own DoCallBack. A non-null Field marks the ability as
 * running, and DoCallBack clears it, so the return happens only once.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class FractureTime : Ability
    {
        /// <summary>
        /// Non-null while the return is pending. It blocks reactivation and is cleared by
        /// DoCallBack or when the owner is no longer live.
        /// </summary>
        public Field Field;

        public float Duration;

        //CALLBACK DATA
        protected float EnergyRatio;
        protected float HeatRatio;
        protected float ShieldRatio;
        protected float HullRatio;

        protected Vector2 CallbackVelocity;
        protected float CallbackRotation;

        public FractureTime(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
        }

        protected FractureTime(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }

        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () => Field != null ? (Field.Duration - Field.DurationLeft) / Field.Duration : 1, 0);

                return false;
            }
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            //Update this client's sim state, as the callback will take place later than the other clients will show the update
            CallbackVelocity.X = owner.SimulationState.Velocity.X;
            // The 3D simulation's Z axis maps to the 2D Y, the same mapping DoCallBack uses when
            // it writes position and velocity back.
            CallbackVelocity.Y = owner.SimulationState.Velocity.Z;
            CallbackRotation = owner.SimulationState.Rotation;

            //Apply callback stats
            EnergyRatio = owner.Statistics.Energy.CurrentRatio;
            HeatRatio = owner.Statistics.Heat.CurrentRatio;
            ShieldRatio = owner.Statistics.Shield.CurrentRatio;
            HullRatio = owner.Statistics.Hull.CurrentRatio;
            
            // The local owner creates the field at full duration (ratio 1), before base.Activate
            // runs.
            CreateField(null, ActivationPosition, 1, 1);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Remote clients shorten the field by the estimated delay. For example, Duration 4 and
            // EstimatedLatency 0.2 give ratio 0.95, so the field lasts 3.8 seconds and ends close
            // to the owner's.
            CreateField(null, ActivationPosition, 1 - EstimatedLatency / Duration, 1);
            base.ActivateRemote(latency);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            //simulate the activation time left; this is a zero activation ability!
            float durationLeft = Duration*durationLeftRatio;

            Entity owner = ClientManager.EByID[OwnerUID];
            AudioManager.PlaySound3D(SBType.Rostrum, "absorb", position);

            // The field's radius is the owner's bounding radius times GlobalCooldownLong, and it
            // lasts durationLeft seconds.
            Field = new Field(FieldType.Null, false, false, OwnerUID, ID, durationLeft, owner.BoundingSphere.Radius * GlobalCooldownLong, 1, position, null, null, null, owner.Faction.BrightTint, "timeFracture");

            //Eclipse lenses:
            durationLeft = durationLeft + 0.25f;

            // The lens sprites use the field as their anchor and last 0.25 seconds longer than it.
            // Each layer has its own scale, alpha and spin rate.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, owner.Faction.BrightTint, 125, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleZeroQuickRotate, durationLeft, 0,
                4, 4, 0, 0, 0, 0, -.015f, Field, 0);

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, owner.Faction.BrightTint, 175, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleZeroQuickRotate, durationLeft, 0,
                3, 3, 0, 0, 0, 0, -.030f, Field, 0);

            ClientManager.AddAnimatedSprite("attract", AnimationType.None, BlendType.Additive, owner.Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleZeroQuickRotate, durationLeft, 0,
                2, 2, 0, 0, 0, 0, -.05f, Field, 0);

            ClientManager.AddAnimatedSprite("glitter", AnimationType.Loop, BlendType.Additive, owner.Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleZeroQuickRotate,
                durationLeft, 0, 1.5f, 1.5f, 0, 0, 0, (float)(ClientManager.Rand.NextDouble() * MathHelper.TwoPi), -.06f, Field, 0);


            ClientManager.AddAnimatedSprite("ringAnim", AnimationType.Loop, BlendType.Distortion, owner.Faction.BrightTint, 200, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleZeroQuickRotate, durationLeft, 0,
                3, 3, 0, 0, 0, 0, 0, Field, 0);            


            // The field is registered only after its sprites are created, so it starts counting
            // down with all of its visuals attached.
            ClientManager.ActiveFields.AddLast(Field);
        }

        /// <summary>
        /// Runs on both the owner and remote clients. It does nothing except clear Field when Field
        /// is already null, so a late or repeated call has no effect.
        /// </summary>
        private void DoCallBack()
        {
            if (Field != null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                // The distortion burst appears at the field's position, moving with the stored
                // velocity.
                ParticleCreator.Burst(ref Field.Circle.Position, ref CallbackVelocity, BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1, 0, 1, false);

                //Lock Rings
                float scale = 2;
                //Make the ia node
                IANode ianode = ClientManager.AddIANode(owner.Position2D, Vector2.Zero, Vector2.Zero, owner.BoundingSphere.Radius * 3, 1 / 30f);
                // Ten lock rings, anchored to a node at the owner's position before the teleport.
                // The scale starts at 2 and is multiplied by GlobalCooldownMedium after each ring,
                // giving 2, 2g, 2g²… for g = GlobalCooldownMedium.
                for (int i = 0; i < 10; i++)
                {
                    ClientManager.AddAnimatedSprite("timeLock", AnimationType.None, BlendType.Additive, owner.Faction.BrightTint, 255, ref TDManager.Identity, 1f / 60, ref TDManager.ScaleZeroQuickRotate, scale, 1f / 60, 1, 1, 0, 0, 0, MathHelper.PiOver2, 0, ianode, 0);

                    scale *= GlobalCooldownMedium;
                }


                // Both sounds play before the move: one where the owner is now and one at the
                // return point.
                AudioManager.PlaySound3D(SBType.Ability, "cheatDeathIn", ref owner.Position2D);
                AudioManager.PlaySound3D(SBType.Ability, "cheatDeathOut", ref Field.Circle.Position);

                // Teleports the owner to the field's centre; the 2D Y goes into the simulation's
                // Z.
                owner.SimulationState.Position.X = Field.Circle.Position.X;
                owner.SimulationState.Position.Z = Field.Circle.Position.Y;

                owner.SimulationState.Velocity.X = CallbackVelocity.X;
                owner.SimulationState.Velocity.Z = CallbackVelocity.Y;
                owner.SimulationState.Rotation = CallbackRotation;
                // The facing is rebuilt from the rotation. Rotation 0 gives (1, 0), and π/2 gives
                // (cos π/2, sin −π/2) = (0, −1).
                owner.SimulationState.FaceDirection.X = (float)Math.Cos(CallbackRotation);
                owner.SimulationState.FaceDirection.Y = (float)Math.Sin(-CallbackRotation);
                // Called after position, velocity and facing are all overwritten, so the teleport
                // is resolved against the restored state.
                owner.ResolveTeleport();

                // Stat restoration and debuff removal run only on the client where the owner is
                // local.
                if (owner.IsLocal == 1)
                {
                    // Each stat becomes its AbsoluteMax times the ratio saved at activation. For
                    // example, hull AbsoluteMax 500 and HullRatio 0.8 give 400.
                    owner.Statistics.Energy.Current = owner.Statistics.Energy.AbsoluteMax * EnergyRatio;
                    owner.Statistics.Heat.Current = owner.Statistics.Heat.AbsoluteMax * HeatRatio;
                    owner.Statistics.Shield.Current = owner.Statistics.Shield.AbsoluteMax * ShieldRatio;
                    owner.Statistics.Hull.Current = owner.Statistics.Hull.AbsoluteMax * HullRatio;
                    
                    // The removals are wrapped in one synched unapply, so the grapple buffs and
                    // the disable, disarm and movement-impairing debuffs are cleared as a single
                    // batch.
                    BuffManager.BeginSynchedUnapply();
                    owner.RemoveDebuffsByType(BuffType.Disable, 99999);
                    owner.RemoveDebuffsByType(BuffType.Disarm, 99999);
                    owner.RemoveBuffsByType(BuffType.Grapple); owner.RemoveDebuffsByType(BuffType.Grapple);
                    owner.RemoveDebuffsByType(BuffType.MoveImpare, 99999);
                    BuffManager.EndSynchedUnapply();
                }
            }
            // Cleared unconditionally, so the next UniqueCanActivate allows activation again.
            Field = null;
        }

        public override void UpdateLocalAbilityLogic()
        {
            //Stack trace shows that this can be called when other enetities abilities are updating; check first
            Entity owner = ClientManager.EByID[OwnerUID];
            // If the owner is not live, the field is dropped, so no return or update packet
            // follows.
            if (owner.Live == 0)
                Field = null;

            if (Field != null)
            {
                // The sound's power rises with the elapsed fraction; for example, Duration 4 with
                // 1 second left gives 0.75.
                Field.SoundCue.SetPowerRatio((Field.Duration - Field.DurationLeft) / Field.Duration);

                // Uses <= because a frame step can jump past zero. DoCallBack nulls Field, so this
                // branch runs only once per activation.
                if (Field.DurationLeft <= 0)
                {
                    DoCallBack();
                    // Sends the stored velocity and rotation so remote clients can run the same
                    // return.
                    WriteUpdatePacket();
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            // Only the position is sent; remote clients build the field there in ActivateRemote.
            WriteActivationPosition();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }
        public override void WriteUniqueUpdatePacket()
        {
            //Write this client's time changing, in the event of lag spikes / extreme high ping
            NetManager.WriteAsHalfVector2(CallbackVelocity);
            NetManager.WriteAsHalfSingle(CallbackRotation);
        }

        public override void ReadUpdatePacket(float latency)
        {
            CallbackVelocity = NetManager.ReadHalfVector2();
            CallbackRotation = NetManager.ReadHalfSingle();
            // The remote return runs when this packet arrives, not when the remote field's timer
            // ends.
            DoCallBack();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Fills HitEnemyEntityUIDs with enemies within 750 units of the AI ship.
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 750, true, true);

            // The rating is enemy count × energy fraction (capped at 1) × shield ratio × hull
            // ratio × inverse heat ratio, raised to the power 0.325. With two enemies and every
            // factor at 1, that is 2^0.325 ≈ 1.25; with no enemies it is 0.
            float rating = (float)Math.Pow(HitEnemyEntityUIDs.Count * Math.Min(1, ai.Statistics.Energy.Current * ai.Statistics.Energy.MaxReciprocal) *
                ai.Statistics.Shield.CurrentRatio * ai.Statistics.Hull.CurrentRatio * ai.Statistics.Heat.InverseCurrentRatio, 0.325f);

            // Clears the hit lists so the next collision query starts empty.
            ClearHitLists();
            return rating;
        }

        public override Ability Clone()
        {
            return new FractureTime(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            FractureTime fracture = originalAbility as FractureTime;
            // Takes over the pending field from the previous owner's ability, so the return still
            // happens at the original field.
            Field = fracture.Field;

            //dud values
            CallbackVelocity = Vector2.Zero;
            CallbackRotation = 0;

            // The ratios are taken from the new owner's current stats over AbsoluteMax; for
            // example, 300 of 600 energy gives 0.5.
            EnergyRatio = newOwner.Statistics.Energy.Current * newOwner.Statistics.Energy.AbsoluteMaxReciprocal;
            HeatRatio = newOwner.Statistics.Heat.Current * newOwner.Statistics.Heat.AbsoluteMaxReciprocal;
            ShieldRatio = newOwner.Statistics.Shield.Current * newOwner.Statistics.Shield.AbsoluteMaxReciprocal;
            HullRatio = newOwner.Statistics.Hull.Current * newOwner.Statistics.Hull.AbsoluteMaxReciprocal;
        }

    }
}
