/*
 * Deploys a buoy behind the owner that tethers enemies within 700 units and in line of sight, and
 * snaps any tether whose enemy gets more than 1000 units away, dealing damage and a snare.
 * UniqueCanActivate gathers the targets. Activate spawns the buoy, and OnEnemyHit adds one line
 * and one looping sound per target, keyed by enemy UID. CommonUpdate runs on both local and remote
 * updates: it recolours lines by distance, lets the owner's client trigger and broadcast snaps,
 * prunes dead lines, and kills the local buoy once no lines remain.
 */
namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Abilities;
    using CydeTia.Gameplay.Buffs;
    using CydeTia.Gameplay.Buffs.BaseTypes;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Gameplay.Factions;
    using CydeTia.Gameplay.Items;
    using CydeTia.Gameplay.Obstacles;
    using CydeTia.GUI;
    using CydeTia.Graphics.ThreeDimensional;
    using CydeTia.Graphics.ThreeDimensional.LineSystem;
    using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Util;
    using Microsoft.Xna.Framework;

    public class DeployLaserSnapBuoy : DeployAbility
    {
        /// <summary>
        /// An enemy must be inside this radius of the spawn point when the ability activates to be
        /// tethered.
        /// </summary>
        public const float TetherRadius = 700f;
        /// <summary>
        /// A tether snaps once its enemy's planar distance from the buoy exceeds this.
        /// </summary>
        public const float SnapRadius = 1000f;

        public static float TetherRadiusReciprocal = 1f / TetherRadius;
        /// <summary>
        /// Written as a literal equal to 1 / SnapRadius; CommonUpdate multiplies distance by it to
        /// get progress toward a snap.
        /// </summary>
        public static float SnapRadiusReciprocal = 0.001f;

        /// <summary>
        /// Colour and width at distance zero; CommonUpdate blends toward DangerColor and
        /// DangerWidth as distance nears SnapRadius. SafeWidth is also the width used for the
        /// line-of-sight filter.
        /// </summary>
        public static Color SafeColor = new Color(80, 255, 80, 120);
        public static Color DangerColor = new Color(255, 80, 80, 255);
        public static float SafeWidth = 7f;
        public static float DangerWidth = 0f;
        /// <summary>
        /// Keyed by tethered enemy UID; ActiveSounds uses the same keys, and entries are added and
        /// removed in pairs.
        /// </summary>
        public Dictionary<ushort, Line> ActiveLines;
        public Dictionary<ushort, SmartCue3D> ActiveSounds;
        /// <summary>
        /// Scratch list that collects dead keys each update, because the dictionaries cannot be
        /// changed while they are being enumerated.
        /// </summary>
        public List<ushort> LinesToRemove;

        public float Damage;
        public float SnareDuration;
        
        public ushort BuoyUID;
        public float Duration;
        /// <summary>
        /// UID of the enemy whose tether is snapping; it is set before DoSnapLogic runs and is the
        /// only content of the update packet.
        /// </summary>
        private ushort SnapUID;

        /// <summary>
        /// Leaves ActiveLines, ActiveSounds and the event subscription unset; only the private
        /// constructor, which Clone uses, creates them.
        /// </summary>
        public DeployLaserSnapBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, float priority, byte maxActive, float tetherDuration, float damage, float snareDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, priority, 0.5f)
        {
            this.Duration = tetherDuration;
            this.Damage = damage;
            this.SnareDuration = snareDuration;
        }

        private DeployLaserSnapBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, float priority, byte maxActive, float tetherDuration, float damage, float snareDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, priority, 0.5f)
        {
            this.Duration = tetherDuration;
            this.ActiveLines = new Dictionary<ushort, Line>();
            this.ActiveSounds = new Dictionary<ushort, SmartCue3D>();
            this.LinesToRemove = new List<ushort>();
            this.Damage = damage;
            this.SnareDuration = snareDuration;

            EventManager.OnAbilityActivation += OnAbilityActivate;
            // Spawn clearance comes from the buoy hull's scale and is added to the owner's radius
            // in UniqueCanActivate.
            this.SpawnRadius = CydeTia.Graphics.ThreeDimensional.Models.HullManager.T_Vortop.Scale; 
        }

        public override bool UniqueCanActivate()
        {
            // Places the spawn point behind the owner, opposite its facing, at its bounding radius
            // plus SpawnRadius. It is recomputed on every attempt, before the base check.
            this.SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);

            if (base.UniqueCanActivate())
            {
                // Only one set of tethers can exist at a time. The error's progress callback
                // reports elapsed time over Duration, e.g. 3 s into a 10 s tether gives 0.3.
                if (this.ActiveLines.Count > 0)
                {
                    if (CanAddErrorMessage())
                    {
                        AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () =>
                        {
                            return (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) / Duration;
                        }, 0f);
                    }
                    return false;
                }
                else
                {
                    
                    ClearHitLists();
                    ActivationPosition = ClientManager.EByID[OwnerUID].Position2D + SpawnOffset;
                    Entity user = ClientManager.EByID[OwnerUID];

                    // Candidates are enemies within TetherRadius of the spawn point. They are
                    // narrowed to those with a clear laser line of sight and stripped of
                    // world-object hits; if none are left, an error is shown and false is
                    // returned.
                    ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, TetherRadius);
                    FilterHitsByLOS(HitEnemyEntityUIDs, user.Faction.Type, ActivationPosition, SafeWidth, ObstructType.Laser);
                    FilterOutWObjectHits(HitEnemyEntityUIDs);

                    if (HitEnemyEntityUIDs.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        if (CanAddErrorMessage())
                        {
                            AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0f);
                        }
                    }
                }
            }

            return false;
        }

        public override void Activate()
        {
            // The shared AI dummy gets a cloned buoy hull before it is deployed, and the first
            // recently deployed UID becomes BuoyUID.
            AIShip aiDummy = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
            aiDummy.SetHull(CydeTia.Graphics.ThreeDimensional.Models.HullManager.T_Vortop.Clone());

            this.DeployAI(aiDummy, false);
            this.BuoyUID = RecentlyDeployedUIDs[0];
            // BuoyUID must be set by this point, because OnEnemyHit attaches each tether line to
            // the entity with that UID.
            this.DoLocalHitLogic();

            base.Activate();
            this.ClearHitLists();

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_Shield, -1);
        }
        
        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // The timed buffs last Duration less the estimated latency, the same span each tether
            // line gets in OnEnemyHit. The mass and visual buffs are given float.MaxValue, so they
            // have no practical time limit.
            BuffManager.F_HardNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, Duration - this.EstimatedLatency);
            BuffManager.Doom.Apply(shipToBuff.UID, shipToBuff.UID, Duration - this.EstimatedLatency);
            BuffManager.S_MultiplyMass4.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
            BuffManager.V_LaserSnapBuoy.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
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

        /// <summary>
        /// Runs on every client so tethers animate alike everywhere; only the client where the
        /// owner is local decides when a tether snaps.
        /// </summary>
        private void CommonUpdate()
        {
            Entity buoy = null;
            if (this.DeployedAI.Count > 0)
            {
                Vector2 disp;
                Entity enemy;
                float dist;
                float dist_ratio;
                buoy = ClientManager.EByID[this.BuoyUID];


                foreach (ushort lineEntityID in ActiveLines.Keys)
                {
                    // A tethered enemy that no longer exists has its line deactivated, and the
                    // distance work for it is skipped.
                    if (!ClientManager.EByID.Keys.Contains(lineEntityID))
                    {
                        ActiveLines[lineEntityID].Deactivate();
                        continue;
                    }
                    enemy = ClientManager.EByID[lineEntityID];
                    // Distance uses the X and Z components of the 3D positions as a 2D vector.
                    disp.X = enemy.SimulationState.Position.X - buoy.SimulationState.Position.X;
                    disp.Y = enemy.SimulationState.Position.Z - buoy.SimulationState.Position.Z;
                    dist = (float)Math.Sqrt(disp.X * disp.X + disp.Y * disp.Y);
                    // dist_ratio is distance over SnapRadius. An enemy 500 units out gives 0.5:
                    // the tint sits halfway between SafeColor and DangerColor, the width is 3.5
                    // and the loop's power ratio is 0.5.
                    dist_ratio = dist * SnapRadiusReciprocal;
                    ActiveLines[lineEntityID].Vertex.Tint = Color.Lerp(SafeColor, DangerColor, dist_ratio);
                    ActiveLines[lineEntityID].Width = MathHelper.Lerp(SafeWidth, DangerWidth, dist_ratio);
                    ActiveSounds[lineEntityID].SetPowerRatio(dist_ratio);

                    // The owner's client applies the snap at once and then broadcasts SnapUID, and
                    // remote clients replay the same snap in ReadUpdatePacket.
                    if (ClientManager.EByID[OwnerUID].IsLocal == 1)
                    {
                        if (dist > SnapRadius)
                        {
                            SnapUID = lineEntityID;
                            this.DoSnapLogic();
                            this.WriteUpdatePacket();
                        }
                    }
                }
            }

            // Lines whose Live flag is 0 are collected here, then their sounds are stopped and
            // both dictionary entries removed.
            foreach (ushort lineEntityID in ActiveLines.Keys)
            {
                if (ActiveLines[lineEntityID].Live == 0)
                {
                    LinesToRemove.Add(lineEntityID);
                }
            }
            
            // Iterating backwards lets RemoveAt empty the scratch list as it goes.
            for (int i = LinesToRemove.Count - 1; i >= 0; i--)
            {
                ActiveSounds[LinesToRemove[i]].Stop();
                ActiveSounds.Remove(LinesToRemove[i]);
                ActiveLines.Remove(LinesToRemove[i]);
                LinesToRemove.RemoveAt(i);
            }
            // buoy stays null when nothing is deployed, which skips this step; a local buoy with
            // no tethers left is killed.
            if (buoy != null && buoy.IsLocal == 1 && ActiveLines.Count == 0)
            {
                buoy.Kill();
            }
        }

        /// <summary>
        /// Plays the attach sound, then adds a line from the buoy to the enemy carrying the
        /// V_LaserSnap debuff, plus a looping sound, both lasting Duration less latency. An enemy
        /// that is already tethered gets only the attach sound.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            AudioManager.PlaySound3D(SBType.Ability, "laserTetherAttach", ClientManager.EByID[entityUID].Position2D);
            float lineDuration = Duration - this.EstimatedLatency;

            if (!ActiveLines.ContainsKey(entityUID))
            {
                ActiveLines.Add(entityUID, LineBatch.AddAttachedLine(ClientManager.EByID[BuoyUID], 
                BuffManager.V_LaserSnap.Apply(BuoyUID, entityUID, lineDuration), 6f, lineDuration, Color.White, LineDataManager.LaserSnap));
                ActiveSounds.Add(entityUID, AudioManager.PlaySmartSound3D(SBType.Loop, "laserTetherLoop", ClientManager.EByID[entityUID]));
            }
        }

        /// <summary>
        /// Called by the owner from CommonUpdate and by remote clients from ReadUpdatePacket. The
        /// effects, damage and snare need both the buoy and the snapped entity to exist; the line,
        /// if it is still tracked, is deactivated either way.
        /// </summary>
        private void DoSnapLogic()
        {
            if (ClientManager.EByID.Keys.Contains(SnapUID) && ClientManager.EByID.Keys.Contains(BuoyUID))
            {
                Entity buoy = ClientManager.EByID[BuoyUID];
                Entity snapped = ClientManager.EByID[SnapUID];

                Vector2 snapDirection = snapped.Position2D - buoy.Position2D;

                // Epsilon keeps the divisor above zero when the two positions coincide.
                float snapDistance = (float)Math.Sqrt(snapDirection.X * snapDirection.X + snapDirection.Y * snapDirection.Y) + MathUtil.Epsilon;

                snapDirection /= snapDistance;

                ParticleCreator.Burst(buoy.Position2D, snapDirection * 2.5f, BurstDataManager.E_LaserHit, DangerColor, 24, 1f, 1, 1f, false);

                LineBatch.AddLinesWidthGain(3, GlobalCooldownMedium, buoy.Position2D, snapDirection, snapDistance, 8f, .25f, DangerColor, LineDataManager.Wave);
                
                AudioManager.PlaySoundOnRay(SBType.Ability, "laserTetherTrigger", buoy.Position2D, snapped.Position2D);

                // Damage is pushed along -snapDirection, from the enemy toward the buoy. The
                // buoy's V_LaserSnap debuff is removed and a snare sourced from the owner is
                // applied for SnareDuration.
                snapped.DealDirectDamage(this, Damage, BuoyUID, -snapDirection);
                snapped.RemoveDebuffsByID(BuffManager.V_LaserSnap.ID, 1, BuoyUID);
                Buff snare = BuffManager.F_Hard.Apply(OwnerUID, snapped.UID, SnareDuration);
                // Apply can return null; the friction sprite is added only when a snare actually
                // took, and it lasts for that snare's Duration.
                if (snare != null)
                {
                    ClientManager.AddAnimatedSprite("friction", AnimationType.Loop, 
                        CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive, 
                        DrawUtil.FrictionTint, 
                        255, ref CydeTia.Graphics.ThreeDimensional.Sprite3D.TDManager.AlphaRotationZero,
                        .25f, ref CydeTia.Graphics.ThreeDimensional.Sprite3D.TDManager.AlphaRotationZero,
                        .25f, snare.Duration, 
                        1.5f, 1.5f,
                        0f, 0f, 0f, 0f, 
                        0.075f, snare);
                }
            }
            if (ActiveLines.Keys.Contains(SnapUID))
            {
                ActiveLines[SnapUID].Deactivate();
            }
        }

        /// <summary>
        /// Each target adds its distance over TetherRadius, times a 0.5–1.1 blend driven by the
        /// shield gap, times the manoeuvre multiplier, so farther targets score higher. An enemy
        /// 350 away with equal shields adds 0.5 × 0.5 = 0.25 times the multiplier.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float aTotal = 0f;
            Entity hitEntity; 
            Vector2 disp;
            disp = new Vector2();
            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                hitEntity = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                disp.X = hitEntity.Position2D.X - ai.Position2D.X;
                disp.Y = hitEntity.Position2D.Y - ai.Position2D.Y;
                float dist = (float)Math.Sqrt(disp.X * disp.X + disp.Y * disp.Y);
                aTotal += dist * TetherRadiusReciprocal * MathHelper.Lerp(0.5f, 1.1f, ai.Statistics.Shield.Current - hitEntity.Statistics.Shield.Current) * ai.ManueverResponseMultiplier(HitEnemyEntityUIDs[i]);
            }
            return aTotal;
        }

        /// <summary>
        /// The hit list is written after the base data; ReadActivationPacket reads it in the same
        /// order, after taking BuoyUID from the deployment.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();
            this.WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            BuoyUID = RecentlyDeployedUIDs[0];
            this.ReadHitPacket();
        }

        /// <summary>
        /// The update packet carries only the snapped UID; ReadUpdatePacket restores it and replays
        /// DoSnapLogic.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            NetManager.Writer.Write(SnapUID);
        }

        public override void ReadUpdatePacket(float latency)
        {
            SnapUID = NetManager.Reader.ReadUInt16();
            this.DoSnapLogic();
        }

        /// <summary>
        /// Subscribed in the private constructor and removed in Dispose. A tethered enemy that
        /// activates Passive_FeignDeath or Sage_Break has its line deactivated.
        /// </summary>
        public void OnAbilityActivate(Ability activatedAbility, bool actualActivation)
        {
            if (activatedAbility.ID == AbilityManager.Passive_FeignDeath.ID
                || activatedAbility.ID == AbilityManager.Sage_Break.ID)
            {
                if (ActiveLines.Keys.Contains(activatedAbility.OwnerUID))
                {
                    ActiveLines[activatedAbility.OwnerUID].Deactivate();
                }
            }
        }

        /// <summary>
        /// The new instance takes the original's line and sound dictionaries by reference, plus
        /// BuoyUID, so existing tethers keep updating under the new owner.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            DeployLaserSnapBuoy dlsb = originalAbility as DeployLaserSnapBuoy;
            this.ActiveLines = dlsb.ActiveLines;
            this.ActiveSounds = dlsb.ActiveSounds;
            this.BuoyUID = dlsb.BuoyUID;

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }

        /// <summary>
        /// Uses the private constructor so the clone gets its dictionaries and its event
        /// subscription.
        /// </summary>
        public override Ability Clone()
        {
            return new DeployLaserSnapBuoy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, Priority, MaxActive, Duration, Damage, SnareDuration);
        }

        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnAbilityActivate;

            base.Dispose();
        }
    }
}
