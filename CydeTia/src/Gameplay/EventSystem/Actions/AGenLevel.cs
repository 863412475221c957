/*
 * An event action that fills a rectangle of level grid cells with super entities. It scans columns
 * and rows in steps, and wherever a GridScale by GridScale block is free it moves itself to the
 * block's centre, optionally picks a random quarter-turn rotation, spawns a super entity from the
 * factory delegate, optionally adds a constant spin and runs the attach delegate, then records the
 * occupation. Asset loading runs through the static LoadAssets flag, which Clone sets and the next
 * constructor clears after calling LoadMethod.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	public class AGenLevel : ASpawnSuperEntity
	{
	    /// <summary>
	    /// When true, the next constructed instance calls LoadMethod and resets it, so one load
	    /// follows each Clone.
	    /// </summary>
	    public static bool LoadAssets;

	    protected VoidDelegate LoadMethod;
	    protected ConstructParam<AIShip> GetSuperEntityLogic;
	    protected float SuperAngVel;
        protected DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string,object>> AttachLogic;

	    public Dictionary<string, object> SuperData;
	    public Dictionary<string, object> AttachData;

        public bool RandomRotation;
	    
	    public ushort StartColumn;
	    public ushort StartRow;
        public ushort Columns;
        public ushort Rows;
        public ushort GridScale;

        /// <summary>
        /// When true the scan steps one cell at a time, though each placed block is still GridScale
        /// wide.
        /// </summary>
        public bool FineGrain; //Does not obey GridScale

	    public AGenLevel(string name, float rotation, ushort startColumn, ushort startRow, ushort columns, ushort rows, VoidDelegate load, 
            ConstructParam<AIShip> getSuperEntity,
            DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string,object>> attachLogic = null, Dictionary<string, object> superEntParams = null, Dictionary<string,object> attachParams = null,
            bool allowRandomRotation = false,
            FactionType faction = FactionType.FreeLancers, ushort gridScale = 1, float superAngVel = 0)
            : base(Vector2.Zero, rotation, faction, 1, name)
		{
            StartColumn = startColumn;
            StartRow = startRow;
		    Columns = columns;
		    Rows = rows;
		    GridScale = gridScale;
            LoadMethod = load;
            GetSuperEntityLogic = getSuperEntity;
            SuperAngVel = superAngVel;
            AttachLogic = attachLogic;
            SuperData = superEntParams;
            AttachData = attachParams;
            RandomRotation = allowRandomRotation;

	        if (LoadAssets)
	        {
	            if (LoadMethod != null) LoadMethod();
                LoadAssets = false;
	        }
		}
		
		protected override void DoUniqueActionLocal()
		{
		    // Example: GridScale 2 and Columns 6 visit offsets 0, 2 and 4; with FineGrain every
		    // offset is tried.
		    ushort increment = FineGrain ? (ushort)1 : GridScale;
            List<Ushort2> occupationData = new List<Ushort2>();
            for (ushort column = StartColumn; column < StartColumn + Columns;column+=increment)
            {
                for (ushort row = StartRow; row < StartRow + Rows; row+= increment)
                {
                    // Cells left from this row and column to the range's end; with Rows 5,
                    // GridScale 2 and row at offset 4, curRows is 1 and the block cannot fit.
                    ushort curRows = (ushort)(Rows - (row - StartRow));
                    ushort curCols = (ushort)(Columns - (column - StartColumn));
                    // This break only leaves the row loop; the column loop goes on and breaks
                    // again once columns run short.
                    if (curRows < GridScale || curCols < GridScale) break;
                    // The same list goes to every placement check and to Level.Occupy after each
                    // placement.
                    if (Level.CheckValidPlacement(occupationData, column, row, GridScale, GridScale))
                    {
                        // Position and Rotation are set on this action before the spawn call.
                        Position = Level.GetGridRect(MissionManager.CurrentMission.Boundaries, column, GridScale, row,
                            GridScale).Center;
                        if (RandomRotation)
                        {
                            // A random angle in 0 to 2pi is rounded to a multiple of pi/2, e.g.
                            // 2.0 rad becomes pi/2.
                            Rotation = MathUtil.RoundToNearestMultipleOf((float) MissionManager.Rand.NextDouble() * MathHelper.TwoPi,
                                MathHelper.PiOver2);
                        }
                        DoCommonSuperEntityLogic(GetSuperEntityLogic(SuperData));

                        if (SuperAngVel != 0f)
                        {
                            // Keyed by the new entity's UID, this adds SuperAngVel times the
                            // time-smoothing multiplier to its rotation on each special-case
                            // update.
                            ClientManager.SpecialCaseUpdates.Add(SuperEntity.UID,
                                e => e.SimulationState.Rotation += SuperAngVel*ClientManager.TimeSmoothMultiplier);
                        }
                        if (AttachLogic != null) AttachLogic(this, AttachData);
                        
                        Level.Occupy(occupationData);
                    }
                }
            }
		}

	    public override void ReadActivationPacket()
	    {

	    }

        public override EventAction Clone()
		{
		    LoadAssets = true;
            // FineGrain is not a constructor argument, so the initializer copies it.
            return new AGenLevel(Name, Rotation, StartColumn, StartRow, Columns, Rows, LoadMethod, GetSuperEntityLogic, AttachLogic, SuperData, AttachData,
                RandomRotation, Faction, GridScale, SuperAngVel) {FineGrain = FineGrain};
		}

	    public override string ToString()
	    {
	        return "[AGenLevel] - StartColumn: " + StartColumn + ", StartRow: " + StartRow + ", Columns: " + Columns + ", Rows: " +
	               Rows + ", GridScale: " + GridScale + ", RandomRotation: " + RandomRotation + ", AngVel: " + SuperAngVel;
	    }
	}
}
