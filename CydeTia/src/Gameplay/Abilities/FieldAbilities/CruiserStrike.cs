/*
 * A targeted area ability that drops a damaging field where the current target is heading and
 * decorates it with falling rockets. Activate leads the target's motion by AimTime plus one damage
 * tick, limited by line of sight, and creates the field there. Remote copies create the same field
 * shortened by latency. The Field and DamageEffect are shared state: damage stays 0 while aiming
 * and becomes DamagePerTick once AimTime has passed. Each update spawns rockets on a fixed
 * interval, drops the field when it expires, and bursts explosions for rockets whose lifetime has
 * ended. One field per instance and MaxActivePerFaction allied fields per ability ID are allowed
 * at once.
 */
#region

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

#endregion


namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class CruiserStrike : TargettedAbility
    {
        #region Fields

        public float Radius, DamagePerTick, DamageTickInterval, Duration, AimTime;

        protected Field Field;
        protected DamageFieldEffect DamageEffect;
        /// <summary>
        /// Accumulates frame time between rocket spawns. The leftover after each spawn carries into
        /// the next interval.
        /// </summary>
        public float ElapsedRocketInterval;
        public List<IANode> RocketNodes;
        public PositionNode SoundNode;
        public static int MaxActivePerFaction = 3;
        private static float RocketStartY = 1900f, RocketTravelTimeInSeconds = 1.75f;
        /// <summary>
        /// This is a per-frame velocity: 1900 / (1.75 × 60) ≈ 18.1 units down each tick, so a
        /// rocket falls from RocketStartY to height 0 in exactly its travel time.
        /// </summary>
        private static Vector3 RocketVelocity = new Vector3(0, -(RocketStartY / (RocketTravelTimeInSeconds * 60f)), 0);
        private static float MaxExplosionRadius = 85;
        private static int MaxActiveRockets = 28;
        /// <summary>
        /// 1.75 / 28 = 0.0625 s between spawns, so the rockets in flight at any time stay near
        /// MaxActiveRockets.
        /// </summary>
        private static float RocketInterval = RocketTravelTimeInSeconds / MaxActiveRockets;
        private static float RocketRadius = 18;
        private static float StartAimCylinderAngle = (MathHelper.PiOver4);
        private static int NumAimCylinders = 4;
        private static float CylinderRadius = 18;
        public bool BombardStarted;

        #endregion

        #region Constructors

        public CruiserStrike(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float range,
            float radius,
            float duration,
            float damagePerTick,
            float damageTickInterval,
            float aimTime)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, range)
        {
            Radius = radius;
            DamagePerTick = damagePerTick;
            // The tick interval is floored at one frame (1/60 s).
            DamageTickInterval = Math.Max(damageTickInterval, (1f / 60f));
            Duration = duration;
            AimTime = aimTime;
            IsAEAbility = true;
            IsRocketAbility = true;
        }

        private CruiserStrike(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort id,
            float range,
            float radius,
            float duration,
            float damagePerTick,
            float damageTickInterval,
            float aimTime)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, range)
        {
            Radius = radius;
            DamagePerTick = damagePerTick;
            DamageTickInterval = damageTickInterval;
            Duration = duration;
            AimTime = aimTime;
            // RocketNodes and SoundNode are allocated only by this constructor, which Clone uses.
            // The tick interval is taken as given here.
            RocketNodes = new List<IANode>(MaxActiveRockets);
            SoundNode = new PositionNode(Vector3.Zero);
        }

        #endregion

        #region Public Methods

        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                // The lambda reports the current field's progress as elapsed/Duration each time it
                // is evaluated, and falls back to 1 once the field is gone.
                if (CanAddErrorMessage())
                    AddErrorMessage(GUI.ErrorMessage.AbilityOnCooldown, () => Field != null ? (Field.Duration - Field.DurationLeft) / Field.Duration : 1);
                return false;
            }

            // This counts active fields with this ability ID whose owner still exists and is not
            // an enemy of this owner. Finding the third such field refuses activation and reports
            // that field's progress.
            int alliedFieldCount = 0;
            for (LinkedListNode<Field> node = ClientManager.ActiveFields.First; node != null; node = node.Next)
            {
                Field f = node.Value;
                if (f.AbilityID == ID && ClientManager.EByID.ContainsKey(f.OwnerUID) && !ClientManager.EByID[OwnerUID].EntityIsEnemySmart(ClientManager.EByID[f.OwnerUID]))
                {
                    alliedFieldCount++;
                    if (alliedFieldCount >= MaxActivePerFaction)
                    {
                        if (CanAddErrorMessage())
                            AddErrorMessage(GUI.ErrorMessage.AbilityCruiserStrike, () => f != null ? (f.Duration - f.DurationLeft) / f.Duration : 1);
                        return false;
                    }
                }
            }

            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            Entity target = ClientManager.EByID[ClientManager.EByID[OwnerUID].TargetUID];

            // Epsilon keeps the division nonzero for a stationary target, whose unit vector then
            // is about zero, so the field lands on the target itself.
            float mag = (float)Math.Sqrt((target.Velocity2D.X * target.Velocity2D.X) + (target.Velocity2D.Y * target.Velocity2D.Y)) + MathUtil.Epsilon;
            Vector2 unit = new Vector2(target.Velocity2D.X / mag, target.Velocity2D.Y / mag);
            // The lead distance is min(speed, max(6, max speed)) × (AimTime + tick interval) × 60.
            // For example, speed 4 per frame, max 10, AimTime 2 and tick 0.5 give 4 × 2.5 × 60 =
            // 600.
            mag = MathHelper.Min(mag, Math.Max(6, target.Statistics.Speed.Max)) * (AimTime + DamageTickInterval) * 60f; //move speed * time

            // The line-of-sight distance replaces the raw lead. This keeps the field on the near
            // side of movement obstructions along the target's path.
            float dist = ClientManager.CheckLineOfSightDistance(target.Faction.Type, target.Position2D, target.BoundingSphere.Radius, target.Position2D + (unit * mag), ObstructType.Movement, target.UID);
            ActivationPosition = target.Position2D + (unit * dist);

            // The local caster starts the field with its whole duration left.
            CreateField(null, ActivationPosition, 1f);

            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies start partly used up. For example, latency 0.3 s and Duration 10 s
            // give a ratio of 0.97, so the field ends at about the same moment.
            CreateField(null, ActivationPosition, (1 - (EstimatedLatency / Duration)));
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", ClientManager.EByID[OwnerUID], 1f);
            AudioManager.PlaySound3D(SBType.Shot, "lockOn", ref ActivationPosition, float.MaxValue);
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
            IANode node;
            if (Field != null)
            {
                float elapsed = (Field.Duration - Field.DurationLeft);
                // Rockets spawn from RocketTravelTime before AimTime until RocketTravelTime before
                // Duration. This way the first land as damage starts and the last land as the
                // field ends. With AimTime 3 and Duration 10, spawning runs from 1.25 s to 8.25 s.
                if (elapsed >= AimTime - RocketTravelTimeInSeconds && elapsed <= Duration - RocketTravelTimeInSeconds)
                {
                    // The bombard sound plays once per field. CreateField resets the flag.
                    if (!BombardStarted && elapsed > AimTime - RocketTravelTimeInSeconds)
                    {
                        AudioManager.PlaySmartSound3D(SBType.Ability, "cruiserStrike", SoundNode, float.MaxValue);
                        BombardStarted = true;
                    }

                    if (elapsed > AimTime)
                    {
                        // The field is created with zero damage, so nothing is dealt during the
                        // aim phase.
                        DamageEffect.Damage = DamagePerTick;
                    }

                    ElapsedRocketInterval += ClientManager.ElapsedGameTimeSeconds;
                    // At most one rocket spawns per update. Subtracting the interval rather than
                    // zeroing keeps the average rate.
                    if (ElapsedRocketInterval >= RocketInterval)
                    {
                        Vector3 randPoint = new Vector3(), fieldPos = Field.GetPosition();
                        // The radius is capped at Radius - MaxExplosionRadius so explosions stay
                        // inside the field. Choosing the radius uniformly, rather than the area,
                        // clusters rockets toward the centre.
                        float radius = MathHelper.Lerp(0, Radius - MaxExplosionRadius, (float)ClientManager.Rand.NextDouble());
                        float angle = (((float)ClientManager.Rand.NextDouble()) * MathHelper.TwoPi);
                        randPoint.X = fieldPos.X + (float)Math.Cos(angle) * radius;
                        randPoint.Y = RocketStartY;
                        // The field's 2D position maps onto 3D X and Z, and Y is height.
                        randPoint.Z = fieldPos.Z + (float)Math.Sin(angle) * radius;
                        node = ClientManager.AddIANode(randPoint, RocketVelocity, Vector3.Zero, RocketRadius, RocketTravelTimeInSeconds);

                        ClientManager.AddAnimatedSprite("rocketTopDown", AnimationType.None, BlendType.Alpha, Color.White, 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0, RocketTravelTimeInSeconds, 1, 1, 0, 0, 0, 0, MathHelper.Lerp(0.1f, 0.2f, (float)ClientManager.Rand.NextDouble()), (IAnimated)node);
                        ParticleCreator.AddAttachedTempEmitter(EmitterManager.P_ShipAfterburner_Generic, RocketTravelTimeInSeconds, TempEmitterDataManager.SineShotTrail, DrawUtil.SetAlpha(ClientManager.EByID[OwnerUID].Faction.BrightTint, .333f), node, RocketRadius * 5, 5f);

                        RocketNodes.Add(node);

                        ElapsedRocketInterval -= RocketInterval;
                    }
                }

                // The sound follows the point of the field's sphere nearest the listener, so
                // loudness depends on distance to the area's edge, not its centre.
                SoundNode.SetPosition(MathUtil.FindPointInSphereClosestToPoint(AudioManager.Listener.Position, Field.GetPosition(), Radius));

                if (Field.DurationLeft <= 0)
                {
                    // Releasing the field lets UniqueCanActivate pass again. Rockets still in
                    // flight are finished by the loop below, which runs whether or not a field
                    // exists.
                    Field = null;
                    DamageEffect = null;
                }
            }

            // Iterating backwards keeps RemoveAt from skipping entries.
            for (int i = RocketNodes.Count - 1; i >= 0; i--)
            {
                node = RocketNodes[i];
                // A Live of 0 marks a rocket whose lifetime ended. It gets a fire burst, and about
                // one in four also gets dark smoke.
                if (node.Live == 0)
                {
                    float timeMult = MathHelper.Lerp(0.5f, 3f, (float)ClientManager.Rand.NextDouble());
                    ParticleCreator.Burst(node.Position, Vector3.Zero, BurstDataManager.E_Fire, new Color(255, 255, 255, 127), MathHelper.Lerp(0.3f, 0.6f, (float)ClientManager.Rand.NextDouble()) * MaxExplosionRadius, 1, 0, timeMult, false);
                    if (ClientManager.Rand.NextDouble() > .75)
                    {
                        timeMult = MathHelper.Lerp(0.5f, 3f, (float)ClientManager.Rand.NextDouble());
                        ParticleCreator.Burst(node.Position, Vector3.Zero, BurstDataManager.E_DarkSmoke, Color.White, MathHelper.Lerp(0.3333f, 5f, (float)ClientManager.Rand.NextDouble()) * MaxExplosionRadius, 1, 0, timeMult, false);
                    }

                    RocketNodes.RemoveAt(i);
                }
            }
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            SoundNode.Live = 1;
            BombardStarted = false;

            Entity owner = ClientManager.EByID[OwnerUID];
            Color tint = owner.Faction.BrightTint;
            // The Field is built with the full Duration and then given a shortened DurationLeft.
            // Duration - DurationLeft therefore measures time since the original activation on
            // every client.
            float durationLeft = Duration * durationLeftRatio;
            DamageEffect = new DamageFieldEffect(0, OwnerUID, ID, DamageTickInterval, 1, 0);
            Field = new Field(FieldType.Null, true, false, OwnerUID, ID, Duration, Radius, 0, position, null, null, null, Color.White, string.Empty, DamageEffect);
            Field.DurationLeft = durationLeft;

            // The crosshair turns TwoPi/(Duration × 60) per tick, one full turn over the field's
            // whole duration.
            ClientManager.AddAttachedModel(Field, SimpleModelManager.CrossHair,
                DrawUtil.MultiplyAlpha(tint, .333f), BlendType.Additive,
                durationLeft, Radius, Radius, 1, 1, 0, 30, 0, MathHelper.PiOver4, 0f, 0f, MathHelper.TwoPi / (Duration * 60f), 0f, 1f);

            ClientManager.AddAnimatedSprite("circle", AnimationType.None, BlendType.Additive, tint, 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0, durationLeft, .012f, .012f, 0, 0, 0, 0, 0, Field);

            ClientManager.ActiveFields.AddLast(Field);

            float delay = Duration - durationLeft;
            // Aim cylinders are only made while the aim phase is unfinished. delay is the part of
            // it already spent on another client.
            if (delay < AimTime)
            {
                Vector2 unit = new Vector2();
                Vector3 pos = new Vector3();
                // Four cylinders, a quarter turn apart, starting at 45°.
                float angle = MathHelper.TwoPi / NumAimCylinders, angle2 = StartAimCylinderAngle;
                // Cylinders start on a circle shrunk by the elapsed aim fraction and move inward
                // at Radius/(AimTime × 60) per tick, meeting at the centre when AimTime ends. With
                // Radius 300, AimTime 3 and delay 1, they start at 200 and move about 1.67 per
                // tick for 120 ticks.
                radius = Radius * (1f - (delay / AimTime));
                float growthPerTick = -Radius / (AimTime * 60);
                float timeRemaining = AimTime - delay;
                for (int i = 0; i < NumAimCylinders; i++)
                {
                    unit.X = (float)Math.Cos(angle2);
                    unit.Y = (float)Math.Sin(angle2);
                    pos.X = position.X + (unit.X * radius);
                    pos.Z = position.Y + (unit.Y * radius);
                    IANode node = ClientManager.AddIANode(pos, new Vector3(unit.X * growthPerTick, 0, unit.Y * growthPerTick), Vector3.Zero, CylinderRadius, timeRemaining);

                    ClientManager.AddAttachedModel(node, SimpleModelManager.AimCylinder, new Color((int)tint.R, (int)tint.G, (int)tint.B, 64), BlendType.Additive, timeRemaining, RocketStartY, RocketStartY, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0);
                    VStreamBatch.AddEmitter(timeRemaining, timeRemaining * 0.5f, "dash", BlendType.Additive, node, tint, tint, 0, VStreamData.Engine, .25f, .25f, 1, 0, 0, 0, -1, 1, 0, 0, 1, 1, 1, 0, true, true, float.MinValue);

                    angle2 += angle;
                }
            }

            // Only the client whose local ship owns the field draws the dashed line from owner to
            // field.
            if (owner.UID == ClientManager.LocalShip.UID)
            {
                LineBatch.AddAttachedLine(Field, owner, 3, durationLeft, owner.Faction.BrightTint, LineDataManager.Dash, 1, 1, 1, true);
            }

            // Spawn timing restarts with each new field.
            ElapsedRocketInterval = 0f;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];

                // Candidate victims are enemies within 1.1 × Radius of the target.
                float circleRadius = Radius * 1.1f;
                ClientManager.GetEnemyCircleCollisions(this, target.Position2D, circleRadius, false, true);
                // Fast targets lower the score: 4 enemies around a target moving at speed 9 score
                // 4/3 ≈ 1.33. The divisor is at least 1, so slow targets are not boosted.
                float usefulnessDivisor = Math.Max(1, (float)Math.Sqrt(target.VelocityMagnitude));
                float usefulness = HitEnemyEntityUIDs.Count / usefulnessDivisor;
                // The AI check clears its hits so they are not mixed into a later activation.
                HitEnemyEntityUIDs.Clear();
                return usefulness;
            }

            return 0;
        }

        public override Ability Clone()
        {
            return new CruiserStrike(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, Radius, Duration, DamagePerTick, DamageTickInterval, AimTime);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            CruiserStrike ab = originalAbility as CruiserStrike;

            // References are copied, not the objects behind them, so the new owner continues the
            // strike in progress using the same field, effect, rocket list and sound node as the
            // original ability.
            this.Field = ab.Field;
            this.DamageEffect = ab.DamageEffect;
            this.RocketNodes = ab.RocketNodes;
            this.SoundNode = ab.SoundNode;
            this.BombardStarted = ab.BombardStarted;
        }

        #endregion
    }
}
