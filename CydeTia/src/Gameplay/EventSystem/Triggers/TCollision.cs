/*
 * Mission trigger that tracks entity collisions with obstacles. It listens to the collision event
 * between Initialize and Dispose and counts only colliders accepted by Colliders. When the
 * obstacle has a target entity, that entity must also pass CollideWith. Progress is the largest of
 * three fractions: count against CountRequired, damage against DamageRequired and a met impulse
 * threshold. Saving keeps the count and damage, and reading rebuilds Progress from them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Audio;
using CydeTia.Gameplay.Factions;
using CydeTia.Interfaces;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using System.IO;
using CydeTia.Gameplay.WaypointSystem;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TCollision : EventTrigger
    {
        public ETargets Colliders;
        public ETargets CollideWith;
		public ushort CountRequired;
		private ushort CurrentCount;
        public float DamageRequired;
        private float CurrentDamage;
        public float ImpulseThreshold;
		/// <summary>
		/// 1 when the latest counted collision reached ImpulseThreshold, else 0.
		/// </summary>
		private byte ImpulseThresholdMet;

        public TCollision(ETargets colliders, ETargets collideWith = null, ushort countRequired = 1, float damageRequired = 0, float impulseThreshold = 0)
        {
            Colliders = colliders;
            CollideWith = collideWith;
            CountRequired = countRequired;
            DamageRequired = damageRequired;
			ImpulseThreshold = impulseThreshold;
		}

        public override void Initialize()
        {
            CurrentCount = 0;
            CurrentDamage = 0;
			EventManager.OnEntityCollision += OnEntityCollision;
			base.Initialize();
		}

		public override void Dispose()
		{
			EventManager.OnEntityCollision -= OnEntityCollision;
			base.Dispose();
		}

		public override void Reset()
		{
			CurrentCount = 0;
			CurrentDamage = 0;
			base.Reset();
		}

        public void OnEntityCollision(Entity e, Obstacle o, float impulse, float damage)
        {
            if (Colliders.CheckValid(e, false))
            {
                // Obstacles with no target, or a target UID of 0, skip the CollideWith check and
                // still count.
                if (CollideWith != null && o.Target != null && o.Target.GetUID() != 0 && !CollideWith.CheckValid(ClientManager.EByID[o.Target.GetUID()], false))
                {
                    return;
                }
                CurrentCount++;
                CurrentDamage += damage;
                // Set from the latest counted collision alone, so a weaker hit clears it again.
                ImpulseThresholdMet = impulse >= ImpulseThreshold ? (byte)1 : (byte)0;
				SetProgress();
            }
        }

		/// <summary>
		/// Each enabled measure can only raise Progress. Example: CountRequired 4 with 1 hit gives
		/// 0.25, and DamageRequired 100 with 60 damage lifts it to 0.6.
		/// </summary>
		private void SetProgress()
		{
			if (CountRequired != 0)
            	Progress = (float)CurrentCount / (float)CountRequired;
            if (DamageRequired != 0)
                Progress = Math.Max(Progress, CurrentDamage / DamageRequired);
			if (ImpulseThreshold > 0)
				Progress = Math.Max(Progress, (float)ImpulseThresholdMet);
		}

		public override void WriteProgress(BinaryWriter writer)
		{
			writer.Write(CurrentCount);
			// Damage is stored as a half-precision float, so large or very precise values lose
			// accuracy.
			writer.WriteAsHalfSingle(CurrentDamage);
		}

		public override void ReadProgress(BinaryReader reader)
		{
			CurrentCount = reader.ReadUInt16();
			CurrentDamage = reader.ReadHalfSingle();
			SetProgress();
		}

		public override EventTrigger Clone()
		{
			return new TCollision(Colliders, CollideWith, CountRequired, DamageRequired, ImpulseThreshold);
		}

		public override string ToString()
		{
			return "[TCollision] - Colliders: " + ETargets.ToString(Colliders) + ", CollideWith: " + ETargets.ToString(CollideWith) + ", CountRequired: " + CountRequired 
				+ ", DamageRequired: " + DamageRequired + ", ImpulseThreshold: " + ImpulseThreshold + ", Progress: " + Progress;
		}
    }
}
