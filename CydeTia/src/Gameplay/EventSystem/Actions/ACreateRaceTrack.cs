/*
 * Generates a closed race track at spawn time by walking a grid laid over the mission boundaries,
 * then spawns one track-segment entity per visited cell. DoUniqueActionLocal picks random curve
 * parameters, marks the border cells as used and places the start segment. It then calls
 * PlaceNextSegment repeatedly. Each call greedily steps to the free neighbouring cell whose shared
 * edge lies closest to a wavy closed curve and runs along it, until the walk returns to the start
 * cell or reaches a dead end. Placement only appends to the Positions, Rotations, FlipWaypoints
 * and TrackHulls lists, so a failed attempt is discarded by resetting them. CommitTrack then
 * spawns the pieces, attaches random power-ups and chains their waypoints into one race path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.GameStateManagement;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ACreateRaceTrack : ASpawnSuperEntity
    {
        /// <summary>
        /// Upper bound for the retry loop in DoUniqueActionLocal; the loop test is &lt;=, so up to
        /// 101 attempts run, and NumAttempts / MaxCreationAttempts pushes InnerRadius towards 1 as
        /// attempts accumulate.
        /// </summary>
        public const int MaxCreationAttempts = 100;
        /// <summary>
        /// Static, so it holds the path length of the most recently built track of any instance.
        /// </summary>
        public static float TrackLength;

        /// <summary>
        /// Polar angle used to pick the start cell; a tiny positive angle puts the start on the
        /// curve's positive-X side, just past angle zero.
        /// </summary>
        private float StartTheta = 10 * MathUtil.Epsilon;
        private float RaceDifficulty;
        
        private float InnerRadiusMin;
        private float InnerRadiusMax;

        /// <summary>
        /// Minimum curve radius as a fraction of GraphScale; InnerRadius, CosAmp and SinAmp sum to
        /// 1 in every attempt, so with the default ranges the radius stays between InnerRadius and
        /// 1 times GraphScale.
        /// </summary>
        private float InnerRadius;
        /// <summary>
        /// These bounds go to rand.Next, whose upper bound is exclusive, so the defaults give
        /// CosFreq 4 to 11 and SinFreq 2 to 7.
        /// </summary>
        private int CosFreqMin;
        private int CosFreqMax;
        private int SinFreqMin;
        private int SinFreqMax;
        private int CosFreq;
        private int SinFreq;
        private float CosAmp;
        private float SinAmp;
        /// <summary>
        /// Full boundary size; GraphScale is half of it minus two cells per axis and serves as the
        /// curve's semi-axes, e.g. a 4000-wide boundary with 200-unit cells gives GraphScale.X =
        /// 2000 - 400 = 1600, keeping the curve at least two cells in from the edge.
        /// </summary>
        private Vector2 Scale;
        private Vector2 GraphScale;

        /// <summary>
        /// Waypoint arrays gathered from every committed segment in travel order, passed together
        /// to the Path.
        /// </summary>
        private List<Waypoint[]> Waypoints;

        /// <summary>
        /// Cells are indexed row-major as column + row * NumColumns, so neighbours are plus or
        /// minus 1 within a row and plus or minus NumColumns across rows; CurrentGridIndex is the
        /// cell about to receive a segment and PreviousGridIndex the one placed last.
        /// </summary>
        int StartGridIndex;
        int PreviousGridIndex;
        int CurrentGridIndex;
        List<int> UsedGridIndices;
        int NumRows;
        int NumColumns;
        float GridSquareSize;

        /// <summary>
        /// Parallel lists filled by PlaceTrackSegment, one entry per segment at the same index;
        /// CommitTrack reads them together, so they must stay the same length.
        /// </summary>
        public List<Vector2> Positions;
        public List<float> Rotations;
        public List<bool> FlipWaypoints;
        public List<Hull> TrackHulls;

        public Vector2 StartingLinePos;
        public float StartingLineLength;

        public int NumRacers;
        public float PowerUpChanceMultiplier;

        /// <summary>
        /// When true, only the per-attempt curve parameters come from ClientManager.Rand; hull
        /// picks and power-up rolls use MissionManager.Rand either way.
        /// </summary>
        bool UseClientManagerRandForParams;

        /// <summary>
        /// Fixed base arguments: origin position, no rotation, FreeLancers faction, priority 1 and
        /// spawn-event name "raceTrack".
        /// </summary>
        public ACreateRaceTrack(
            float raceDifficulty = 0.5f,
            float innerRadiusMin = 0f,
            float innerRadiusMax = 0.8f,
            int cosFreqMin = 4,
            int cosFreqMax = 12,
            int sinFreqMin = 2,
            int sinFreqMax = 8,
            int numRacers = 4,
            float powerUpChanceMultiplier = 1f,
            bool useClientManagerRandForParams = false)
            : base(Vector2.Zero, 0f, FactionType.FreeLancers, 1f, "raceTrack")
        {
            // Clamped first, so e.g. 1.3 becomes 1 before it reaches the hull loader and Clone.
            this.RaceDifficulty = MathHelper.Clamp(raceDifficulty, 0f, 1f);

            // Hulls are loaded for this instance's clamped difficulty, and the static flag is then
            // cleared so construction without Clone loads nothing.
            if (LoadAssets)
            {
                HullManager.LoadAndInitRaceTrackSegments(RaceDifficulty);
                LoadAssets = false;
            }

            this.InnerRadiusMin = innerRadiusMin;
            this.InnerRadiusMax = innerRadiusMax;
            this.CosFreqMin = cosFreqMin;
            this.CosFreqMax = cosFreqMax;
            this.SinFreqMin = sinFreqMin;
            this.SinFreqMax = sinFreqMax;
            this.NumRacers = numRacers;
            this.PowerUpChanceMultiplier = powerUpChanceMultiplier;

            this.UseClientManagerRandForParams = useClientManagerRandForParams;
        }

        protected override void  DoUniqueActionLocal()
        {
            // Cell size is twice HullManager.TrackScale and stays fixed across all attempts.
            this.GridSquareSize = HullManager.TrackScale * 2;
            TrackCreationState State = TrackCreationState.Building;
            int NumAttempts = 0;
            Random rand = MissionManager.Rand;

            if (this.UseClientManagerRandForParams) { rand = ClientManager.Rand; }

            // Retries with fresh parameters until a walk closes on the start cell; if none does
            // within the limit, the loop exits with the last attempt's lists and CommitTrack still
            // spawns them.
            while (State != TrackCreationState.Complete && NumAttempts <= MaxCreationAttempts)
            {
                // The random radius is blended towards 1 by the attempt fraction: a draw of 0.4
                // with the defaults gives 0.32, attempt 50 turns it into Lerp(0.32, 1, 0.5) =
                // 0.66, and at attempt 100 it is 1, leaving both amplitudes at 0 so the curve is a
                // plain ellipse.
                this.InnerRadius = MathHelper.Lerp(MathHelper.Lerp(this.InnerRadiusMin, this.InnerRadiusMax, (float)rand.NextDouble()), 1f, NumAttempts / (float)MaxCreationAttempts);
                // CosAmp takes a random share of what is left and SinAmp the remainder, e.g.
                // InnerRadius 0.66 with a draw of 0.5 gives CosAmp 0.17 and SinAmp 0.17.
                this.CosAmp = MathHelper.Lerp(0f, 1f - InnerRadius, (float)rand.NextDouble());
                this.SinAmp = 1f - (InnerRadius + CosAmp);
                this.CosFreq = rand.Next(CosFreqMin, CosFreqMax);
                this.SinFreq = rand.Next(SinFreqMin, SinFreqMax);

                this.Scale = GameScreenManager.ActiveGameplayScreen.Mission.Boundaries.Size;
                this.GraphScale = Scale;
                GraphScale.X *= 0.5f;
                GraphScale.Y *= 0.5f;
                GraphScale.X -= 2 * GridSquareSize;
                GraphScale.Y -= 2 * GridSquareSize;

                // Fresh lists per attempt, so a failed walk leaves nothing behind; nothing is
                // spawned before CommitTrack.
                this.Positions = new List<Vector2>();
                this.Rotations = new List<float>();
                this.FlipWaypoints = new List<bool>();
                this.TrackHulls = new List<Hull>();

                // Must run before PlaceStartSegment because it also sets NumRows and NumColumns,
                // which all index arithmetic uses.
                InitUsedGridSquares();

                PlaceStartSegment();

                State = TrackCreationState.Building;
                // The start cell is marked used while the start segment is placed, so the first
                // step cannot turn straight back into it; after that first step it is removed so a
                // later step can close the loop onto it.
                bool firstPass = false;
                while (State == TrackCreationState.Building)
                {
                    State = PlaceNextSegment();

                    if (!firstPass)
                    {
                        UsedGridIndices.Remove(StartGridIndex);
                        firstPass = true;
                    }
                }

                NumAttempts++;
            }

            CommitTrack(); // left completely uncofigurable because nearly all of the variables it used depended on the ones above anyways.

            // All collected waypoint arrays become one path registered as "raceTrack", and its
            // length is stored in the static TrackLength.
            Path p = ClientManager.AddPath(new Path(FactionManager.PlayableFactions, float.MaxValue, 0.5f, true, this.Waypoints.ToArray()), "raceTrack", true);
            TrackLength = p.Length;
        }

        /// <summary>
        /// A no-op here, so unlike the base class this action reads no spawn UIDs from an
        /// activation packet and raises no OnSpawnAction on receipt.
        /// </summary>
        public override void ReadActivationPacket() { }

        // Track Generation helper methods /////////////
        private void InitUsedGridSquares()
        {
            // Counts round to the nearest whole cell, e.g. a 4000 by 3000 boundary with 200-unit
            // cells gives 20 columns and 15 rows.
            NumRows = (int)(Scale.Y / GridSquareSize + 0.5f);
            NumColumns = (int)(Scale.X / GridSquareSize + 0.5f);

            UsedGridIndices = new List<int>();

            // Prevent them from messing around with the outside edges of the environment
            for (int c = 0; c < NumColumns; c++) 
            {
                // Top row first, then left column, bottom row and right column; corner cells end
                // up listed twice, which Contains tolerates.
                UsedGridIndices.Add(c); 
            }
            for (int r = 0; r < NumRows; r++)
            { 
                UsedGridIndices.Add(r*NumColumns);
            }
            // The last row runs from (NumRows - 1) * NumColumns, e.g. 280 through 299 on a 20 by
            // 15 grid.
            for (int r = (NumRows - 1) * NumColumns; r < NumRows*NumColumns; r++)
            {
                UsedGridIndices.Add(r); 
            }
            for (int r = 1; r <= NumRows; r++)
            { 
                // r * NumColumns - 1 is the last cell of row r - 1, which is why r runs from 1 to
                // NumRows.
                UsedGridIndices.Add(r*NumColumns - 1);
            }
        }

        private void PlaceStartSegment()
        {
            // The start cell is whichever cell contains the curve point at StartTheta.
            StartGridIndex = GetGridIndexFromPoint(GetGraphPoint(StartTheta));

            CurrentGridIndex = StartGridIndex;

            // The start segment is laid along a column, treated as entered from the next row
            // (start + NumColumns) and leaving towards the previous row (start - NumColumns), with
            // the forced RaceStartSegment hull.
            int preLeftIndex = (CurrentGridIndex - 1);
            int nextRightIndex = (CurrentGridIndex + 1);
            int preIndex = (CurrentGridIndex - NumColumns);
            int nextIndex = (CurrentGridIndex + NumColumns);
            PreviousGridIndex = nextIndex;
            int checkIndex = preIndex;

            PlaceTrackSegment(PreviousGridIndex, CurrentGridIndex, checkIndex, HullManager.RaceStartSegment[0]);
            // Blocking the cells beside the start leaves the next-row cell as the only free way
            // back in, which matches the entry direction assumed above.
            UsedGridIndices.Add(preLeftIndex);
            UsedGridIndices.Add(nextRightIndex);

            // Set starting line position
            StartingLinePos = GetGridCenter(StartGridIndex);
            StartingLinePos.X -= GridSquareSize * 0.05f;
            StartingLineLength = GridSquareSize * 0.10f;
        }

        /// <summary>
        /// Checks the four neighbours in the order left, right, previous row, next row, keeping the
        /// lowest weight among unused ones; the comparison is strict, so ties go to the earlier
        /// neighbour. A free start cell gets weight -1, which no distance weight can beat because
        /// those are never negative, so the walk closes the loop as soon as it can.
        /// </summary>
        private TrackCreationState PlaceNextSegment()
        {
            int preLeftIndex = (CurrentGridIndex - 1);
            int nextRightIndex = (CurrentGridIndex + 1);
            int preIndex = (CurrentGridIndex - NumColumns);
            int nextIndex = (CurrentGridIndex + NumColumns);

            int selectedIndex = -1;
            float selectedIndexWeight = float.MaxValue;

            float tempWeight;
            
            if (UsedGridIndices.Contains(preLeftIndex) == false)
            {
                tempWeight = GetDistanceWeightOfIndices(CurrentGridIndex, preLeftIndex);
                if (tempWeight < selectedIndexWeight)
                {
                    selectedIndex = preLeftIndex;
                    selectedIndexWeight = tempWeight;
                }

                if (preLeftIndex == StartGridIndex && PreviousGridIndex != StartGridIndex)
                {
                    selectedIndex = preLeftIndex;
                    selectedIndexWeight = -1;
                }
            }
            if (UsedGridIndices.Contains(nextRightIndex) == false)
            {
                tempWeight = GetDistanceWeightOfIndices(CurrentGridIndex, nextRightIndex);
                if (tempWeight < selectedIndexWeight)
                {
                    selectedIndex = nextRightIndex;
                    selectedIndexWeight = tempWeight;
                }

                if (nextRightIndex == StartGridIndex && PreviousGridIndex != StartGridIndex)
                {
                    selectedIndex = nextRightIndex;
                    selectedIndexWeight = -1;
                }
            }
            if (UsedGridIndices.Contains(preIndex) == false)
            {
                tempWeight = GetDistanceWeightOfIndices(CurrentGridIndex, preIndex);
                if (tempWeight < selectedIndexWeight)
                {
                    selectedIndex = preIndex;
                    selectedIndexWeight = tempWeight;
                }

                if (preIndex == StartGridIndex && PreviousGridIndex != StartGridIndex)
                {
                    selectedIndex = preIndex;
                    selectedIndexWeight = -1;
                }
            }
            if (UsedGridIndices.Contains(nextIndex) == false)
            {
                tempWeight = GetDistanceWeightOfIndices(CurrentGridIndex, nextIndex);
                if (tempWeight < selectedIndexWeight)
                {
                    selectedIndex = nextIndex;
                    selectedIndexWeight = tempWeight;
                }

                if (nextIndex == StartGridIndex && PreviousGridIndex != StartGridIndex)
                {
                    selectedIndex = nextIndex;
                    selectedIndexWeight = -1;
                }
            }

            // The segment is placed before the result is reported, so the closing step still lays
            // the piece leading into the start; on a dead end nothing is placed and the attempt
            // ends as BuildError.
            if (selectedIndex != -1) { PlaceTrackSegment(PreviousGridIndex, CurrentGridIndex, selectedIndex); }

            if (selectedIndex == StartGridIndex) { return TrackCreationState.Complete; }
            if (selectedIndex == -1) { return TrackCreationState.BuildError; }
            return TrackCreationState.Building;
        }

        /// <summary>
        /// Converts a point to a cell through the boundary's lerp weights, truncating: weights
        /// (0.52, 0.5) on a 20 by 15 grid give column 10, row 7, index 150.
        /// </summary>
        private int GetGridIndexFromPoint(Vector2 point)
        {
            Vector2 lerpWeights = MissionManager.CurrentMission.Boundaries.GetLerpWeights(point);
            int column = (int)(NumColumns * lerpWeights.X);
            int row = (int)(NumRows * lerpWeights.Y);
            return column + row * NumColumns;
        }

        /// <summary>
        /// Reverses the row-major index with the grid centred on the origin, e.g. index 150 with 20
        /// columns, 200-unit cells and a 4000 by 3000 boundary gives X = 2000 + 100 - 2000 = 100
        /// and Y = 1400 + 100 - 1500 = 0.
        /// </summary>
        private Vector2 GetGridCenter(int index)
        {
            return new Vector2 {
                X = (((index % NumColumns) * GridSquareSize) + GridSquareSize*0.5f) - (Scale.X * 0.5f),
                Y = (((index / NumColumns) * GridSquareSize) + GridSquareSize*0.5f) - (Scale.Y * 0.5f) 
            };
        }

        /// <summary>
        /// The midpoint of two adjacent cell centres is the centre of their shared edge.
        /// </summary>
        private Vector2 GetGridEdgeCenter(int currentIndex, int checkIndex)
        {
            return (GetGridCenter(currentIndex) + GetGridCenter(checkIndex)) * 0.5f;
        }

        /// <summary>
        /// Samples the curve at the angle atan2 gives for the point and returns the straight-line
        /// distance between the point and that curve point.
        /// </summary>
        private float GetFunctionDistanceFromPoint(Vector2 point)
        {
            float curveTheta = (float)Math.Atan2(point.Y, point.X); // Angle of closest point on function, not polar angle!
            return (GetGraphPoint(curveTheta) - point).Length();
        }

        /// <summary>
        /// The polar radius is InnerRadius plus a cosine term remapped to 0 to CosAmp and a sine
        /// term remapped to 0 to SinAmp, then stretched per axis by GraphScale; at theta 0 with
        /// InnerRadius 0.66 and both amps 0.17, the radius is 0.66 + 0.17 + 0.085 = 0.915.
        /// </summary>
        private Vector2 GetGraphPoint(float theta)
        {
            Vector2 curvePoint = new Vector2();
            float cosVal = (((float)Math.Cos(CosFreq*theta))*0.5f + 0.5f)*CosAmp;
            float sinVal = (((float)Math.Sin(SinFreq*theta))*0.5f + 0.5f)*SinAmp;
            float radius = (InnerRadius + cosVal + sinVal);
            curvePoint.X = radius * (float)Math.Cos(theta) * GraphScale.X;
            curvePoint.Y = radius * (float)Math.Sin(theta) * GraphScale.Y;
            return curvePoint;
        }

        /// <summary>
        /// Lays the piece for currentIndex, choosing its hull from the turn made across the
        /// previous, current and next cells, then records it and advances the walk so nextIndex
        /// becomes current.
        /// </summary>
        private void PlaceTrackSegment(int previousIndex, int currentIndex, int nextIndex, Hull overrideHull = null)
        {
            Hull segment;
            Vector2 previousPos = GetGridCenter(previousIndex);
            Vector2 currentPos = GetGridCenter(currentIndex);
            Vector2 nextPos = GetGridCenter(nextIndex);

            Vector2 pToC;
            pToC = new Vector2 {
                X = currentPos.X - previousPos.X,
                Y = currentPos.Y - previousPos.Y
            };

            Vector2 cToN;
            cToN = new Vector2 {
                X = nextPos.X  - currentPos.X,
                Y = nextPos.Y  - currentPos.Y
            };

            // The sign of the 2D cross product gives the turn: moving +X then +Y, pToC (200, 0)
            // and cToN (0, 200) give 40000, while a straight run gives 0.
            float crossProductZ = (pToC.X * cToN.Y) - (pToC.Y * cToN.X);
            
            float angleMod = 0;

            bool flipWaypoints = false;
            if (overrideHull == null)
            {
                // Both turn directions draw from ClockwiseSegments; the negative case rotates the
                // piece a further quarter turn through angleMod and has its waypoints reversed in
                // CommitTrack.
                if (crossProductZ > 0)
                {
                    segment = HullManager.ClockwiseSegments[MissionManager.Rand.Next(HullManager.ClockwiseSegments.Count)];
                }
                else if (crossProductZ < 0)
                {
                    segment = HullManager.ClockwiseSegments[MissionManager.Rand.Next(HullManager.ClockwiseSegments.Count)];
                    angleMod = MathHelper.PiOver2;
                    flipWaypoints = true;
                }
                else
                {
                    segment = HullManager.StraightTrackSegments[MissionManager.Rand.Next(HullManager.StraightTrackSegments.Count)];
                }
            }
            else
            {
                segment = overrideHull;
            }

            Positions.Add(currentPos);
            // Rotation follows the incoming direction with Y negated: pToC (200, 0) gives 0 and
            // (0, 200) gives -pi/2, and flipped turns subtract another pi/2.
            Rotations.Add((float)Math.Atan2(-pToC.Y, pToC.X) - angleMod);
            FlipWaypoints.Add(flipWaypoints);
            TrackHulls.Add(segment);
            // Marking the cell used and shifting Previous and Current here is what advances the
            // walk; PlaceStartSegment relies on it to set up the first step.
            UsedGridIndices.Add(currentIndex);
            PreviousGridIndex = currentIndex;
            CurrentGridIndex = nextIndex;
        }

        /// <summary>
        /// Scores a step from currentIndex to nextIndex, lower being better: the shared edge's
        /// distance to the curve is scaled by up to 2.5 depending on how well the step direction
        /// agrees with a tangent of the GraphScale ellipse near the current cell, which keeps the
        /// walk circling one way round.
        /// </summary>
        private float GetDistanceWeightOfIndices(int currentIndex, int nextIndex)
        {
            Vector2 gridCenter = GetGridCenter(currentIndex);
            Vector2 closestPoint = MathUtil.FindPointOnEllipseClosestToPoint(Vector2.Zero, GraphScale, gridCenter);
            float closestPointAngle = (float)Math.Atan2(closestPoint.Y, closestPoint.X);
            // The tangent is built as (sin theta * GraphScale.X, -cos theta * GraphScale.Y) from
            // the angle theta of the nearest ellipse point, then normalized.
            Vector2 ellipsePointTangentV2 = new Vector2(
                x: (float)Math.Sin(closestPointAngle) * GraphScale.X,
                y: (float)-Math.Cos(closestPointAngle) * GraphScale.Y
                );
            ellipsePointTangentV2.Normalize();

            Vector2 edgeCenter = GetGridEdgeCenter(currentIndex, nextIndex);
            Vector2 edgeCenterToCurrentGridCenter = edgeCenter - gridCenter;
            edgeCenterToCurrentGridCenter.Normalize();

            float distance = GetFunctionDistanceFromPoint(edgeCenter);
            float angleCheck = (edgeCenterToCurrentGridCenter.X * ellipsePointTangentV2.X + edgeCenterToCurrentGridCenter.Y * ellipsePointTangentV2.Y);
            // The dot product of two unit vectors lies in -1 to 1, so with distance 100 a step
            // along the tangent scores 100, a perpendicular one 175 and a reversed one 250.
            distance = MathHelper.Lerp(distance, distance * 2.5f, 1f - (angleCheck * 0.5f + 0.5f));
            return distance;
        }

        /// <summary>
        /// Spawns the recorded pieces in track order; each piece's position and rotation go into
        /// the inherited Position and Rotation because DoCommonSuperEntityLogic reads them, and
        /// that call must come before AddPowerUpsToLastTrackPiece because it sets the SuperEntity
        /// that method decorates.
        /// </summary>
        public void CommitTrack()
        {
            Waypoints = new List<Waypoint[]>();
            for (int i = 0; i < Positions.Count; i++)
            {
                EntityManager.TrackSegment.Hull = TrackHulls[i];
                TrackSegment trackSeg = EntityManager.GetLocalEntityByID(EntityManager.TrackSegment.ID) as TrackSegment;

                this.Position = Positions[i];
                this.Rotation = Rotations[i];

                DoCommonSuperEntityLogic(trackSeg, 0f);
                AddPowerUpsToLastTrackPiece();

                // Pieces placed with the flipped turn add their waypoint arrays in reverse order,
                // following the flag set in PlaceTrackSegment.
                if (!FlipWaypoints[i])
                {
                    for (int j = 0; j < trackSeg.Waypoints.Length; j++)
                    {
                        Waypoints.Add(trackSeg.Waypoints[j]);
                    }
                }
                else
                {
                    for (int j = trackSeg.Waypoints.Length - 1; j >= 0 ; j--)
                    {
                        Waypoints.Add(trackSeg.Waypoints[j]);
                    }
                }

                // Only the first piece is announced as "raceStart", together with any UIDs its
                // power-ups just added; clearing afterwards keeps those out of the "raceTrack"
                // event raised later by the base class, while with no handler attached all UIDs
                // reach that later event.
                if (i == 0 && EventManager.OnSpawnAction != null)
                { 
                    SpawnUIDs.Add(trackSeg.UID);
                    EventManager.OnSpawnAction("raceStart", SpawnUIDs);
                    SpawnUIDs.Clear();
                }
            }
        }

        /// <summary>
        /// Works on the piece most recently set as SuperEntity and considers only attach nodes
        /// starting with "pow", case-insensitively; a node is kept when NextDouble is not above
        /// OffsetMultiplier times PowerUpChanceMultiplier, e.g. 0.5 and 1 keep it about half the
        /// time, and a product of 1 or more keeps it always.
        /// </summary>
        private void AddPowerUpsToLastTrackPiece()
        {
            TrackSegment track = SuperEntity as TrackSegment;
            foreach (string attachName in SuperEntity.Hull.EntityAttachNodes.Keys)
            {
                string shortAttach = attachName.Substring(0, Math.Min(3, attachName.Length));
                if (String.Compare(shortAttach, "pow", StringComparison.OrdinalIgnoreCase) != 0) { continue; }
                if (MissionManager.Rand.NextDouble() > SuperEntity.Hull.EntityAttachNodes[attachName].OffsetMultiplier * PowerUpChanceMultiplier) { continue; }

                // The node is registered on the track before its type letter is checked, so it is
                // recorded even when no case below matches.
                track.AddPowerUpNodeName(attachName);

                int rand;
                // The character after "pow" picks the type and is matched case-sensitively: X
                // draws one of the three at random, S speed, W weapons, R repair.
                char thirdChar = attachName[3];
                switch (thirdChar)
                {
                    case 'X':
                        rand = MissionManager.Rand.Next(3);

                        switch (rand)
                        {
                            case 0: AddSpeedPowerUp(attachName); continue;
                            case 1: AddWeaponsPowerUp(attachName); continue;
                            case 2: AddRepairPowerUp(attachName); continue;
                        }
                        break;
                    case 'S': AddSpeedPowerUp(attachName); continue;
                    case 'W': AddWeaponsPowerUp(attachName); continue;
                    case 'R': AddRepairPowerUp(attachName); continue;
                }
            }
        }

        /// <summary>
        /// Each power-up is a dummy platform with one extra item, attached to the given node with
        /// piloting 0 and priority scaled by Epsilon.
        /// </summary>
        private void AddSpeedPowerUp(string nodeName)
        {
            AIShip dummy = CommonPowerUpPlatformCreation();
            dummy.Equip(EquipmentManager.Race_SpeedPowerUp);

            DoCommonAttachLogic(dummy, 0f, MathUtil.Epsilon, nodeName);
        }

        private void AddWeaponsPowerUp(string nodeName)
        {
            AIShip dummy = CommonPowerUpPlatformCreation();
            dummy.Equip(EquipmentManager.Race_WeaponsPowerUp);

            DoCommonAttachLogic(dummy, 0f, MathUtil.Epsilon, nodeName);
        }

        private void AddRepairPowerUp(string nodeName)
        {
            AIShip dummy = CommonPowerUpPlatformCreation();
            dummy.Equip(EquipmentManager.Race_RepairPowerUp);

            DoCommonAttachLogic(dummy, 0f, MathUtil.Epsilon, nodeName);
        }

        /// <summary>
        /// Fetches a local AI dummy and fits it with a clone of the power-up platform hull and a
        /// fixed loadout before the caller adds the specific power-up.
        /// </summary>
        private AIShip CommonPowerUpPlatformCreation()
        {
            AIShip dummy = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            dummy.SetHull(HullManager.PowerUpPlatform.Clone());
            dummy.Equip(EquipmentManager.E_M_AttachedEngine);
            dummy.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2);
            dummy.Equip(EquipmentManager.HS_BasicHeatSink);
            dummy.Equip(EquipmentManager.MN_PowerHubWithoutReload);

            dummy.IsSuperEntity = true;
            return dummy;
        }

        // component methods /////////////
        public override EventAction Clone()
        {
            // Setting the static flag makes the new instance's constructor load segment hulls for
            // its difficulty.
            ACreateRaceTrack.LoadAssets = true;
            return new ACreateRaceTrack(
                RaceDifficulty,
                InnerRadiusMin,
                InnerRadiusMax,
                CosFreqMin,
                CosFreqMax,
                SinFreqMin,
                SinFreqMax,
                NumRacers,
                PowerUpChanceMultiplier,
                UseClientManagerRandForParams);
        }

        public override string ToString()
        {
            return "[ACreateRaceTrack]";
        }

        public static bool LoadAssets = false;
    }
}
