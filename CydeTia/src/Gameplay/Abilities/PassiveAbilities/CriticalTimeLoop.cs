/*
 * Rewinds the owner to where it was up to two seconds earlier when a hit would kill it.
 * CommonUpdate runs on local and remote clients. Every TimeBetweenSamples it writes the owner's
 * position, rotation, velocity and stat ratios into the next slot of rings of NumSamples entries,
 * with CurrentIndex at the newest. ModifyDirectDamage zeroes lethal damage while the ability is
 * ready and lets the local owner call TryActivate. Activate restores stats from the oldest sample
 * and then calls CommonActivate, as ActivateRemote does. CommonActivate draws the trail through
 * the samples, moves the owner back, applies phase and mitigation buffs and resets the ring's
 * write position.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using Audio;
    using Buffs;
    using EventSystem;
    using Gameplay.Entities;
    using Graphics.PostProcessing;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Microsoft.Xna.Framework;

    public class CriticalTimeLoop : Ability
    {
        /// <summary>
        /// Ring size. With TimeBetweenSamples at 0.25, eight slots cover 2 seconds of history.
        /// </summary>
        public const byte NumSamples = 8;
        public const byte LoopTime = 2;

        /// <summary>
        /// Buff lengths in seconds; CommonActivate shortens both by EstimatedLatency.
        /// </summary>
        public const float PhaseDuration = 0.5f;
        public const float DamageReductionDuration = 1f;

        /// <summary>
        /// Scales the owner's bounding sphere radius for the ring bursts at both ends of the jump.
        /// </summary>
        public const float BurstRadiusMultiplier = 6f;

        /// <summary>
        /// ActivationIndex is the ring slot being restored. CurrentIndex is the newest written
        /// slot, and CommonActivate leaves it equal to ActivationIndex.
        /// </summary>
        public int
            ActivationIndex,
            CurrentIndex;

        public float ElapsedTick;

        public Vector2[] PositionSamples;
        public float[] RotationSamples;
        public Vector2[] VelocitySamples;
        public Vector4[] StatRatioSamples; //energy, heat, shield, hull

        private float
            ActivationRotation;

        private Vector2 
            ActivationVelocity;
        
        /// <summary>
        /// Static, so it is shared by every instance; it is the number of seconds between ring
        /// samples.
        /// </summary>
        public static float TimeBetweenSamples = 0.25f;

        public CriticalTimeLoop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DisabledActivateEnabled = true;
        }
        protected CriticalTimeLoop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            CurrentIndex = 0;
            
            // The ring arrays are allocated in this constructor, which Clone uses.
            PositionSamples = new Vector2[NumSamples];
            RotationSamples = new float[NumSamples];
            VelocitySamples = new Vector2[NumSamples];

            StatRatioSamples = new Vector4[NumSamples];

            DoActivationCostLogic = false;

            // The handler sees every damage event and filters on OwnerUID itself; Dispose removes
            // it.
            EventManager.ModifyDamageDeathPrevent += ModifyDirectDamage;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Overwrites the newest slot with the state at activation, so the departure point used
            // in CommonActivate is current.
            PositionSamples[CurrentIndex] = new Vector2(owner.DisplayState.Position.X, owner.DisplayState.Position.Z);
            RotationSamples[CurrentIndex] = owner.DisplayState.Rotation;
            VelocitySamples[CurrentIndex] = new Vector2(owner.DisplayState.Velocity.X, owner.DisplayState.Velocity.Z);

            StatRatioSamples[CurrentIndex] = new Vector4(owner.Statistics.Energy.CurrentRatio, owner.Statistics.Heat.CurrentRatio, owner.Statistics.Shield.CurrentRatio, owner.Statistics.Hull.CurrentRatio);
            
            // Subtracting NumSamples - 1 selects the oldest slot, the one the next sample would
            // overwrite. Example: CurrentIndex 3 gives -4, which wraps to 4; slot 4 was written
            // seven ticks, 1.75 s, before slot 3.
            ActivationIndex = CurrentIndex - 7; //index of the wanted state
            if (ActivationIndex < 0)
                ActivationIndex = NumSamples + ActivationIndex; //wraps the negative index around modulo NumSamples

            ActivationPosition = PositionSamples[ActivationIndex];
            ActivationRotation = RotationSamples[ActivationIndex];
            ActivationVelocity = VelocitySamples[ActivationIndex];
            
            // Stats were stored as ratios, so they are rebuilt against AbsoluteMax. This happens
            // only on the activating client, since ActivateRemote skips it.
            owner.Statistics.Energy.Current = owner.Statistics.Energy.AbsoluteMax * StatRatioSamples[ActivationIndex].X;
            owner.Statistics.Heat.Current = owner.Statistics.Heat.AbsoluteMax * StatRatioSamples[ActivationIndex].Y;
            owner.Statistics.Shield.Current = owner.Statistics.Shield.AbsoluteMax * StatRatioSamples[ActivationIndex].Z;
            owner.Statistics.Hull.Current = owner.Statistics.Hull.AbsoluteMax * StatRatioSamples[ActivationIndex].W;

            // CommonActivate reads the activation values set above, so it must come after them.
            CommonActivate();

            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // Relies on the index, samples and velocity that ReadActivationPacket stores.
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Set here so both local and remote activations start the cooldown.
            CooldownRemaining = Cooldown;

            // Departure effects play at the newest sample, where the owner stands before the jump.
            ParticleCreator.Burst(PositionSamples[CurrentIndex], Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, owner.BoundingSphere.Radius * BurstRadiusMultiplier, 1f, 0, 0.5f, false);
            ParticleCreator.Burst(PositionSamples[CurrentIndex], Vector2.Zero, BurstDataManager.E_SparkImplode, owner.Faction.BrightTint, owner.BoundingSphere.Radius * 0.5f, 1f, 1, 0.65f, false);
            AudioManager.PlaySound3D(SBType.Ability, "cheatDeathIn", PositionSamples[CurrentIndex], 1f);
            
            // Walks the ring from the oldest sample forward. Each pass draws a segment from
            // CurrentIndex to the next slot and skips the one that wraps back to ActivationIndex,
            // giving 7 segments and 8 after-images. Line alpha falls by 1/7 per step from full,
            // and after-image time grows from 1x to 2x GlobalCooldownLong toward the newest
            // sample. After 8 increments CurrentIndex is back at ActivationIndex.
            CurrentIndex = ActivationIndex;
            int index = ActivationIndex;
            float trailAlpha = 1f;
            float trailAlphaStep = 1f / (float)(NumSamples - 1);
            for (int i = 0; i < CriticalTimeLoop.NumSamples; i++)
            {
                index++;
                index %= CriticalTimeLoop.NumSamples;
                if (index != ActivationIndex)
                    LineBatch.AddLine(this.PositionSamples[CurrentIndex], this.PositionSamples[index], 8, 0.25f, new Color(owner.Faction.BrightTint.R, owner.Faction.BrightTint.G, owner.Faction.BrightTint.B, (byte)(255f * trailAlpha)), LineDataManager.ArrowsBackward, 1f, 1f, 1f, true, 0);

                TransperencyAndDistortionManager.Instance.AddAfterImage(owner.GetGameModel(), new Vector3(PositionSamples[CurrentIndex].X, 0, PositionSamples[CurrentIndex].Y), new Vector3(0f, RotationSamples[CurrentIndex], 0f), Vector3.Zero, 2f, (2f - trailAlpha) * GlobalCooldownLong, false, 1f);

                CurrentIndex++;
                CurrentIndex %= CriticalTimeLoop.NumSamples;
                trailAlpha -= trailAlphaStep;
            }

            // The 2D X/Y of the samples maps to 3D X/Z of the simulation state, as when sampling.
            owner.SimulationState.Position.X = ActivationPosition.X;
            owner.SimulationState.Position.Z = ActivationPosition.Y;
            owner.SimulationState.Rotation = ActivationRotation;
            owner.SimulationState.Velocity.X = ActivationVelocity.X;
            owner.SimulationState.Velocity.Z = ActivationVelocity.Y;
            owner.ResolveTeleport();

            // Both buffs are shortened by EstimatedLatency; for example, a 0.5 s phase becomes 0.4
            // s at 0.1 s latency.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, PhaseDuration - EstimatedLatency, 0f, 0f);
            BuffManager.E_DamageMitigate90.Apply(OwnerUID, OwnerUID, DamageReductionDuration - EstimatedLatency, 0f, 0f);

            //just to cleanse movement CC
            if (owner.IsLocal == 1)
            {
                // Only the owning client cleanses grapple buffs and debuffs and movement
                // impairment, with the calls wrapped in the synched unapply pair.
                BuffManager.BeginSynchedUnapply();

                owner.RemoveBuffsByType(Buffs.Enums.BuffType.Grapple, int.MaxValue);

                owner.RemoveDebuffsByType(Buffs.Enums.BuffType.Grapple, int.MaxValue);
                owner.RemoveDebuffsByType(Buffs.Enums.BuffType.MoveImpare, int.MaxValue);

                BuffManager.EndSynchedUnapply();
            }

            // Arrival effects play at the restored position.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_StealthFieldRing, Color.White, owner.BoundingSphere.Radius * BurstRadiusMultiplier, 1f, 0, 1f, false);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_RostrumParticleDeath, owner.Faction.BrightTint, owner.BoundingSphere.Radius * 0.5f, 1f, 1, 0.65f, false);
            
            AudioManager.PlaySound3D(SBType.Ability, "cheatDeathOut", ref ActivationPosition, 1f);

            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            
            base.UpdateRemoteAbilityLogic();
        }

        private void CommonUpdate()
        {
            this.ElapsedTick += ClientManager.ElapsedGameTimeSeconds;
            // Subtracting the interval keeps leftover time, so samples stay 0.25 s apart on
            // average. A single frame longer than two intervals still records only one sample.
            if (this.ElapsedTick >= CriticalTimeLoop.TimeBetweenSamples)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                // Advanced first, so CurrentIndex always points at the newest written slot.
                this.CurrentIndex++;
                this.CurrentIndex %= CriticalTimeLoop.NumSamples;

                PositionSamples[CurrentIndex] = new Vector2(owner.DisplayState.Position.X, owner.DisplayState.Position.Z);
                RotationSamples[CurrentIndex] = owner.DisplayState.Rotation;
                VelocitySamples[CurrentIndex] = new Vector2(owner.DisplayState.Velocity.X, owner.DisplayState.Velocity.Z);
                StatRatioSamples[CurrentIndex] = new Vector4(owner.Statistics.Energy.CurrentRatio, owner.Statistics.Heat.CurrentRatio, owner.Statistics.Shield.CurrentRatio, owner.Statistics.Hull.CurrentRatio);

                this.ElapsedTick -= CriticalTimeLoop.TimeBetweenSamples;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // Sends the restored slot index, all eight position and rotation samples at half
            // precision, and then the restored velocity; ReadActivationPacket reads in the same
            // order. Stat ratios and velocity samples are not sent.
            NetManager.Writer.Write((byte)ActivationIndex);

            for (int i = 0; i < NumSamples; i++)
            {
                NetManager.WriteAsHalfVector2(PositionSamples[i]);
                NetManager.WriteAsHalfSingle(RotationSamples[i]);
            }

            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }
        public override void ReadActivationPacket()
        {
            // The modulo keeps any received byte within the array bounds.
            ActivationIndex = NetManager.Reader.ReadByte() % NumSamples;

            for (int i = 0; i < NumSamples; i++)
            {
                PositionSamples[i] = NetManager.ReadHalfVector2();
                RotationSamples[i] = NetManager.ReadHalfSingle();
            }

            ActivationVelocity = NetManager.ReadHalfVector2();

            // Position and rotation come from the received samples, while the velocity was sent
            // directly.
            ActivationPosition = PositionSamples[ActivationIndex];
            ActivationRotation = RotationSamples[ActivationIndex];
        }
        
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The event fires for damage to anyone, so only hits on the owner are considered.
            if (recieverUID == OwnerUID)
            {
                Entity reciever = ClientManager.EByID[OwnerUID];

                // While the ability is ready, damage at or above effective HP becomes zero on
                // every client. For example, 60 against 50 effective HP becomes 0, while 40 passes
                // through. Only the owner's local copy calls TryActivate.
                if (damage >= reciever.CurrentHPEffective && this.IsReady == 1)
                {
                    damage = 0f;

                    if (reciever.IsLocal == 1)
                    {
                        TryActivate(false);
                    }
                }
            }

            // The changed value is both written through ref and returned.
            return damage;
        }

        public override Ability Clone()
        {
            return new CriticalTimeLoop(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
        public override void Dispose()
        {
            EventManager.ModifyDamageDeathPrevent -= ModifyDirectDamage;

            base.Dispose();
        }
    }
}
