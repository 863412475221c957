/*
 * A circular area that, while alive, repeatedly applies effects to entities and projectiles inside
 * it, sorted into enemy and friendly groups relative to its owner. The circle either stays where
 * it was created or follows an IAnimated target. Both full constructors sort the effects into four
 * lists plus a set of distinct tick timers, set up an optional cone, particle emitter and looping
 * 3D sound, then run Update once. Each Update checks the owner and target, moves the circle and
 * its sound, fires the effects whose tick has come due, and counts down the lifetime.
 * BeginPrediction snapshots position, velocity and lifetime; the PredictionUpdate overloads then
 * step that snapshot and run effects against predicted states, briefly swapping Circle.Position
 * and restoring it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Fields
{
	/// <summary>
	/// Through IAnimated, other code can read the field's position, velocity and liveness the same
	/// way it reads other animated objects.
	/// </summary>
	public class Field : IAnimated
	{
		public FieldType Type;
        /// <summary>
        /// Both full constructors index ClientManager.EByID with the owner UID directly, so the
        /// owner must be registered when the field is created.
        /// </summary>
        public FactionType Faction;
		public ushort OwnerUID;
		public ushort AbilityID;
		/// <summary>
		/// Only the value 1 makes the field die when its owner's Live is 0; any other value leaves
		/// it running.
		/// </summary>
		public int IsDisabledOnOwnerDeath;

		public Circle Circle;
		public bool IntersectsOnlyAtEdge;
		/// <summary>
		/// DurationLeft drops by ClientManager.ElapsedGameTimeSeconds on each Update; DoDeathLogic
		/// sets it to -1 so that IsLive reports 0.
		/// </summary>
		public float Duration, DurationLeft;

        /// <summary>
        /// Set in ParseFieldEffects when any effect requires prediction; while it is false, the
        /// entity overload of PredictionUpdate returns at once.
        /// </summary>
        private bool RequiresPredictionUpdate;
        /// <summary>
        /// Prediction state: PDurationLeft holds DurationLeft times 60 and is reduced by timeSmooth
        /// on each prediction step.
        /// </summary>
        private float PDurationLeft;
        private Vector2 PPosition, PVelocity;
        /// <summary>
        /// Parallel lists with one slot per distinct TickInterval: the interval and the time
        /// gathered toward it.
        /// </summary>
        private List<float> TickIntervals, ElapsedTickIntervals;
		/// <summary>
		/// One effect can sit in several of these lists at once, depending on which of its four
		/// flags equal 1.
		/// </summary>
		private List<FieldEffect> EnemyEntityEffects, 
								    EnemyProjectileEffects, 
								    FriendlyEntityEffects,
		                            FriendlyProjectileEffects;

		public IAnimated Target;
		public Cone Cone;
		public Emitter FieldEmitter;
		public TempEmitterData FieldEmitterData;
		public Color FieldEmitterTint;
		public TempEmitter Emitter;
		public PositionNode SoundPositionNode;
		public SmartCue3D SoundCue;
		/// <summary>
		/// Passed, together with IntersectsOnlyAtEdge, to every MasterIntersect call.
		/// </summary>
		public float EdgeThickness;
		public bool CanHitImmovable;
        /// <summary>
        /// The radius used for partition queries; it starts at Circle.Radius and only ever grows to
        /// the largest radius any effect requires.
        /// </summary>
        public float MinRequiredRadius;

		public Field(FieldType type, bool canHitImmovable, bool intersectOnlyAtEdge, 
					 ushort ownerUID, ushort abilityID, 
			         float duration, float radius, int isDisabledOnOwnerDeath,
			         Vector2 position, Cone cone, 
					 Emitter fieldEmitter, TempEmitterData fieldEmitterData, Color fieldEmitterTint,
					 string soundCueName, params FieldEffect[] fieldEffects) //Static Field
		{
			Type = type;
            Faction = ClientManager.EByID[ownerUID].Faction.Type;
			CanHitImmovable = canHitImmovable;
			IntersectsOnlyAtEdge = intersectOnlyAtEdge;
			OwnerUID = ownerUID;
			AbilityID = abilityID;
			IsDisabledOnOwnerDeath = isDisabledOnOwnerDeath;
			// Circle must exist before ParseFieldEffects runs, because that method reads
			// Circle.Radius as the starting MinRequiredRadius.
			Circle = new Circle(position, radius);
			Duration = duration;
			DurationLeft = duration;
			ParseFieldEffects(fieldEffects);
			Cone = cone;
			FieldEmitter = fieldEmitter;
			FieldEmitterData = fieldEmitterData;
			FieldEmitterTint = fieldEmitterTint;
			// Runs after Cone and the emitter fields are assigned; in the dynamic constructor
			// Target is also set first, which selects the attached emitter.
			InitializeFieldMedia(soundCueName);
			// Tick timers start full, so this first Update fires every effect at once; it also
			// takes one frame's elapsed time off DurationLeft.
			Update();
		}

		public Field(FieldType type, bool canHitImmovable, bool intersectOnlyAtEdge,
					 ushort ownerUID, ushort abilityID, 
			         float duration, float radius, int isDisabledOnOwnerDeath,
			         IAnimated target, Cone cone, 
					 Emitter fieldEmitter, TempEmitterData fieldEmitterData, Color fieldEmitterTint,
					 string soundCueName, params FieldEffect[] fieldEffects) //Dynamic Field
		{
			Type = type;
            Faction = ClientManager.EByID[ownerUID].Faction.Type;
			CanHitImmovable = canHitImmovable;
			IntersectsOnlyAtEdge = intersectOnlyAtEdge;
			OwnerUID = ownerUID;
			AbilityID = abilityID;
			IsDisabledOnOwnerDeath = isDisabledOnOwnerDeath;
			Target = target;
			Circle = new Circle(target.GetPosition(), radius);
			Duration = duration;
			DurationLeft = duration;
			ParseFieldEffects(fieldEffects);
			Cone = cone;
			FieldEmitter = fieldEmitter;
			FieldEmitterData = fieldEmitterData;
			FieldEmitterTint = fieldEmitterTint;
			InitializeFieldMedia(soundCueName);
			Update();
		}

		/// <summary>
		/// A dynamic field on target with no cone, emitter, sound or effects.
		/// </summary>
		public Field(FieldType type, bool canHitImmovable, bool intersectOnlyAtEdge,
					 ushort ownerUID, ushort abilityID,
			         float duration, float radius, int isDisabledOnOwnerDeath,
			         IAnimated target)
			: this(type, canHitImmovable, intersectOnlyAtEdge, ownerUID, abilityID, duration, radius, isDisabledOnOwnerDeath,
				   target, null, null, null, Color.White, "")
		{
		}

		/// <summary>
		/// Unlike ParseFieldEffects, this does not register the effect's TickInterval or prediction
		/// flag; Update only runs an effect whose TickInterval equals an interval that is already
		/// registered.
		/// </summary>
		public void AddFieldEffect(FieldEffect fieldEffect)
		{
			if (fieldEffect.EffectsEnemyEntities == 1)
				EnemyEntityEffects.Add(fieldEffect);
			if (fieldEffect.EffectsEnemyProjectiles == 1)
				EnemyProjectileEffects.Add(fieldEffect);
			if (fieldEffect.EffectsFriendlyEntities == 1)
				FriendlyEntityEffects.Add(fieldEffect);
			if (fieldEffect.EffectsFriendlyProjectiles == 1)
				FriendlyProjectileEffects.Add(fieldEffect);
		}


		/// <summary>
		/// Creates fresh lists, so a second call drops every effect added earlier.
		/// </summary>
		protected void ParseFieldEffects(FieldEffect[] fieldEffects)
		{
            MinRequiredRadius = Circle.Radius;
			EnemyEntityEffects = new List<FieldEffect>();
			EnemyProjectileEffects = new List<FieldEffect>();
			FriendlyEntityEffects = new List<FieldEffect>();
			FriendlyProjectileEffects = new List<FieldEffect>();
			TickIntervals = new List<float>();
            ElapsedTickIntervals = new List<float>();
			for (int i = 0; i < fieldEffects.Length; i++)
			{
				if (fieldEffects[i].EffectsEnemyEntities == 1)
					EnemyEntityEffects.Add(fieldEffects[i]);
				if (fieldEffects[i].EffectsEnemyProjectiles == 1)
					EnemyProjectileEffects.Add(fieldEffects[i]);
				if (fieldEffects[i].EffectsFriendlyEntities == 1)
					FriendlyEntityEffects.Add(fieldEffects[i]);
				if (fieldEffects[i].EffectsFriendlyProjectiles == 1)
					FriendlyProjectileEffects.Add(fieldEffects[i]);

				if (!TickIntervals.Contains(fieldEffects[i].TickInterval))
				{
					TickIntervals.Add(fieldEffects[i].TickInterval);
					// Example: an interval of 0.5 starts at 0.5 elapsed, so the first 0.016 s
					// frame reaches 0.516, fires, and keeps 0.016.
					ElapsedTickIntervals.Add(fieldEffects[i].TickInterval); //Add this so it will be run instantly
				}

                if (fieldEffects[i].RequiresPrediction)
                    RequiresPredictionUpdate = true;

                // Example: with radius 3 and effects needing 2 and 5, MinRequiredRadius becomes 5.
                MinRequiredRadius = (float)System.Math.Max(MinRequiredRadius, fieldEffects[i]
                    .MinRequiredRadius());
			}
		}


		protected void InitializeFieldMedia(string soundCueName)
		{
			//Setup cone if it isn't null
			if ( Cone != null)
			{
				// The 2D circle lies on the 3D ground plane: its Y becomes the cone's Z.
				Cone.Position.X = Circle.Position.X;
				Cone.Position.Z = Circle.Position.Y;
				Cone.EdgeFadePower = 0;
				Cone.Direction = Vector2.UnitX;
				Cone.ConeAngle = MathHelper.Pi;
				Cone.EndConeAngle = MathHelper.Pi;
				// The cone's length follows the field radius and its lifetime follows the field
				// duration.
				Cone.Length = Circle.Radius;
				Cone.Lifetime = Duration;

				ConeManager.AddCone(Cone);
			}

			//Setup emitter if there's one
			if (FieldEmitter != null && FieldEmitterData != null)
			{
				// With no target the emitter is static and takes Circle.Position by ref; otherwise
				// it is attached to the target.
				if (Target == null)
					Emitter = ParticleCreator.AddStaticTempEmitter(FieldEmitter, Duration,
					                                               FieldEmitterData, FieldEmitterTint,
					                                               ref Circle.Position);
				else
					Emitter = ParticleCreator.AddAttachedTempEmitter(FieldEmitter, Duration, 
					                                                 FieldEmitterData, 
					                                                 FieldEmitterTint, 
					                                                 Target);

				Emitter.Emitter.ScaleEmitter(Circle.Radius);
			}

			// An empty name means no sound, so SoundPositionNode stays null and Update skips sound
			// placement.
			if (soundCueName != "")
			{
				SoundPositionNode = new PositionNode(new Vector3(Circle.Position.X, 0, Circle.Position.Y));
				SoundCue = AudioManager.PlaySmartSound3D(SBType.Loop, soundCueName, SoundPositionNode);
			}
		}


		/// <summary>
		/// DurationLeft becomes -1 rather than 0, because IsLive still counts 0 as alive.
		/// </summary>
		public void DoDeathLogic() //Called when a field's target dies or is removed, the field will disappear, ending its life
		{
			DurationLeft = -1;

			if (Emitter != null)
			{
				Emitter.DurationLeft = 0;
			}
			if (Cone != null)
			{
				// Moving the activation time back by the cone's Lifetime makes the cone's age
				// equal its lifetime at once.
				Cone.ActivationTime = ClientManager.TotalElapsedGameTimeSeconds - Cone.Lifetime;
			}

			if (SoundPositionNode != null)
				SoundPositionNode.Live = 0;
		}


		/// <summary>
		/// The order matters: owner check, target follow, sound placement, radius update, effect
		/// ticks, then the lifetime countdown; each failing check calls DoDeathLogic and returns 0
		/// early.
		/// </summary>
		public int Update() //Returns 1 if still alive, 0 if dead
		{
			Entity owner = null;
			if (ClientManager.EByID.Keys.Contains(OwnerUID))
				owner = ClientManager.EByID[OwnerUID];
			else
			{
				DoDeathLogic();
				return 0;
			}

			//If the owner entity is dead and the field is disabled upon owner death
			if (owner.Live == 0 && IsDisabledOnOwnerDeath == 1)
			{
				DoDeathLogic();
				return 0;
			}

			//Get new pos if there's a target
			if (Target != null)
			{
				if (Target.IsLive() == 1)
				{
					Circle.Position = Target.GetPosition2D();
					if (Cone != null)
					{
						Cone.Position.X = Circle.Position.X;
						Cone.Position.Z = Circle.Position.Y;
					}
				}
				else
				{
					DoDeathLogic();
					return 0;
				}
			}

			//Play sounds
			if (SoundPositionNode != null)
			{
				// The sound is placed at the point of the field nearest the listener. Example with
				// centre (0,0) and radius 5: a listener at (6,8) is 10 away with direction
				// (0.6,0.8), so both modes place it at (3,4); a listener at (0.6,0.8) gives (3,4)
				// in edge mode but about (0.6,0.8) otherwise.
				Vector2 listenerPos = AudioManager.ListenerTarget.GetPosition2D();

				Vector2 listenerDirection;
				listenerDirection.X = listenerPos.X - Circle.Position.X;
				listenerDirection.Y = listenerPos.Y - Circle.Position.Y;

				float listenerDistanceToCenter = (float) System.Math.Sqrt(listenerDirection.X * listenerDirection.X +
				                                                   listenerDirection.Y * listenerDirection.Y);

				float scalar;

				if (IntersectsOnlyAtEdge)
				{
					scalar = Circle.Radius;
					if (listenerDistanceToCenter == 0) //If the distance is 0, use a fixed direction so it has at least a place it faces
					{
						listenerDirection.X = 1;
						listenerDirection.Y = 0;
					}
					else //Otherwise just normalize it
					{
						listenerDirection.X = listenerDirection.X / listenerDistanceToCenter;
						listenerDirection.Y = listenerDirection.Y / listenerDistanceToCenter;
					}
				}
				else //Include in- and on-edge
				{
					// The epsilon also slightly shortens the normalised direction, which is too
					// small to matter.
					listenerDistanceToCenter += MathUtil.Epsilon; //Need to make sure listenerDirection isn't a zero vector (if it is normalizing'll result in a nan)
					listenerDirection.X = listenerDirection.X / listenerDistanceToCenter;
					listenerDirection.Y = listenerDirection.Y / listenerDistanceToCenter;
					scalar = (float) System.Math.Min(listenerDistanceToCenter, Circle.Radius);
				}
				
				SoundPositionNode.SetPosition(new Vector3(Circle.Position.X + listenerDirection.X * scalar, 0,
				                                          Circle.Position.Y + listenerDirection.Y * scalar));
			}

            // Run on every Update so that an effect's growing requirement widens the partition
            // queries.
            this.UpdateMinRequiredRadius();

			//Time-base
			for (int i = 0; i < TickIntervals.Count; i++)
			{
				ElapsedTickIntervals[i] += ClientManager.ElapsedGameTimeSeconds;

				// Only one firing happens per Update. Example: an interval of 0.1 with 0.35
				// gathered fires once and keeps 0.25, so the next Update fires again.
				if (ElapsedTickIntervals[i] >= TickIntervals[i])
				{ //Hit entities and projectiles
					
					if (EnemyEntityEffects.Count > 0)
					{ //Do EnemyEntityEffects
						// Each group calls Filter again before reading FilteredResult, instead of
						// reusing an earlier group's result.
						ClientManager.EntityByPartition.Filter(Circle.Position, MinRequiredRadius);
						for (int j = 0; j < ClientManager.EntityByPartition.FilteredResult.Count; j++)
						{
							Entity e = ClientManager.EntityByPartition.FilteredResult[j];
							// Immovable entities are skipped unless CanHitImmovable;
							// EntityIsEnemySmart decides which entities count as enemies.
							if ((CanHitImmovable || !e.IsImmovable) && owner.EntityIsEnemySmart(e))
							{
								// Runs before the effects, which then receive Circle by ref.
								Circle.MasterIntersect(ref e.BoundingSphere, IntersectsOnlyAtEdge, EdgeThickness);
								
								// Only effects that share the interval now due run here; effects
								// with other intervals wait for their own timer.
								for (int k = 0; k < EnemyEntityEffects.Count; k++)
									if (EnemyEntityEffects[k].TickInterval == TickIntervals[i])
										EnemyEntityEffects[k].DoEntityEffect(e, ref Circle);
							}
						}
					}


					if (FriendlyEntityEffects.Count > 0)
					{ //Do FriendlyEntityEffects
						ClientManager.EntityByPartition.Filter(Circle.Position, MinRequiredRadius);
						for (int j = 0; j < ClientManager.EntityByPartition.FilteredResult.Count; j++)
						{
							Entity e = ClientManager.EntityByPartition.FilteredResult[j];
							if ((CanHitImmovable || !e.IsImmovable) && !owner.EntityIsEnemySmart(e))
							{
								Circle.MasterIntersect(ref e.BoundingSphere, IntersectsOnlyAtEdge, EdgeThickness);
								for (int k = 0; k < FriendlyEntityEffects.Count; k++)
									if (FriendlyEntityEffects[k].TickInterval == TickIntervals[i])
										FriendlyEntityEffects[k].DoEntityEffect(e, ref Circle);
							}
						}
					}

					
					if (EnemyProjectileEffects.Count > 0)
					{ //Do EnemyProjectileEffects
						ClientManager.ProjectileByPartition.Filter(Circle.Position, MinRequiredRadius);
						for (int j = 0; j < ClientManager.ProjectileByPartition.FilteredResult.Count; j++)
						{
							Projectile p = ClientManager.ProjectileByPartition.FilteredResult[j];
							// A projectile whose owner is no longer in EByID is skipped by both
							// projectile groups.
							if (ClientManager.EByID.ContainsKey(p.OwnerUID) &&
							   owner.EntityIsEnemySmart(ClientManager.EByID[p.OwnerUID]))
							{
								Circle.MasterIntersect(ref p.BoundingSphere, IntersectsOnlyAtEdge, EdgeThickness);
								for (int k = 0; k < EnemyProjectileEffects.Count; k++)
									if (EnemyProjectileEffects[k].TickInterval == TickIntervals[i])
										EnemyProjectileEffects[k].DoProjectileEffect(p, ref Circle, 
										                                             ClientManager.TimeSmoothMultiplier);
							}
						}
					}
					

					if (FriendlyProjectileEffects.Count > 0)
					{ //Do FriendlyProjectileEffects
						ClientManager.ProjectileByPartition.Filter(Circle.Position, MinRequiredRadius);
						for (int j = 0; j < ClientManager.ProjectileByPartition.FilteredResult.Count; j++)
						{
							Projectile p = ClientManager.ProjectileByPartition.FilteredResult[j];
							if (ClientManager.EByID.ContainsKey(p.OwnerUID) && 
							    !owner.EntityIsEnemySmart(ClientManager.EByID[p.OwnerUID]))
							{
								Circle.MasterIntersect(ref p.BoundingSphere, IntersectsOnlyAtEdge, EdgeThickness);
								for (int k = 0; k < FriendlyProjectileEffects.Count; k++)
									if (FriendlyProjectileEffects[k].TickInterval == TickIntervals[i])
										FriendlyProjectileEffects[k].DoProjectileEffect(p, ref Circle,
										                                                ClientManager.TimeSmoothMultiplier);
							}
						}
					}

					// Subtracting the interval, rather than setting the timer to zero, keeps the
					// leftover time so ticks don't drift.
					ElapsedTickIntervals[i] -= TickIntervals[i];
				}
			}

			//Time-based
			DurationLeft -= ClientManager.ElapsedGameTimeSeconds;
			// A DurationLeft of exactly 0 counts as dead here, and DoDeathLogic then sets it to
			// -1.
			if (DurationLeft <= 0) //Dead
			{
				DoDeathLogic();
				return 0;
			}

			return 1;
		}

        /// <summary>
        /// Uses Max against the current value, so it can never shrink the radius below its earlier
        /// size.
        /// </summary>
        private void UpdateMinRequiredRadius()
        {
            for (int i = 0; i < EnemyEntityEffects.Count; i++)
            {
                MinRequiredRadius = (float)System.Math.Max(MinRequiredRadius, EnemyEntityEffects[i].MinRequiredRadius());
            }
            for (int i = 0; i < FriendlyEntityEffects.Count; i++)
            {
                MinRequiredRadius = (float)System.Math.Max(MinRequiredRadius, FriendlyEntityEffects[i].MinRequiredRadius());
            }
            for (int i = 0; i < EnemyProjectileEffects.Count; i++)
            {
                MinRequiredRadius = (float)System.Math.Max(MinRequiredRadius, EnemyProjectileEffects[i].MinRequiredRadius());
            }
            for (int i = 0; i < FriendlyProjectileEffects.Count; i++)
            {
                MinRequiredRadius = (float)System.Math.Max(MinRequiredRadius, FriendlyProjectileEffects[i].MinRequiredRadius());
            }
        }

        public void BeginPrediction()
        {
            // Example: 2 s left gives 120, so with a timeSmooth of 1 per step the prediction
            // covers 120 steps.
            PDurationLeft = DurationLeft * 60;
            PPosition = Circle.Position;
            // A static field reports zero velocity, so its predicted position stays fixed.
            PVelocity = GetVelocity2D();
        }

        /// <summary>
        /// Every entity effect in the matching group runs here whatever its TickInterval. Once the
        /// early returns pass, the predicted position and time advance even when no group matches,
        /// such as when the owner is missing.
        /// </summary>
        public void PredictionUpdate(Entity e, ref EntityState state, float timeSmooth)
        {
            if (!CanHitImmovable && e.IsImmovable)
                return;

            //Don't run if no effect requires prediction or if we've finished
            if (!RequiresPredictionUpdate || PDurationLeft <= 0)
                return;

            Entity owner = ClientManager.EByID.ContainsKey(OwnerUID) ? ClientManager.EByID[OwnerUID] : null;
            Vector2 realPosition = Circle.Position;

            //Enemy entity effects
            if (EnemyEntityEffects.Count > 0 && owner != null && owner.EntityIsEnemySmart(e))
            {
                // Uses the predicted state's position with the entity's real radius.
                BoundingSphere eBS = new BoundingSphere(state.Position, e.BoundingSphere.Radius);
                // Circle.Position is overwritten with the predicted position and is restored once
                // the effects have run.
                Circle.Position = PPosition;
                Circle.MasterIntersect(ref eBS, IntersectsOnlyAtEdge, EdgeThickness);

                for (int j = 0; j < EnemyEntityEffects.Count; j++)
                    {
                        EnemyEntityEffects[j].PredictionUpdate(e, ref state, ref Circle, timeSmooth);
                    }
            }
            //Friendly Entity Effects
            if (FriendlyEntityEffects.Count > 0 && owner != null && !owner.EntityIsEnemySmart(e))
            {
                BoundingSphere eBS = new BoundingSphere(state.Position, e.BoundingSphere.Radius);
                Circle.Position = PPosition;
                Circle.MasterIntersect(ref eBS, IntersectsOnlyAtEdge, EdgeThickness);

                for (int j = 0; j < FriendlyEntityEffects.Count; j++)
                    {
                        FriendlyEntityEffects[j].PredictionUpdate(e, ref state, ref Circle, timeSmooth);
                    }
            }
            // Restores the real position, which must happen before any other code reads Circle.
            Circle.Position = realPosition;

            PPosition.X += PVelocity.X * timeSmooth;
            PPosition.Y += PVelocity.Y * timeSmooth;
            PDurationLeft -= timeSmooth;
        }

        /// <summary>
        /// Both overloads advance the same PPosition and PDurationLeft, so each call counts as one
        /// prediction step. This one checks neither RequiresPredictionUpdate nor CanHitImmovable,
        /// and it tests the projectile's current BoundingSphere.
        /// </summary>
        public void PredictionUpdate(Projectile p, float timeSmooth)
        {
            if (EnemyProjectileEffects.Count + FriendlyProjectileEffects.Count == 0 || PDurationLeft <= 0 ||
                !ClientManager.EByID.ContainsKey(OwnerUID) || !ClientManager.EByID.ContainsKey(p.OwnerUID))
                return;

            Entity owner = ClientManager.EByID[OwnerUID];
            Entity projectileOwner = ClientManager.EByID[p.OwnerUID];

            bool ownerIsEnemy = owner.EntityIsEnemySmart(projectileOwner);

            Vector2 realPosition = Circle.Position;
            Circle.Position = PPosition;
            Circle.MasterIntersect(ref p.BoundingSphere, IntersectsOnlyAtEdge, EdgeThickness);
            
            if (ownerIsEnemy)
                for (int j = 0; j < EnemyProjectileEffects.Count; j++)
                {
                    // Passes timeSmooth where Update passes ClientManager.TimeSmoothMultiplier.
                    EnemyProjectileEffects[j].DoProjectileEffect(p, ref Circle, timeSmooth);
                }
            if (!ownerIsEnemy)
                for (int j = 0; j < FriendlyProjectileEffects.Count; j++)
                {
                    FriendlyProjectileEffects[j].DoProjectileEffect(p, ref Circle, timeSmooth);
                }
            Circle.Position = realPosition;

            PPosition.X += PVelocity.X * timeSmooth;
            PPosition.Y += PVelocity.Y * timeSmooth;
            PDurationLeft -= timeSmooth;
        }

		#region IAnimated methods
		/// <summary>
		/// The field lies on the ground plane, so Y is 0.
		/// </summary>
		public Vector3 GetPosition() { return new Vector3(Circle.Position.X, 0, Circle.Position.Y); }

		public Vector2 GetPosition2D() { return Circle.Position; }

		public Vector2 GetFaceDirection() { return Vector2.UnitX; }

		public float GetRotation() { return 0; }

		/// <summary>
		/// Returns 1 while DurationLeft is 0 or more, so a field that has run out but not been
		/// through DoDeathLogic can still read as live.
		/// </summary>
		public int IsLive() 
		{ 
			if (DurationLeft >= 0)
				return 1;
			return 0;
		}

		public ushort GetUID() { return 0; }

		public float Visibility() { return 1; }

		public Vector3 GetVelocity() 
		{ 
			if (Target == null)
				return Vector3.Zero;
			else
				return Target.GetVelocity();
		}

		public Vector2 GetVelocity2D()
		{
			if (Target == null)
				return Vector2.Zero;
			else
				return Target.GetVelocity2D();
		}

		/// <summary>
		/// Has no effect: a field's velocity always comes from its target.
		/// </summary>
		public void SetVelocity(Vector3 velocity) { }

		public float GetRadius() { return Circle.Radius; }

		public Ray GetSurfaceRay()
		{	//A field's surface can be represented as a ray, but isn't a ray
			// Picks a random point within the field's disc and points the ray straight up from it.
			return new Ray(MathUtil.GetRandomPointInUnitCircle(ParticleCreator.Rand)*Circle.Radius + new Vector3(Circle.Position.X, 0, Circle.Position.Y), Vector3.Up);
		}

		public float GetApproximateVolume() { return 0; }

		/// <summary>
		/// Example: a radius of 2 gives about 12.57.
		/// </summary>
		public float GetApproximateSurfaceArea() { return MathHelper.Pi * Circle.Radius * Circle.Radius; }

		#endregion
	}
}
