/*
 * Spawns up to three turret ships that each hold a fixed slot beside the owner and fire lasers
 * along the owner's facing whenever the owner creates a projectile. Deploying equips AI ships with
 * a Caracol hull and gives each one of three endless buffs; their static callbacks snap the turret
 * to its slot. Shots are resolved only on the owner's machine. Hits are gathered from every
 * turret's beam, and each beam's reached length is stored as a ratio. An update packet carries
 * those ratios so other clients can draw the same beams.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    /// <summary>
    /// LASER DRONE:
    /// Deploys Echo turrets that follow the owner.
    /// When the owner creates a projectile, each Echo fires a laser in the owner's facing direction.
    /// </summary>
    public class DeployEchoTurrets : DeployAbility
    {
        #region Data

        #region Settable Fields

        /// <summary>
        /// Local only.
        /// </summary>
        public float LaserCooldown;

        public float LaserDamage;
        /// <summary>
        /// Full beam length and width, used both for the collision query and for the drawn line.
        /// </summary>
        public float LaserLength;
        public float LaserWidth;

        #endregion Settable Fields

        #region Unsettable

        /// <summary>
        /// Game time of the last volley, checked against the scaled LaserCooldown.
        /// </summary>
        private float TimeOfLastLaser;

        /// <summary>
        /// Counts turrets buffed since the last reset and picks which of the three slot buffs the
        /// next turret gets.
        /// </summary>
        private byte BuffIndex;

        /// <summary>
        /// Laser length ratio per deployed turret.
        /// </summary>
        private Dictionary<ushort, float> LaserLengthRatios;

        #endregion Unsettable Fields

        /// <summary>
        /// Caps turrets per activation and sets the number of slots in every update packet; it
        /// matches the three slot buffs.
        /// </summary>
        private const byte MaxActiveClamp = 3;

        #endregion Data

        public DeployEchoTurrets(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive, float laserCooldown, float laserDamage, float laserLength, float laserWidth)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1.0f, 0.5f)
        {
            LaserCooldown = laserCooldown;
            LaserDamage = laserDamage;
            LaserLength = laserLength;
            LaserWidth = laserWidth;
        }

        /// <summary>
        /// Clone uses this constructor, which also subscribes OnProjectileCreation and creates
        /// LaserLengthRatios; Dispose removes the subscription.
        /// </summary>
        private DeployEchoTurrets(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive, float laserCooldown, float laserDamage, float laserLength, float laserWidth)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1.0f, 0.5f)
        {
            //Some spawn/effective radius logic
            SpawnRadius = HullManager.T_Dual.Scale;
            // The same AbilityManager.L_MercurialBeam.Length scales target distance in
            // ShouldActivateUniqueLogic.
            EffectiveRadius = AbilityManager.L_MercurialBeam.Length;

            //Settable fields
            LaserCooldown = laserCooldown;
            LaserDamage = laserDamage;
            LaserLength = laserLength;
            LaserWidth = laserWidth;

            //Other logic
            EventManager.OnProjectileCreation += OnProjectileCreation;

            LaserLengthRatios = new Dictionary<ushort, float>();
        }

        #region Usage

        public override bool UniqueCanActivate()
        {
            return true;
        }

        public override void Activate()
        {
            // Reset so the first turret of this wave takes slot buff 1; ReadActivationPacket does
            // the same before the base read.
            BuffIndex = 0;
            // Deploys the smaller of 3 and GetMaxDeployCount(); with a max of 5, only 3 spawn.
            for (int i = 0, j = Math.Min(MaxActiveClamp, GetMaxDeployCount()); i < j; i++)
            {
                AIShip turret = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
                turret.SetHull(HullManager.T_Caracol.Clone());
                DeployAI(turret, false);
            }

            base.Activate();
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability,
                "echoDrones",
                ref ActivationPosition, 1.0f);
        }

        #endregion Usage

        #region Logic

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_MediumShield, -1);
            shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // Indexes 0, 1 and 2 map to slot buffs 1, 2 and 3 with unlimited duration, and
            // Update() is called at once on the returned buff. A higher index gets no buff but
            // still the burst and the increment.
            switch (BuffIndex)
            {
                case 0:
                    BuffManager.Gen_EchoTurret1.Apply(OwnerUID, shipToBuff.UID,
                                                      float.MaxValue, 0, 0).Update();
                    break;

                case 1:
                    BuffManager.Gen_EchoTurret2.Apply(OwnerUID, shipToBuff.UID,
                                                      float.MaxValue, 0, 0).Update();
                    break;

                case 2:
                    BuffManager.Gen_EchoTurret3.Apply(OwnerUID, shipToBuff.UID,
                                                      float.MaxValue, 0, 0).Update();
                    break;
            }

            float r = shipToBuff.BoundingSphere.Radius;

            ParticleCreator.Burst(shipToBuff.SimulationState.Position,
                Vector3.Zero,
                BurstDataManager.E_DistortSphere,
                Color.White,
                r, 1.0f, 0, 0.4f, false);

            BuffIndex++;
        }

        #endregion Logic

        #region Activity

        public void OnProjectileCreation(Projectile projectile)
        {
            // A volley needs all of these: the owner's own projectile, the owner's machine, at
            // least one turret out, and LaserCooldown scaled by CooldownMultiplier.Max elapsed
            // (0.5 s at 0.8 needs 0.4 s).
            if (projectile.OwnerUID == OwnerUID &&
                ClientManager.EByID[OwnerUID].IsLocal == 1 &&
                DeployedAI.Count > 0 &&
                ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastLaser >=
                LaserCooldown * ClientManager.EByID[OwnerUID].Statistics.CooldownMultiplier.Max)
            {
                LaserHitLogic();
                LaserMedia();
                WriteUpdatePacket();
                TimeOfLastLaser = ClientManager.TotalElapsedGameTimeSeconds;
            }
        }

        /// <summary>
        /// Local
        /// </summary>
        private void LaserHitLogic()
        {
            // Rebuilt each volley so the packet and the beams reflect only the turrets present
            // now.
            LaserLengthRatios.Clear();

            // One facing serves all beams. ActivationPosition moves to each turret before its
            // collision query, and this ability is passed in, so each beam starts at its own
            // turret.
            ActivationDirection = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection;
            for (int i = 0; i < DeployedAI.Count; i++)
            {
                ActivationPosition = DeployedAI[i].Position2D;
                float collisionDist = ClientManager.GetLaserCollisions(this, LaserLength, LaserWidth, 0, 1, 0, 0, 0);
                // Stored as a share of LaserLength: an 800-long beam blocked at 200 gives 0.25.
                LaserLengthRatios.Add(DeployedAI[i].UID, collisionDist / LaserLength);
            }

            // Hits from every beam are handled and sent together, then cleared for the next
            // volley.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
        }

        /// <summary>
        /// Client
        /// </summary>
        private void LaserMedia()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            ActivationDirection = owner.SimulationState.FaceDirection;
            foreach (var drone in LaserLengthRatios.Keys)
            {
                // The local owner draws every beam; other clients skip turret UIDs they have no
                // entity for.
                if (owner.IsLocal == 1 || ClientManager.EByID.ContainsKey(drone))
                {
                    ActivationPosition = ClientManager.EByID[drone].Position2D;

                    LineBatch.AddDirLine(ActivationPosition, ActivationDirection,
                        LaserLength * LaserLengthRatios[drone], LaserWidth, 0,
                        owner.Faction.BrightTint,
                        LineDataManager.Solid, 1.0f, 1.0f, 1.0f);
                }
            }

            // Power grows with beam count: 0.6 for one beam and 1.0 for three.
            if(LaserLengthRatios.Count > 0)
            AudioManager.PlaySoundOnRayDirection(SBType.Shot, "echoDroneShot", owner.Position2D, ActivationDirection, LaserLength, 1.0f).SetPowerRatio(0.4f + LaserLengthRatios.Count * 0.2f);
        }

        #endregion Activity

        #region Copy

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];
            e.DealDirectDamage(this, LaserDamage,
                               OwnerUID, ClientManager.EByID[OwnerUID].Position2D - e.Position2D);
        }

        #endregion Copy

        #region Network

        /// <summary>
        /// Layout is a count byte, then that many pairs of UID and Alpha8 ratio, then zero pairs up
        /// to MaxActiveClamp so every update has the same slot count. ReadUpdatePacket reads in the
        /// same order.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            //Write how many lasers
            NetManager.Writer.Write((byte)LaserLengthRatios.Count);

            //Write UIDs followed by laser ratios
            foreach (var turret in LaserLengthRatios.Keys)
            {
                NetManager.Writer.Write(turret);
                NetManager.WriteAsAlpha8(LaserLengthRatios[turret]);
            }

            //Write empty entries as padding
            for (int i = LaserLengthRatios.Count; i < MaxActiveClamp; i++)
            {
                NetManager.Writer.Write((ushort)0);
                NetManager.Writer.Write((byte)0);
            }
        }

        public override void ReadUpdatePacket(float latency)
        {
            LaserLengthRatios.Clear();
            byte liveTurretCount = NetManager.Reader.ReadByte();

            //Read data
            for (int i = 0; i < liveTurretCount; i++)
            {
                LaserLengthRatios.Add(NetManager.Reader.ReadUInt16(),
                    NetManager.ReadAlpha8());
            }

            //Read 1 piece of pad data for each missing uid
            for (int i = LaserLengthRatios.Count; i < MaxActiveClamp; i++)
            {
                NetManager.Reader.ReadUInt16();
                NetManager.Reader.ReadByte();
            }

            //Do some media based on this data
            LaserMedia();
        }

        public override void ReadActivationPacket()
        {
            BuffIndex = 0;
            base.ReadActivationPacket();
        }

        #endregion Network

        #region AI

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Product of three factors: closeness within the beam length, how directly the target
            // moves toward the AI (square root of the negated dot product), and the share of
            // turret capacity still free. At half the beam length, with a target coming straight
            // on and no turrets out, the score is 0.75 * 1 * 1 = 0.75; a full set of turrets gives
            // 0.
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];
                float distFraction = ai.DistanceToTarget / AbilityManager.L_MercurialBeam.Length;
                return Math.Max(0f, 1 - (distFraction * distFraction)) *
                       (float)Math.Sqrt(
                           Math.Max(0.0f, -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X +
                                            target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y))) *
                       (1 - DeployedAI.Count / (float)GetMaxDeployCount());
            }
            return 0.0f;
        }

        #endregion AI

        #region Memory

        public override Ability Clone()
        {
            return new DeployEchoTurrets(Name, Type, Alignment,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Piloting, MaxActive,
                LaserCooldown, LaserDamage, LaserLength, LaserWidth);
        }

        public override void Dispose()
        {
            base.Dispose();

            EventManager.OnProjectileCreation -= OnProjectileCreation;
        }

        #endregion Memory

        #region Static Buffs

        /// <summary>
        /// Slot angles of +π/2 and -π/2 put turrets on either side of the owner's facing; Buff3 at
        /// 0 puts one straight ahead.
        /// </summary>
        public static void Buff1(Entity owner, Entity effected, Buff buff)
        {
            BuffLogic(owner, effected, (float)Math.PI / 2.0f);
        }

        public static void Buff2(Entity owner, Entity effected, Buff buff)
        {
            BuffLogic(owner, effected, -(float)Math.PI / 2.0f);
        }

        public static void Buff3(Entity owner, Entity effected, Buff buff)
        {
            BuffLogic(owner, effected, 0.0f);
        }

        private static void BuffLogic(Entity owner, Entity effected, float angle)
        {
            // The turret's centre sits the sum of both radii from the owner's centre, so the two
            // just touch.
            float rad = owner.BoundingSphere.Radius + effected.BoundingSphere.Radius;

            Vector2 pos = new Vector2();
            Vector2 dir = MathUtil.RotateVector2(owner.DisplayState.FaceDirection, angle);
            pos.X = owner.Position2D.X + dir.X * rad;
            pos.Y = owner.Position2D.Y + dir.Y * rad;

            effected.SimulationState.Position.X = pos.X;
            effected.SimulationState.Position.Z = pos.Y;

            effected.SimulationState.FaceDirection = owner.DisplayState.FaceDirection;
            effected.SimulationState.Rotation = owner.DisplayState.Rotation;

            // Copying into the previous and display states places the turret at once, with no
            // interpolation from its old spot.
            effected.PreviousState = effected.SimulationState;
            effected.DisplayState = effected.SimulationState;

            // Sizes the turret to 0.35 of the owner's radius, relative to its hull's default
            // scale.
            effected.ScaleMultiplier = owner.BoundingSphere.Radius * 0.35f / effected.GetHull().DefaultScale;
        }

        #endregion Static Buffs
    }
}
