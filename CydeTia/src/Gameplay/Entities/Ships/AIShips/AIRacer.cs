/*
 * Runs an AI ship that always plays the Aggressive strategy, renewing it for a random 2 to 7
 * seconds each time it expires. Aggressive logic retargets on a timer, then computes the attack
 * offset, simulates the target, races toward it and tries to fire. Target choice favours enemies
 * in front of the ship. On the first retarget without a path, the ship also takes the faction's
 * highest-priority map path. The creation packet appends WasPlayerControlled after the base
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items.Equip;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.Entities.Ships.AIShips {

    public class AIRacer : AIShip {

        public AIRacer(Hull hull, params Equipment[] equipment)
            : base(hull, equipment) {
                Evasiveness = 0.2f;
            
        }


        AIRacer(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs) {
                // The constructor used by the clone methods starts Aggressive for 1 second;
                // DecideCurrentStrategy renews it afterwards.
                SetStrategy(AIStrategy.Aggressive, 1f); 
                Evasiveness = 0.2f;
            
        }

        

        protected override void SetTargetToHighestWeightEnemy() {
            Entity target = null;
            Entity toAssign = null;
            // Starting at the defended-target lower bound means only enemies weighing more are
            // picked; if none do, SetTarget receives null.
            float weight = GetDefendedTargetLowerBoundWeight();
            float compare;
            for (int i = 0; i < Faction.EnemyEntities.Count; i++) {
                for (int j = 0; j < Faction.EnemyEntities[i].Count; j++) {
                    target = Faction.EnemyEntities[i][j];
                    if (!CheckIfInvalidTarget(target)) {
                        compare = GetTargetWeight(target);
                        if (compare > weight) {
                            weight = compare;
                            toAssign = target;
                        }
                    }
                }
            }
            //assign path
            float weight2 = float.MinValue;
            // A path is chosen only once, while none is set.
            if (Path == null) {
                //check for best map path
                List<WaypointSystem.Path> paths = ClientManager.Paths[Faction.Type];
                for (int i = 0; i < paths.Count; i++) {
                    compare = paths[i].Priority;
                    // The strict comparison keeps the first path among equal priorities.
                    if (compare > weight2) {
                        Path = paths[i];
                        weight2 = compare;
                    }
                }
                if (Path != null) {
					SetActiveWaypoint(Path.Waypoints[0][0]);
                }
            }
            SetTarget(toAssign);
        }

        protected override float GetTargetWeight(Entity target, bool isFriendly = false) {
            Vector2 toTarget = new Vector2(target.Position2D.X - Position2D.X, target.Position2D.Y - Position2D.Y);
            // Epsilon keeps the division finite when both positions coincide.
            float mag = (float)Math.Sqrt(toTarget.X * toTarget.X + toTarget.Y * toTarget.Y) + MathUtil.Epsilon;
            toTarget.X /= mag; toTarget.Y /= mag;
            float nrv = SimulationState.FaceDirection.X * toTarget.X + SimulationState.FaceDirection.Y * toTarget.Y;
            // Maps the facing dot product from −1..1 to 0..1: a target dead ahead keeps its full
            // weight, one to the side keeps half, and one directly behind gets 0.
            nrv = (nrv + 1f) * 0.5f;
            return base.GetTargetWeight(target, isFriendly) * nrv;
        }

        protected override void DecideCurrentStrategy() {
            if (StrategyTimeRemaining <= 0) {
                // Random duration between 2 and 7 seconds.
                SetStrategy(AIStrategy.Aggressive, (float)ClientManager.Rand.NextDouble() * 5 + 2);
            }
        }

        protected override void AggressiveStrategyLogic() {
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastTargetAcquire >= PeriodicTargetInterval)
            {
                SetTargetToHighestWeightEnemy();
            }
            CalculateAttackOffsetToTarget();
            CalculateAllSimulatedTargetProperties();
            RaceToTarget();
            AttemptToFireActiveProjectile();
        }

        public override Entity Clone(BinaryReader reader) {
            // Reads the hull ID from the stream and builds a non-local copy with the same ID.
            AIRacer ship = new AIRacer(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
            return ship;
        }

        public override Entity CloneAsLocal() {
            AIRacer ship = new AIRacer(Hull, 1, ID, null);
            return ship;
        }

         public override void WriteCreationPacketWithoutHeader(BinaryWriter writer) {
            base.WriteCreationPacketWithoutHeader(writer);
            // Written after the base fields; ReadCreationPacket reads it back in the same
            // position.
            writer.Write(WasPlayerControlled);
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID) {
            base.ReadCreationPacket(reader, uid, clientID);
            WasPlayerControlled = reader.ReadBoolean();
        }
     }
}
