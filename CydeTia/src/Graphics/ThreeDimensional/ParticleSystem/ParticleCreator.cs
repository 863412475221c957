/*
 * Turns requests from game code into particles on a dedicated background thread, one pass per game
 * frame. Callers queue burst orders, surface bursts, burst packages, emitters and temporary
 * emitters; each kind of order is built by writing the public staging fields (BO_, SBO_, BP_, TE_)
 * and then pulling an object from the matching thread-safe pool. Update, on the game thread, and
 * ThreadedUpdate, on the worker, take turns through two auto-reset events, so a pass runs only
 * after Update signals it and the next Update waits until that pass ends. Initialize must run
 * before the first Update, and Unload first waits for any pass in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Util.DataStructures;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem
{
	public static class ParticleCreator
	{
		public static int DM = 0;

		/// <summary>
		/// Capacities handed to the pooled lists built in Initialize, one per kind of queued order.
		/// </summary>
		private const int MaxBurstOrders = 128;
		private const int MaxSurfaceBurstOrders = 10;
		private const int MaxBurstPackages = 10;
		private const int MaxTempEmitters = 500;

		private static int[] ThreadAffinity = new int[] { 3 };

		/// <summary>
		/// Worker thread started in Initialize; it runs ThreadedUpdate until a pass ends with
		/// IsDisposed set.
		/// </summary>
		private static Thread UpdateThread;
		/// <summary>
		/// Starts signaled, so the first Update passes straight through; being auto-reset, each
		/// WaitOne clears it until the worker sets it again at the end of a pass.
		/// </summary>
		private static EventWaitHandle _DoneHandle = new AutoResetEvent(true);
		/// <summary>
		/// Starts unsignaled, so the worker idles until Update releases it; each Set allows exactly
		/// one pass.
		/// </summary>
		private static EventWaitHandle _ReadyHandle = new AutoResetEvent(false);
		/// <summary>
		/// Read only at the end of a pass, so the worker stops after the pass that follows Dispose,
		/// which needs one more Update to start.
		/// </summary>
		private static bool IsDisposed = false;

		/// <summary>
		/// Rebuilt from the view-projection matrix in each Update and used by the worker to sort
		/// temporary emitters into on-screen and off-screen.
		/// </summary>
		public static BoundingFrustum Frustrum = new BoundingFrustum(Matrix.Identity);

		/// <summary>
		/// Reused for every temporary emitter's visibility test so that no new sphere is built per
		/// emitter.
		/// </summary>
		private static BoundingSphere EmitterBoundingSphere;

		public static Random Rand = new Random();

		/// <summary>
		/// Shared scratch vertex that CreateParticle fills and hands to ParticleBatch; together
		/// with Speed it makes overlapping CreateParticle calls unsafe.
		/// </summary>
		public static VertexParticle VertexData;

		/// <summary>
		/// Tint ranges read by CreateParticle instead of values from BurstData, so they must hold
		/// the wanted range whenever a particle is made.
		/// </summary>
		public static Color InitColorMin, InitColorMax, FinalColorMin, FinalColorMax;
		private static float Speed;
		/// <summary>
		/// Emitters is updated every pass, while PendingEmitters collects additions from any thread
		/// until the worker moves them in; both are locked on use.
		/// </summary>
		private static List<Emitter> Emitters = new List<Emitter>();
		private static List<Emitter> PendingEmitters = new List<Emitter>();

		/// <summary>
		/// The fields below carry the arguments of one burst request; they are written just before
		/// BurstOrders.Unpool, so their values matter only during that call.
		/// </summary>
		private static PooledListTS<BurstOrder> BurstOrders;
		public static Vector3 BO_Position, BO_Inertia;
		public static BurstData BO_BurstData;
		public static Color BO_ColorMultiplier;
		public static float BO_ScaleMultiplier;
		public static float BO_LifetimeMultiplier;
		public static int BO_RotateToVelocityDirection;
		public static float BO_AmountMultiplier;
		public static bool BO_ForceValid;

		/// <summary>
		/// Surface bursts also reuse the BO_ fields for everything except the surface and the speed
		/// multiplier.
		/// </summary>
		private static PooledListTS<SurfaceBurstOrder> SurfaceBurstOrders;
		public static IAnimated SBO_Surface;
		public static float SBO_SpeedMultiplier;

		private static PooledListTS<BurstPackage> BurstPackages;

		/// <summary>
		/// Arguments for the next burst package, written just before BurstPackages.Unpool.
		/// </summary>
		public static BurstPackage BP_Package;
		public static IAnimated BP_Target;
		public static float BP_Duration, BP_ScaleMultiplier, BP_BurstAmountMultiplier;

		/// <summary>
		/// Temporary emitters live in a linked list so the worker can drop a node in the middle
		/// while walking it; the TE_ fields below stage their arguments.
		/// </summary>
		private static PooledLinkedListTS<TempEmitter> TempEmitters;

		public static Emitter TE_Emitter;
		public static float TE_Duration;
		public static Color TE_ColorMultiplier;
		public static TempEmitterData TE_Data;
		public static IAnimated TE_Target;
		public static Vector3 TE_Position;
		public static float TE_ScaleMultiplier, TE_EmissionTimeMultiplier;

		/// <summary>
		/// Starts the worker and builds the four pools; the worker blocks on the ready handle, so
		/// the pools exist before any pass as long as Update is first called after this returns.
		/// </summary>
		public static void Initialize()
		{
			ThreadStart ProxyDelegate = new ThreadStart(ThreadedUpdate);
			UpdateThread = new Thread(ProxyDelegate);
            UpdateThread.Name = "ParticleCreator";
			UpdateThread.IsBackground = true;
			UpdateThread.Start();

			// The arguments are the capacity, a factory for new instances, a flag, and the type's
			// Initialize delegate; burst and surface orders also pass CheckValid.
			TempEmitters = new PooledLinkedListTS<TempEmitter>(MaxTempEmitters,
				delegate(){return new TempEmitter();}, true, TempEmitter.Initialize, null, null, null);
			BurstOrders = new PooledListTS<BurstOrder>(
				MaxBurstOrders, delegate() { return new BurstOrder(); }, true
				, BurstOrder.Initialize, BurstOrder.CheckValid, null, null);
			SurfaceBurstOrders = new PooledListTS<SurfaceBurstOrder>(
				MaxSurfaceBurstOrders, delegate() { return new SurfaceBurstOrder(); }, true
				, SurfaceBurstOrder.Initialize, BurstOrder.CheckValid, null, null);
			BurstPackages = new PooledListTS<BurstPackage>(
				MaxBurstPackages, delegate() { return new BurstPackage(); }, true
				, BurstPackage.Initialize, null, null, null);
		}

		/// <summary>
		/// Called once per game frame with the camera's view-projection matrix; it blocks while the
		/// previous pass is still running.
		/// </summary>
		public static void Update(Matrix viewProjection)
		{
			Frustrum.Matrix = viewProjection;

			_DoneHandle.WaitOne();//until the last set of updates is done, dont try updating
			// The buffer is committed here, between passes, on the game thread: MonoGame's OpenGL
			// device takes SetData from another thread only through the game thread, which this
			// wait would block. A commit happens only after every partition has been filled, so
			// the drawn data always comes from one complete round.
			if (ParticleBatch.CBuffer.AllPartitionsAdded())
				ParticleBatch.CBuffer.CommitChanges();
			_ReadyHandle.Set();//trigger the other thread
			//this is the main thread now.  the other one is spending its time doing updates
			//but will delay its next loop until this one returns here after one loop
		}

		/// <summary>
		/// Worker loop: each pass queues new orders, fires and discards every queued burst, moves
		/// pending emitters in, updates all emitters, then lets ParticleBatch do its threaded work
		/// before signaling that it is done.
		/// </summary>
		private static void ThreadedUpdate()
		{
			while (true)
			{
				//Needed so the game thread doesn't try and run the create thread when the create thread is still reading
				_ReadyHandle.WaitOne();

				// The whole pass holds ParticleBatch.OptionLock, so other code that takes this
				// lock waits until the pass ends.
				lock (ParticleBatch.OptionLock)
				{
					#region Especial Update
					// Runs each pool's pending logic first, so Count and the indexer below include
					// the orders queued since the last pass.
					BurstOrders.DoPendingActiveLogic();
					SurfaceBurstOrders.DoPendingActiveLogic();
					BurstPackages.DoPendingActiveLogic();
					#endregion

					#region Burst Package
					// Walks backward so RemoveAt(i) does not shift entries that have not been
					// visited; a package is dropped once its Update returns true.
					for (int i = BurstPackages.Count - 1; i >= 0; i--)
						if (BurstPackages[i].Update())
							BurstPackages.RemoveAt(i);
					#endregion

					#region Burst Orders
					// Each burst order fires once: it emits through the burst class chosen by its
					// type and is then returned to the pool in the same pass.
					for (int i = BurstOrders.Count - 1; i >= 0; i--)
					{
						BurstOrder bo = BurstOrders[i];
						// A type with no case emits nothing, but the order is still removed below.
						switch (bo.BurstData.Type)
						{
							case BurstType.Circle:
								CircleBurst.Burst(ref bo.Position, ref bo.Inertia, bo.BurstData
									, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Cycloid:
								CycloidBurst.Burst(ref bo.Position, ref bo.Inertia, bo.BurstData
									, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Polygon:
								PolygonBurst.Burst(ref bo.Position, ref bo.Inertia, bo.BurstData
									, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Sphere:
								SphereBurst.Burst(ref bo.Position, ref bo.Inertia,
									bo.BurstData, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier
									, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Line:
								LineBurst.Burst(ref bo.Position, ref bo.Inertia,
									bo.BurstData, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier
									, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Cylinder:
								CylinderBurst.Burst(ref bo.Position, ref bo.Inertia,
									bo.BurstData, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier
									, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.Cone:
								ConeBurst.Burst(ref bo.Position, ref bo.Inertia,
									bo.BurstData, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier
									, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
							case BurstType.RectPrism:
								RectPrismBurst.Burst(ref bo.Position, ref bo.Inertia,
									bo.BurstData, bo.ColorMultiplier, bo.ScaleMultiplier, bo.AmountMultiplier
									, bo.LifetimeMultiplier, bo.RotateToVelocityDirection); break;
						}
						// Removal comes after the burst because the burst reads the order's fields
						// by reference.
						BurstOrders.RemoveAt(i);
					}

					// Surface orders also fire once and are removed in the same pass; the speed
					// multiplier goes to SurfaceBurst only.
					for (int i = SurfaceBurstOrders.Count - 1; i >= 0; i--)
					{
						SurfaceBurstOrder sbo = SurfaceBurstOrders[i];
						SurfaceBurst.Burst(sbo.Surface, ref sbo.Inertia, sbo.BurstData, sbo.SpeedMultiplier, sbo.ColorMultiplier,
							sbo.ScaleMultiplier, sbo.AmountMultiplier, sbo.LifetimeMultiplier, sbo.RotateToVelocityDirection);
						SurfaceBurstOrders.RemoveAt(i);
					}
					#endregion

					#region Emitters and TempEmitters
					// Pending emitters are moved last-first, so a batch added in one frame ends up
					// in Emitters in reverse order.
					lock (PendingEmitters)
						for (int i = PendingEmitters.Count - 1; i >= 0; i--)
						{
							lock (Emitters)
								Emitters.Add(PendingEmitters[i]);
							PendingEmitters.RemoveAt(i);
						}

					// Nodes unpooled by AddStaticTempEmitter or AddAttachedTempEmitter since the
					// last pass join the list here, before the walk below.
					TempEmitters.DoPendingActiveLogic();

					// Emitters stays locked while it is updated, so RemoveEmitter from another
					// thread waits rather than change the list mid-loop.
					lock (Emitters)
						for (int i = Emitters.Count - 1; i >= 0; i--)
							Emitters[i].Update();
					// Walks the linked list by hand, not with foreach, because nodes are removed
					// during the walk.
					LinkedListNode<TempEmitter> node = TempEmitters.LinkedList.First, next;
					TempEmitter temp;
					while (node != null)
					{
						// Next is saved before the update because Remove(node) unlinks the node
						// and would clear its Next.
						next = node.Next;
						temp = node.Value;
						EmitterBoundingSphere.Center = temp.Emitter.Position;
						// A rough reach of the emitter's particles, for example VelocityMax 2,
						// SizeMax 1 and LifetimeMax 3 give (2 + 1 + 3) * 3 = 18.
						EmitterBoundingSphere.Radius = (temp.Emitter.VelocityMax + temp.Emitter.SizeMax + temp.Emitter.LifetimeMax) * temp.Emitter.LifetimeMax;
						// On-screen emitters get the full Update and off-screen ones
						// UpdateOffscreen; a return of 1 from either removes the emitter.
						if (Frustrum.Contains(EmitterBoundingSphere) != ContainmentType.Disjoint)
						{
							if (temp.Update() == 1)
								TempEmitters.Remove(node);
						}
						else if (temp.UpdateOffscreen() == 1)
							TempEmitters.Remove(node);
						node = next;
					} 
					#endregion

					// Runs after all particles of this pass are added, so ParticleBatch works on a
					// full round.
					ParticleBatch.ThreadedUpdate();
					// Signaled before the dispose check, so an Update or WaitForThreadToFinish
					// that is waiting is released even on the last pass.
					_DoneHandle.Set();

					if (IsDisposed)
						break;
				}
			}
		}

		#region Add Temp Emitters
		/// <summary>
		/// Queues a temporary emitter at a fixed world position and returns the new object;
		/// TE_Target is set to null to keep a target left from an earlier attached call out of this
		/// one.
		/// </summary>
		public static TempEmitter AddStaticTempEmitter(Emitter emitter, float duration, TempEmitterData data
			, Color colorMultiplier, ref Vector3 position, float scaleMultiplier = 1f, float emissionTimeMultiplier = 1f)
		{
			// Additive emitters have their color multiplier scaled by the sprite light intensity
			// before it is stored.
			if (emitter.BlendType == BlendType.Additive)
				DrawUtil.MultiplyColorIntensity(ref colorMultiplier, SatelliteManager.SpriteLightIntensityValue);

			TE_Emitter = emitter;
			TE_Duration = duration;
			TE_ColorMultiplier = colorMultiplier;
			TE_Data = data;
			TE_Target = null;
			TE_Position = position;
			TE_ScaleMultiplier = scaleMultiplier;
			TE_EmissionTimeMultiplier = emissionTimeMultiplier;
			// Returns the value of the unpooled linked-list node; the worker adds it to the active
			// list at its next pass.
			return TempEmitters.Unpool().Value;
		}
		/// <summary>
		/// Two-dimensional overloads map (x, y) onto the ground plane as (x, 0, y), so (3, 5)
		/// becomes (3, 0, 5).
		/// </summary>
		public static TempEmitter AddStaticTempEmitter(Emitter emitter, float duration, TempEmitterData data
			, Color colorMultiplier, Vector2 position, float scaleMultiplier = 1f, float emissionTimeMultiplier = 1f)
		{
			return AddStaticTempEmitter(emitter, duration, data, colorMultiplier, ref position, scaleMultiplier, emissionTimeMultiplier);
		}
		public static TempEmitter AddStaticTempEmitter(Emitter emitter, float duration, TempEmitterData data
			, Color colorMultiplier, ref Vector2 position, float scaleMultiplier = 1f, float emissionTimeMultiplier = 1f)
		{
			Vector3 p = new Vector3(position.X, 0f, position.Y);
			return AddStaticTempEmitter(emitter, duration, data, colorMultiplier, ref p, scaleMultiplier, emissionTimeMultiplier);
		}

		/// <summary>
		/// Queues a temporary emitter that follows target; TE_Position is not written here and
		/// keeps whatever the last static call left there.
		/// </summary>
		public static TempEmitter AddAttachedTempEmitter(Emitter emitter, float duration, TempEmitterData data
			, Color colorMultiplier, IAnimated target, float scaleMultiplier = 1f, float emissionTimeMultiplier = 1f)
		{
			if (emitter.BlendType == BlendType.Additive)
				DrawUtil.MultiplyColorIntensity(ref colorMultiplier, SatelliteManager.SpriteLightIntensityValue);

			TE_Emitter = emitter;
			TE_Duration = duration;
			TE_ColorMultiplier = colorMultiplier;
			TE_Data = data;
			TE_Target = target;
			TE_ScaleMultiplier = scaleMultiplier;
			TE_EmissionTimeMultiplier = emissionTimeMultiplier;
			return TempEmitters.Unpool().Value;
		}
		#endregion

		#region Add Emitter
		/// <summary>
		/// Only queues the emitter; it is updated from the worker's next pass on.
		/// </summary>
		public static void AddEmitter(Emitter emitter)
		{
			lock (PendingEmitters)
				PendingEmitters.Add(emitter);
		}
		/// <summary>
		/// Removes the emitter from both the pending and the active list, each under its own lock,
		/// so the call works before and after the worker has moved it.
		/// </summary>
		public static void RemoveEmitter(Emitter emitter)
		{
			lock (PendingEmitters)
				if (PendingEmitters.Contains(emitter))
					PendingEmitters.Remove(emitter);
			lock (Emitters)
				if (Emitters.Contains(emitter))
					Emitters.Remove(emitter);
		}
		#endregion

		#region Burst
		/// <summary>
		/// Core burst call that every other position-based Burst overload ends in; it records one
		/// order that the worker fires at its next pass.
		/// </summary>
		public static void Burst(ref Vector3 position, ref Vector3 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			if (burstData.BlendType == BlendType.Additive)
				DrawUtil.MultiplyColorIntensity(ref colorMultiplier, SatelliteManager.SpriteLightIntensityValue);

			BO_Position = position;
			BO_Inertia = inertia;
			BO_BurstData = burstData;
			BO_ColorMultiplier = colorMultiplier;
			BO_ScaleMultiplier = scaleMulitplier;
			BO_LifetimeMultiplier = lifetimeMultiplier;
			BO_RotateToVelocityDirection = rotateToVelocityDirection;
			// The caller's amount is scaled by the global ParticleBatch.BurstAmountMultiplier, so
			// 2 with a global 0.5 gives 1.
			BO_AmountMultiplier = amountMultiplier * ParticleBatch.BurstAmountMultiplier;
			BO_ForceValid = forceValid;
			// The unpooled order is not returned; callers cannot reach it afterward.
			BurstOrders.Unpool();
		}

		//if you need to do a ton of burst orders for a single emitter like satellite explosions, look at surface burst

		public static void Burst(Vector2 position, Vector2 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Vector3 inert = new Vector3(inertia.X, 0f, inertia.Y);
			Burst(ref pos, ref inert, burstData, colorMultiplier,
				scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		/// <summary>
		/// The overloads below convert two-dimensional positions or inertia to (x, 0, y) and pass
		/// on every other argument unchanged.
		/// </summary>
		public static void Burst(Vector2 position, Vector3 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Burst(ref pos, ref inertia, burstData, colorMultiplier,
				scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		/// <summary>
		/// Value overload that passes its own copies by reference, so the core method never changes
		/// the caller's vectors.
		/// </summary>
		public static void Burst(Vector3 position, Vector3 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Burst(ref position, ref inertia, burstData, colorMultiplier,
				scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		/// <summary>
		/// Array overloads queue one order per BurstData entry, all with the same position, inertia
		/// and multipliers; an empty array queues nothing.
		/// </summary>
		public static void Burst(Vector2 position, Vector2 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Vector3 inert = new Vector3(inertia.X, 0f, inertia.Y);
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref pos, ref inert, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(Vector2 position, Vector3 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref pos, ref inertia, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(Vector3 position, Vector3 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref position, ref inertia, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		/// <summary>
		/// Reference overloads still copy two-dimensional input into new vectors before passing it
		/// on.
		/// </summary>
		public static void Burst(ref Vector2 position, ref Vector2 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Vector3 inert = new Vector3(inertia.X, 0f, inertia.Y);
			Burst(ref pos, ref inert, burstData, colorMultiplier,
				scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(ref Vector2 position, ref Vector3 inertia,
			BurstData burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Burst(ref pos, ref inertia, burstData, colorMultiplier,
				scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(ref Vector2 position, ref Vector2 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			Vector3 inert = new Vector3(inertia.X, 0f, inertia.Y);
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref pos, ref inert, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(ref Vector2 position, ref Vector3 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			Vector3 pos = new Vector3(position.X, 0f, position.Y);
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref pos, ref inertia, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}

		public static void Burst(ref Vector3 position, ref Vector3 inertia,
			BurstData[] burstData, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			for (int i = 0; i < burstData.Length; i++)
				Burst(ref position, ref inertia, burstData[i], colorMultiplier,
					scaleMulitplier, lifetimeMultiplier, rotateToVelocityDirection, amountMultiplier, forceValid);
		}
		#endregion

		#region Surface Burst
		/// <summary>
		/// Queues one surface burst per BurstData entry against an animated surface; arguments
		/// common to all entries are written once before the loop.
		/// </summary>
		public static void Burst(IAnimated surface, Vector3 inertia, BurstData[] burstData,
			float speedMultiplier, Color colorMultiplier,
			float scaleMulitplier = 1f, float lifetimeMultiplier = 1f, int rotateToVelocityDirection = 0, float amountMultiplier = 1f, bool forceValid = false)
		{
			SBO_Surface = surface;
			SBO_SpeedMultiplier = speedMultiplier;
			BO_Inertia = inertia;
			BO_ScaleMultiplier = scaleMulitplier;
			BO_LifetimeMultiplier = lifetimeMultiplier;
			BO_RotateToVelocityDirection = rotateToVelocityDirection;
			BO_AmountMultiplier = amountMultiplier * ParticleBatch.BurstAmountMultiplier;
			BO_ForceValid = forceValid;
			// Each entry gets its own unpooled order, so an array of n entries queues n surface
			// orders.
			for (int i = 0; i < burstData.Length; i++)
			{
				BO_BurstData = burstData[i];
				// The color is reset from the parameter each time because MultiplyColorIntensity
				// scales the field in place; without this, a second additive entry would be scaled
				// twice.
				BO_ColorMultiplier = colorMultiplier;
				if (burstData[i].BlendType == BlendType.Additive)
					DrawUtil.MultiplyColorIntensity(ref BO_ColorMultiplier, SatelliteManager.SpriteLightIntensityValue);
				SurfaceBurstOrders.Unpool();
			}
		}
		#endregion

		#region Burst Package
		/// <summary>
		/// Queues a burst package on the target for the given duration; the worker drops it when
		/// its Update returns true.
		/// </summary>
		public static void AddBurstPackage(IAnimated target, BurstPackage pack, float duration, float scaleMultiplier = 1f, float burstAmountMultiplier = 1f)
		{
			BP_Target = target;
			BP_Duration = duration;
			BP_Package = pack;
			BP_ScaleMultiplier = scaleMultiplier;
			BP_BurstAmountMultiplier = burstAmountMultiplier;
			BurstPackages.Unpool();
		}
		#endregion

		#region Create Particles
		/// <summary>
		/// Builds one particle from random values between BurstData's minimums and maximums and
		/// adds it to ParticleBatch, using the shared VertexData.
		/// </summary>
		public static void CreateParticle(ref Vector3 position, ref Vector3 velocityDirection, ref Vector3 inertia
			, BurstData burstData, float scaleMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
		{
			// For example, SpeedMin 2, SpeedMax 4, a random 0.5 and scale 2 give (2 + (4 - 2) *
			// 0.5) * 2 = 6.
			Speed = MathHelper.Lerp(burstData.SpeedMin, burstData.SpeedMax, (float)Rand.NextDouble()) * scaleMultiplier;

			// Inertia is scaled by the burst's inertia factor and by the scale, so inertia X of 1
			// with factor 0.5 and scale 2 adds 1 to X.
			float inertiaMultiplier = burstData.InertiaMultiplier * scaleMultiplier;

			VertexData.InitPosition = position;
			VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;

			VertexData.InitVelocity.X = Speed * velocityDirection.X + inertia.X * inertiaMultiplier;
			// The vertical part takes a random Y speed instead of inertia.Y, so the caller's
			// vertical inertia is ignored.
			VertexData.InitVelocity.Y = Speed * velocityDirection.Y + MathHelper.Lerp(burstData.YSpeedMin, burstData.YSpeedMax, (float)Rand.NextDouble()) * scaleMultiplier;
			VertexData.InitVelocity.Z = Speed * velocityDirection.Z + inertia.Z * inertiaMultiplier;
			VertexData.EndVelocityRatio = burstData.EndVelocityRatio;

			if (rotateToVelocityDirection == 0)
			{
				VertexData.InitRotation = MathHelper.Lerp(-burstData.RotationDelta, burstData.RotationDelta, (float)Rand.NextDouble());
				VertexData.RotateVelocity = MathHelper.Lerp(burstData.RotationVelocityMin, burstData.RotationVelocityMax, (float)Rand.NextDouble());
			}
			else
			{
				// When rotateToVelocityDirection is not 0, the particle faces its horizontal
				// velocity, for example X 7 and Z 1 give atan2(1, 7), about 0.14 radians, and it
				// does not spin.
				VertexData.InitRotation = (float)Math.Atan2(VertexData.InitVelocity.Z, VertexData.InitVelocity.X);
				VertexData.RotateVelocity = 0f;
			}
			VertexData.EndRotationVelocityRatio = burstData.EndRotationVelocityRatio;

			// Lifetime is clamped at MathUtil.Epsilon, so a zero or negative result from the range
			// or the multiplier still leaves a positive lifetime.
			VertexData.Lifetime = MathHelper.Max(MathUtil.Epsilon, MathHelper.Lerp(burstData.LifetimeMin, burstData.LifetimeMax, (float)Rand.NextDouble()) * lifetimeMultiplier);

			VertexData.InitScale = MathHelper.Lerp(burstData.InitScaleMin, burstData.InitScaleMax, (float)Rand.NextDouble()) * scaleMultiplier;
			VertexData.FinalScale = MathHelper.Lerp(burstData.FinalScaleMin, burstData.FinalScaleMax, (float)Rand.NextDouble()) * scaleMultiplier;

			// Tints come from the static color ranges, not from burstData.
			VertexData.InitTint = Color.Lerp(InitColorMin, InitColorMax, (float)Rand.NextDouble());
			VertexData.FinalTint = Color.Lerp(FinalColorMin, FinalColorMax, (float)Rand.NextDouble());

			VertexData.FadeInPower = MathHelper.Lerp(burstData.FadeInPowerMin, burstData.FadeInPowerMax, (float)Rand.NextDouble());

			// The particle is filed under the burst's animation and blend type.
			ParticleBatch.AddParticle(burstData.Animation, ref VertexData, burstData.BlendType);
		}
		#endregion

		/// <summary>
		/// Only sets the flag; the worker stops at the end of the next pass, which still needs an
		/// Update to start.
		/// </summary>
		public static void Dispose()
		{
			IsDisposed = true;
		}

		/// <summary>
		/// Takes the done handle to wait out a pass and sets it again right away, so the next
		/// Update does not block.
		/// </summary>
		public static void WaitForThreadToFinish()
		{
			// Waits until any pass in progress has finished. The done handle is then set again so
			// the next Update does not block.
			_DoneHandle.WaitOne();
			_DoneHandle.Set();
		}

		/// <summary>
		/// Clears every queue and ParticleBatch while the worker is parked waiting on the ready
		/// handle; orders that have not yet fired are dropped.
		/// </summary>
		public static void Unload()
		{
			// Waiting first keeps the clears from running while a pass is walking the same lists.
			WaitForThreadToFinish();
			BurstOrders.Clear();
			SurfaceBurstOrders.Clear();
			BurstPackages.Clear();
			PendingEmitters.Clear();
			Emitters.Clear();
			TempEmitters.Clear();
			ParticleBatch.Unload();
		}
	}
}
