/*
 * Plays particle bursts on each entity that Targets resolves, scaling speed, colour, size,
 * lifetime and amount by the stored multipliers. DoActionLocal refreshes the target list, then
 * bursts at every target's origin.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;

namespace CydeTia.Gameplay.EventSystem.Actions {
    public class ASurfaceBurst : EventAction {
        public ETargets Targets;
        public BurstData[] BurstData;
        public float SpeedMultiplier;
        public Color ColorMultiplier;
        public float ScaleMultiplier;
        public float LifetimeMultiplier;
        public byte RotateToVelocityDirection;
        public float AmountMultiplier;
        public bool ForceValid;

        /// <summary>
        /// Multipliers default to 1, so only the burst data, targets and colour have to be
        /// supplied.
        /// </summary>
        public ASurfaceBurst(CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst.BurstData[] burstData, ETargets targets,
                             Microsoft.Xna.Framework.Color colorMultiplier, float speedMultiplier = 1, float scaleMultiplier = 1,
                             float lifetimeMultiplier = 1, byte rotateToVelocityDirection = 0, float amountMultiplier = 1, bool forceValid = false) {
            this.BurstData = burstData;
            this.Targets = targets;
            this.ColorMultiplier = colorMultiplier;
            this.SpeedMultiplier = speedMultiplier;
            this.ScaleMultiplier = scaleMultiplier;
            this.LifetimeMultiplier = lifetimeMultiplier;
            this.RotateToVelocityDirection = rotateToVelocityDirection;
            this.AmountMultiplier = amountMultiplier;
            this.ForceValid = forceValid;
        }

        public override void DoActionLocal() {
            // Targets are resolved again on every run, so the action follows the current entities.
            Targets.GetTargets(true);
            Entity e;
            for (int t = 0; t < Targets.TargetUIDs.Count; t++) {
                e = ClientManager.EByID[Targets.TargetUIDs[t]];
                // An empty Vector3 offset places each burst at the entity's own position.
                ParticleCreator.Burst(e, new Microsoft.Xna.Framework.Vector3(), BurstData, SpeedMultiplier, ColorMultiplier, ScaleMultiplier, LifetimeMultiplier, RotateToVelocityDirection, AmountMultiplier, ForceValid);
            }
        }
        public override EventAction Clone() {
            // The clone shares the same BurstData array, since arrays are passed by reference.
            return new ASurfaceBurst(BurstData, Targets, ColorMultiplier, SpeedMultiplier, ScaleMultiplier, LifetimeMultiplier, RotateToVelocityDirection, AmountMultiplier, ForceValid);
        }

        public override string ToString() {
            return "[ASurfaceBurst] - Targets: " + ETargets.ToString(Targets);
        }
    }
}
