/*
 * Runs area abilities whose effect is a persistent cone, and keeps the cone, its looping sound and
 * the hit lists in step. A local activation clears the hit lists, restarts the cone, starts the
 * sound and advances the cone once. It then filters the hits through HitFilter and finishes with
 * the base activation. Each later local tick repeats the clear, update and hit sequence and also
 * writes a tick hit packet. Remote copies only restart and advance the cone, and take their hits
 * from activation packets. Dispose deactivates the cone and removes it from
 * ConeManager.PersistentCones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public abstract class ConeAbility : Ability
    {
        /// <summary>
        /// The public constructor stores the passed cone as it is. The protected constructor stores
        /// a clone bound to this ability and adds it to ConeManager.PersistentCones, which Dispose
        /// later removes it from.
        /// </summary>
        public PersistentCone Cone;
        /// <summary>
        /// Set each time DoSoundActivationLogic plays the cue, cleared in Dispose, and handed to
        /// the new cone's sound node in SpecialCaseTransferLogic.
        /// </summary>
        public SmartCue3D ConeSound;
        /// <summary>
        /// An empty name means the cone has no sound: no SoundNode is created and
        /// DoSoundActivationLogic plays nothing.
        /// </summary>
        protected string ConeSoundCueName;

        /// <summary>
        /// Takes the owner and a hit entity; when it returns true, FilterHits drops that entity
        /// from both hit lists. CopyFromBlueprint copies it by reference.
        /// </summary>
        public DoubleInstanceBool<Entity, Entity> HitFilter;

        #region Constructors
        public ConeAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            string coneSoundCueName, PersistentCone cone)
            : base(name, type, alignment, cooldown,  energyCost, heatCost, shieldCost, hullCost,
            maxPayload)
        {
            Cone = cone;
            ConeSoundCueName = coneSoundCueName;

            IsConeAbility = true;
            IsAEAbility = true;
        }

        protected ConeAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, string coneSoundCueName, PersistentCone cone, ushort id)
            : base(name, type, alignment, cooldown,  energyCost, heatCost, shieldCost, hullCost,
            maxPayload, globalCooldown, id)
        {
            // Cloning gives each ability instance its own cone state, so one instance's activation
            // timing and position do not leak into another that came from the same template.
            Cone = cone.CloneAndAssignAbility(this);
            ConeManager.PersistentCones.Add(Cone);
            ConeSoundCueName = coneSoundCueName;
            // This checks the same empty-name condition as DoSoundActivationLogic, so a cue is
            // only played on a cone that was given a SoundNode here.
            if (ConeSoundCueName != "")
            {
                Cone.SoundNode = new PositionNode(Vector3.Zero);
            }
        }
        #endregion

        #region Update
        public override bool UniqueCanActivate()
        {
            // A live cone blocks reactivation. The error message's progress function returns the
            // elapsed fraction of the cone lifetime: activated at 10 s with a 4 s lifetime, at 11
            // s it reports 0.25.
            if (Cone.IsActive == 1)
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityOnCooldown, () =>
                    {
                        return (ClientManager.TotalElapsedGameTimeSeconds - Cone.ActivationTime) / Cone.Lifetime;
                    }, 0);
                }
                return false;
            }
            else
            {
                return base.UniqueCanActivate();
            }
        }

        public override void Activate()
        {
            // Clearing first keeps hits from the previous activation out of this one.
            ClearHitLists();

            // Deactivating before activating restarts a cone that may still be running.
            Cone.Deactivate();
            Cone.Activate();
            DoSoundActivationLogic();

            // The cone is advanced before DoLocalHitLogic, so FilterHits works on the hit lists as
            // they stand after this update.
            Cone.Update();
            DoLocalHitLogic();

            base.Activate();
        }

        /// <summary>
        /// Unlike Activate, this does no hit logic; the remote side reads hits through
        /// ReadActivationPacket.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            Cone.Deactivate();
            Cone.Activate();
            DoSoundActivationLogic();

            Cone.UpdateRemote();
        }

        public override void DoLocalHitLogic()
        {
            // Filtering runs before base.DoLocalHitLogic, so excluded entities never reach the
            // base hit processing.
            FilterHits();

            base.DoLocalHitLogic();
        }

        private void FilterHits()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            if (HitFilter != null)
            {
                // Walking backwards lets RemoveAt run without shifting entries not yet visited.
                // With [A,B,C], removing C at index 2 leaves A and B at their indices.
                for (int i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--)
                {
                    if (HitFilter(owner, ClientManager.EByID[HitEnemyEntityUIDs[i]]))
                    {
                        HitEnemyEntityUIDs.RemoveAt(i);
                    }
                }

                for (int i = HitFriendlyEntityUIDs.Count - 1; i >= 0; i--)
                {
                    if (HitFilter(owner, ClientManager.EByID[HitFriendlyEntityUIDs[i]]))
                    {
                        HitFriendlyEntityUIDs.RemoveAt(i);
                    }
                }
            }
        }

        public void DoSoundActivationLogic()
        {
            if (ConeSoundCueName != "")
            {
                ConeSound = AudioManager.PlaySmartSound3D(SBType.Loop, ConeSoundCueName, Cone.SoundNode, 1);
            }
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Each tick uses the same clear, update and hit order as Activate, then sends the
            // filtered hits in a tick packet.
            ClearHitLists();

            Cone.Update();
            DoLocalHitLogic();
            WriteTickHitPacket();

            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            Cone.UpdateRemote();

            base.UpdateRemoteAbilityLogic();
        }
        #endregion

        #region Networking
        /// <summary>
        /// The activation packet carries the hit lists gathered by Activate; ReadActivationPacket
        /// reads them back on the receiving side.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }
        #endregion

        #region Misc
        public override void CopyFromBlueprint(Ability blueprint)
        {
            // The base fields are copied first; only HitFilter is specific to cones.
            base.CopyFromBlueprint(blueprint);

            ConeAbility ca = blueprint as ConeAbility;

            HitFilter = ca.HitFilter;
        }

        /// <summary>
        /// Returns 0 when there is no target, or when the target is immovable and the cone cannot
        /// hit immovable objects. Otherwise the chance falls with the distance from the target to
        /// the nearest point of the cone.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID == 0)
            {
                return 0;
            }
            Entity target = ClientManager.EByID[ai.TargetUID];

            //If the ability does not hit immovable objects, don't activate if the target is immovable.
            if (!Cone.CanHitImmovable && target.IsImmovable)
            {
                return 0;
            }

            Vector2 closestPoint = MathUtil.FindPointOnConeClosestToPoint(ai.Position2D, ai.SimulationState.FaceDirection, Cone.Length, Cone.ConeAngle,
                ai.TargetPosition);
            Vector2 offset;
            offset.X = target.Position2D.X - closestPoint.X;
            offset.Y = target.Position2D.Y - closestPoint.Y;
            float distance = (float)Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y);
            // With distance 5, radius 10, OneMinusPiloting 0 and Piloting 1: 5/10 = 0.5, 0.5³ =
            // 0.125, and 1 − 0.125 = 0.875. Math.Max keeps far targets at 0 rather than negative.
            float percentChance = Math.Max(0, 1 - (float)Math.Pow(distance /
                (target.BoundingSphere.Radius * (1f + ai.OneMinusPiloting * 5)), ai.Piloting * 3));
            percentChance *= ai.ManueverResponseMultiplier();
            // The random factor is NextDouble raised to OneMinusPiloting. An exponent of 0 gives
            // exactly 1, and larger exponents pull the factor toward 0.
            percentChance *= (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting);
            return percentChance;
        }

        /// <summary>
        /// When the original cone is still live, the new cone is activated with the same timing,
        /// position and direction so it carries on. The running sound is moved to the new cone's
        /// sound node instead of being restarted.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            ConeAbility ca = originalAbility as ConeAbility;
            if (ca.Cone.IsActive == 1)
            {
                Cone.Activate();
                Cone.ActivationTime = ca.Cone.ActivationTime;
                Cone.CreationTime = ca.Cone.CreationTime;
                Cone.Position = ca.Cone.Position;
                Cone.Direction = ca.Cone.Direction;
                if (ca.ConeSound != null)
                {
                    ca.ConeSound.Owner = Cone.SoundNode;
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Deactivates the cone, resets its IsDeactivating flag, then removes it from
        /// ConeManager.PersistentCones.
        /// </summary>
        public override void Dispose()
        {
            Cone.Deactivate();
            Cone.IsDeactivating = 0;

            ConeManager.PersistentCones.Remove(Cone);
            ConeSound = null;
        }
        #endregion
    }
}
