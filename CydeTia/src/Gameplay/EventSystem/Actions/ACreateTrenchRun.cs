/*
 * Lays a trench of hull segments from a start point along a direction, equips each segment and its
 * turret nodes, then reports completion once a sweep has covered the trench's length.
 * DoUniqueActionLocal places a start piece, a straight piece, a random run of straight and bent
 * pieces, and an end piece. PlaceTrenchSegment advances the spawn point and PlaceTurretsOnPiece
 * fills the turret nodes. The action then joins EventManager.UpdatingActions and waits on
 * OnAbilityActivation: the start piece's first ability sets the clock that Update measures
 * against. StartingPoint, Dir and LerpLength are static, so they hold the values of the most
 * recent trench.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ACreateTrenchRun : ASpawnSuperEntity
    {
        //  Public Members - - - - - - - - - - - -
        public static bool LoadAssets = false;
        /// <summary>
        /// 3D copies of the start point and direction: the 2D Y goes to Z and Y is set to 0.
        /// </summary>
        public static Vector3 StartingPoint = new Vector3();
        public static Vector3 Dir = new Vector3();
        public static float GradientLength = HullManager.TrenchSegmentRadius * 2;
        public static float LerpLength;
        public int NumSegments;
        public int CurrentSegmentIndex;
        public float Length;
        public Vector2 Direction;
        public float Wedginess;
        public float ExplosionInterval;
        public float StaggerInterval;

        Vector2 SpawnPosition;
        TrenchType LastPieceType;
        float CreationTime;
        float IncinerateSpeed;

        ushort StartPieceUID;

        //  Constructors - - - - - - - - - - - - - 
        public ACreateTrenchRun(Vector2 startPosition, Vector2 direction, float length, float wedginess = 0.6666f, float explosionInteval = 5f, 
                                 float staggerInterval = 4.5f, FactionType faction = FactionType.Runners)

            : base(startPosition, 0, faction, 1f, "trenchRun", false, null)
        {
            Direction = Vector2.Normalize(direction);
            // Atan2 ignores the vector's length, so the unnormalized direction gives the same
            // angle; (0, 1) yields -π/2.
            Rotation = (float)Math.Atan2(-direction.Y, direction.X);
            Length = length;
            ExplosionInterval = explosionInteval;
            StaggerInterval = staggerInterval;
            // Truncated count of segment diameters: with a radius of 100 and a length of 1000,
            // this is 5.
            NumSegments = (int)(length / (HullManager.TrenchSegmentRadius * 2));
            Wedginess = wedginess;
            // One segment diameter per ExplosionInterval; a radius of 100 and the default 5
            // seconds give 40 units per second.
            IncinerateSpeed = (2 * HullManager.TrenchSegmentRadius) / ExplosionInterval;

            if(LoadAssets)
            {
                HullManager.LoadAndInitTrenchSegments();
                LoadAssets = false;
            }
        }

        protected override void DoUniqueActionLocal()
        {
            CurrentSegmentIndex = 0;
            SpawnPosition = Position;
            StartingPoint.X = Position.X;
            StartingPoint.Y = 0;
            StartingPoint.Z = Position.Y;
            Dir.X = Direction.X;
            Dir.Y = 0;
            Dir.Z = Direction.Y;
            PlaceTrenchSegment(HullManager.TrenchStart[0], TrenchType.Straight);
            // Read straight after the start piece is placed and before the next PlaceTrenchSegment
            // call, so it holds that piece's UID.
            StartPieceUID = SuperEntity.UID;
            PlaceTrenchSegment(HullManager.TrenchStraight[0], TrenchType.Straight);

            // The start, first straight and end pieces lie outside this loop. With NumSegments of
            // 5, the loop runs for i = 2 and 3, giving 5 pieces in all; below 3, the loop is
            // skipped and 3 pieces are still placed.
            for(int i = 2; i < NumSegments - 1; i++)
            {
                // After a straight, a bend comes with probability Wedginess and is left or right
                // at even odds. After a bend, the next bend always turns the other way, so two
                // bends on the same side never follow each other.
                switch(LastPieceType)
                {

                    case TrenchType.Straight:
                        if(MissionManager.Rand.NextDouble() < Wedginess)
                        {
                            if (MissionManager.Rand.NextDouble() < .5)
                                PlaceTrenchSegment(HullManager.TrenchLeft[MissionManager.Rand.Next(HullManager.TrenchLeft.Count)], TrenchType.Left);
                            else PlaceTrenchSegment(HullManager.TrenchRight[MissionManager.Rand.Next(HullManager.TrenchRight.Count)], TrenchType.Right);
                            
                        }
                        else PlaceTrenchSegment(HullManager.TrenchStraight[MissionManager.Rand.Next(HullManager.TrenchStraight.Count)], TrenchType.Straight);
                        break;
                    case TrenchType.Left:
                        if (MissionManager.Rand.NextDouble() < Wedginess)
                        {
                            PlaceTrenchSegment(HullManager.TrenchRight[MissionManager.Rand.Next(HullManager.TrenchRight.Count)], TrenchType.Right);
                            
                        }
                        else PlaceTrenchSegment(HullManager.TrenchStraight[MissionManager.Rand.Next(HullManager.TrenchStraight.Count)], TrenchType.Straight);
                        break;
                    case TrenchType.Right:
                        if (MissionManager.Rand.NextDouble() < Wedginess)
                        {
                            PlaceTrenchSegment(HullManager.TrenchLeft[MissionManager.Rand.Next(HullManager.TrenchLeft.Count)], TrenchType.Left);
                        }
                        else PlaceTrenchSegment(HullManager.TrenchStraight[MissionManager.Rand.Next(HullManager.TrenchStraight.Count)], TrenchType.Straight);
                        break;
                }
            }

            PlaceTrenchSegment(HullManager.TrenchEnd[0], TrenchType.Straight);
            EventManager.UpdatingActions.Add(this);
            // CreationTime starts far ahead of any play time, so Update's elapsed time stays
            // negative and it returns false until OnAbilityActivation sets a real time.
            CreationTime = 99999f;
            EventManager.OnAbilityActivation += OnAbilityActivation;
        }

        internal void PlaceTrenchSegment(Hull hull, TrenchType type)
        {
            // The spawn point advances one radius before and one after placement, so piece k
            // (counting from 0) is centered at start + (2k + 1) × radius along Direction.
            SpawnPosition.X += Direction.X * HullManager.TrenchSegmentRadius;
            SpawnPosition.Y += Direction.Y * HullManager.TrenchSegmentRadius;
            EntityManager.TrenchSegment.Hull = hull;
            TrenchSegment trench = (TrenchSegment)(EntityManager.GetLocalEntityByID(EntityManager.TrenchSegment.ID));

            trench.Equip(EquipmentManager.MN_TrenchExplosion);
            Position = SpawnPosition;
            DoCommonSuperEntityLogic(trench, 0f);
            SpawnPosition.X += Direction.X * HullManager.TrenchSegmentRadius;
            SpawnPosition.Y += Direction.Y * HullManager.TrenchSegmentRadius;
            LastPieceType = type;

            PlaceTurretsOnPiece(trench);  
            CurrentSegmentIndex++;
            // CurrentSegmentIndex is already incremented here, so with the default 5 seconds the
            // first piece is disabled for 5 seconds, the second for 10, and so on.
            BuffManager.State_Disable.Apply(trench.UID, trench.UID, ExplosionInterval * CurrentSegmentIndex);
        }

        internal void PlaceTurretsOnPiece(Ship piece)
        {
            string prefix;  

            foreach(string key in piece.Hull.SortedAttachNodeKeys)
            {
                // Math.Min keeps Substring in range for keys shorter than three characters; any
                // node whose name starts with tur, in any letter case, gets a turret.
                prefix = key.Substring(0, Math.Min(key.Length, 3));
                if(string.Compare(prefix, "tur", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    AI_Turret turret = (AI_Turret)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
                    turret.SetHull(HullManager.TrenchTurret.Clone());

                    turret.Equip(EquipmentManager.S_Shield);

                    turret.Equip(EquipmentManager.PH_AdvancedHub);

                    turret.Equip(EquipmentManager.HS_AdvancedHeatSink);

                    turret.Equip(EquipmentManager.E_AdvancedEngine);
              
                    turret.Equip(EquipmentManager.MN_TrenchDualCannon);

                    
                    DoCommonAttachLogic(turret, .8f, 0, key);
                }
            }    
        }

        public override bool Update()
        {
            float elapsedTime = ClientManager.TotalElapsedGameTimeSeconds - CreationTime;
            LerpLength = elapsedTime * IncinerateSpeed;

            // Example: a Length of 1000 at 40 units per second finishes 25 seconds after
            // CreationTime, which itself is StaggerInterval after the start piece's first ability.
            if (LerpLength >= Length)
                return true;
            return false;
        }

        public override void ReadActivationPacket()
        {

        }

        public void OnAbilityActivation(Ability ability, bool actualActivation)
        {
            // Only the start piece's first ability counts; the handler unsubscribes itself once it
            // has set the clock.
            if(ability.OwnerUID == StartPieceUID)
            {
                CreationTime = ClientManager.TotalElapsedGameTimeSeconds + StaggerInterval;
                EventManager.OnAbilityActivation -= OnAbilityActivation;
            }
        }

        public override EventAction Clone()
        {
            LoadAssets = true;
            // The faction given at construction is passed on to the clone.
            return new ACreateTrenchRun(Position, Direction, Length, Wedginess, ExplosionInterval, StaggerInterval, Faction);
        }

        public override string ToString()
        {
            return "[ACreateTrenchRun] - Position: " + Position + ", Direction: " + Direction + ", Length: " + Length + ", Wedginess: " + Wedginess;
        }
    }
}
