/*
 * Spawns world objects either in rows (Grid) or in rings (Circle), by calling the base AWObject
 * spawn once per element with SpawnLocation set first. In a Grid, each ShapeData entry lays its
 * elements along Direction centred on CenterStartPos, and each later entry steps sideways by
 * PerpOffsetLength. In a Circle, each entry spaces its elements evenly around CenterStartPos, and
 * the radius starts at LengthPerElement and is multiplied by PerpOffsetLength per entry. The whole
 * pattern repeats RepeatPattern times, and the UIDs from every spawn are gathered into SpawnUIDs.
 * Clone sets a static flag so that the next constructor preloads the entries' models.
 */
using System;
using System.Collections.Generic;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AWObjectShape : AWObject
    {
        #region Static Variables

        //----------------------------------------

        static bool LoadAssets = false;

        #endregion

        #region Instance Fields

        //----------------------------------------

        public WObjectShapeType ShapeType;

        /// <summary>
        /// This is the centre of each Grid row and of every Circle ring.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 CenterStartPos;
        public Microsoft.Xna.Framework.Vector2 Direction;
        /// <summary>
        /// In a Grid this is the spacing between elements. In a Circle it is the starting ring
        /// radius.
        /// </summary>
        public float LengthPerElement;
        /// <summary>
        /// In a Grid this is the sideways step between rows. In a Circle it is the factor applied
        /// to the radius after each entry.
        /// </summary>
        public float PerpOffsetLength;
        /// <summary>
        /// This is how many times the whole set of entries is laid out. A value of 0 spawns
        /// nothing.
        /// </summary>
        public byte RepeatPattern;

        public WObjectShapeData[] ShapeData;

        #endregion //Instance Fields

        #region Constructors

        //----------------------------------------

        public AWObjectShape(WObjectShapeType shapeType, string spawnName, ETargets spawnRelativeTo, Microsoft.Xna.Framework.Vector2 centerStartPos,
            Microsoft.Xna.Framework.Vector2 direction, float lengthPerElement, float perpOffsetLength, byte repeatPattern, params WObjectShapeData[] shapeData)
            : base(spawnName, spawnRelativeTo, centerStartPos, shapeData[0].ObjectData, 0, 1, 1)
        {
            // The base constructor receives shapeData[0].ObjectData, so at least one entry is
            // required.
            ShapeType = shapeType;
            CenterStartPos = centerStartPos;
            Direction = direction;
            LengthPerElement = lengthPerElement;
            PerpOffsetLength = perpOffsetLength;
            ShapeData = shapeData;
            RepeatPattern = repeatPattern;


            // The flag is cleared after preloading, so only the first construction after a Clone
            // loads the models.
            if (LoadAssets)
            {
                for (int i = 0; i < ShapeData.Length; i++)
                {
                    if (ShapeData[i].ObjectData.ModelNames != null)
                    {
                        for (int j = 0; j < ShapeData[i].ObjectData.ModelNames.Length; j++)
                            Graphics.ThreeDimensional.Models.AttachedModels.SimpleModelManager.GetModelByName(ShapeData[i].ObjectData.ModelNames[j]);
                    }
                }

                LoadAssets = false;
            }
        }

        #endregion //Constructors

        #region Logic

        //----------------------------------------

        public override void DoActionLocal()
        {
            List<ushort> newUIDsList = new List<ushort>();

            switch (ShapeType)
            {
                case WObjectShapeType.Grid:

                    //Calculate start point and offset
                    Microsoft.Xna.Framework.Vector2 startLoc;
                    // This rotates Direction 90° counterclockwise and scales it. For example,
                    // Direction (1,0) with PerpOffsetLength 50 gives (0,50).
                    Microsoft.Xna.Framework.Vector2 perpOffset = (new Microsoft.Xna.Framework.Vector2(-Direction.Y, Direction.X)) * PerpOffsetLength;
                    Microsoft.Xna.Framework.Vector2 offset = new Microsoft.Xna.Framework.Vector2();

                    for (int offsetShape = 0; offsetShape < RepeatPattern; offsetShape++)
                    {
                        for (int shape = 0; shape < ShapeData.Length; shape++)
                        {
                            //Set attributes
                            Data = ShapeData[shape].ObjectData;
                            // This backs up half a row from the centre. For example, centre (0,0),
                            // Direction (1,0), spacing 20 and 5 elements give a start of (-50,0)
                            // and spawns at x = -50, -30, -10, 10 and 30.
                            startLoc = CenterStartPos - ((Direction * LengthPerElement) * ShapeData[shape].GetNumElements(this) * 0.5f) + offset;

                            for (int i = 0; i < ShapeData[shape].GetNumElements(this); i++)
                            {
                                SpawnLocation = startLoc;
                                // The base spawn places GetNumEntities() (1) entity at
                                // GetSpawnLocations(), which is SpawnLocation. The loop below
                                // collects whatever SpawnUIDs holds after the call.
                                base.DoActionLocal();

                                for (int j = 0; j < SpawnUIDs.Count; j++)
                                    newUIDsList.Add(SpawnUIDs[j]);

                                startLoc += (Direction * LengthPerElement);
                            }

                            // The offset is never reset, so rows keep stepping sideways across
                            // repeats. With 2 entries and 2 repeats, rows sit at 0, 1, 2 and 3
                            // times perpOffset.
                            offset += perpOffset;
                        }
                    }
                    break;

                case WObjectShapeType.Circle:

                    // A zero Direction is replaced by a random unit vector and stored in the
                    // field, so later calls reuse that same angle.
                    if (Direction.LengthSquared() == 0.0f)
                        Direction = Util.MathUtil.GetRandomUnitVector2(ClientManager.Rand);

                    Microsoft.Xna.Framework.Vector2 pos = Direction;
                    float length = LengthPerElement;

                    for (int offsetShape = 0; offsetShape < RepeatPattern; offsetShape++)
                    {
                        for (int shape = 0; shape < ShapeData.Length; shape++)
                        {
                            // Each entry restarts from Direction, so the first element of every
                            // ring lines up on the same bearing.
                            pos = Direction;

                            //Set attributes
                            Data = ShapeData[shape].ObjectData;

                            // The angle between elements is 2π divided by the count. For example,
                            // 4 elements give 90° steps.
                            float rotationAmount = Microsoft.Xna.Framework.MathHelper.TwoPi / ShapeData[shape].GetNumElements(this);

                            float rotCos = (float)Math.Cos(rotationAmount);
                            float rotSin = (float)Math.Sin(rotationAmount);

                            for (int i = 0; i < ShapeData[shape].GetNumElements(this); i++)
                            {
                                // Direction is not normalized here, so the actual radius is length
                                // times Direction's magnitude.
                                SpawnLocation = CenterStartPos + (pos) * (length);
                                base.DoActionLocal();

                                for (int j = 0; j < SpawnUIDs.Count; j++)
                                    newUIDsList.Add(SpawnUIDs[j]);

                                pos = Util.MathUtil.RotateVector2(pos, rotCos, rotSin);
                            }

                            // The radius compounds across entries and repeats. For example,
                            // LengthPerElement 100 and PerpOffsetLength 1.5 give rings of 100,
                            // 150, 225 and so on.
                            length *= PerpOffsetLength;
                        }
                    }
                    break;
            }

            // SpawnUIDs ends up holding every UID spawned during this whole call, not just the
            // last element's.
            SpawnUIDs.Clear();
            for (int i = 0; i < newUIDsList.Count; i++)
                SpawnUIDs.Add(newUIDsList[i]);

            // This is the single activation count for the call. IncrementNumActivations is left
            // empty, so the per-element base calls add nothing.
            NumActivations++;
        }

        protected override byte GetNumEntities()
        {
            return 1;
        }

        protected override Microsoft.Xna.Framework.Vector2[] GetSpawnLocations(Microsoft.Xna.Framework.Vector2 center)
        {
            return new Microsoft.Xna.Framework.Vector2[] { SpawnLocation };
        }

        /// <summary>
        /// It is empty so the repeated base.DoActionLocal calls don't each count as an activation.
        /// </summary>
        protected override void IncrementNumActivations()
        {
        }

        #endregion //Logic

        #region Misc. Methods

        //----------------------------------------

        public override EventAction Clone()
        {
            // Setting the flag here makes the constructor below preload the models of every
            // ShapeData entry.
            LoadAssets = true;
            // NumSpawnDelta is copied explicitly. The ShapeData array itself is shared with the
            // copy.
            return new AWObjectShape(ShapeType, Name, SpawnRelativeTo, CenterStartPos, Direction, LengthPerElement, PerpOffsetLength, RepeatPattern, ShapeData) { NumSpawnDelta = NumSpawnDelta };
        }

        public override string ToString()
        {
            return "[AWObjectShape]";
        }

        #endregion //Misc. Methods
    }
}
