/*
 * Lays out child controls in a rows-by-columns grid inside a rectangle that uses Y-up coordinates,
 * and can also draw a textured frame around it, with borders between cells. A constructor turns
 * row and column size ratios into normalized fractions in ParseGridDefinitions. Graphic grids then
 * fill a flat UIRectData array with fixed texture, tint and direction data in SetUIRectConstants.
 * UpdateDisplayRect recomputes every cell rectangle and border piece from the current display
 * rectangle and passes each cell rectangle to its child. Cursor, alpha, visibility, manager and
 * colour calls are forwarded to every non-null cell of the Controls array, so that array is the
 * one record of which children the grid owns.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
	/// <summary>
	/// A container whose cells are sized by ratio, not by absolute size; every layout value is
	/// refreshed only when UpdateDisplayRect runs.
	/// </summary>
	public class UIGrid : UIControl
	{
		/// <summary>
		/// Counted up from zero by ParseGridDefinitions, which sets the bounds of every row/column
		/// loop and of the Controls and ContentRects arrays.
		/// </summary>
		public int NumRows;
		public int NumColumns;

		/// <summary>
		/// UIRectData layout for graphic grids: 0-3 outer sides, 4-7 corners, 8 background, then
		/// intersections, row borders and column borders in that order, each block starting at its
		/// start index.
		/// </summary>
		public int IntersectionStartIndex;
		public int NumIntersections;

		public int ColumnBorderStartIndex;
		public int NumColumnBorders;

		public int RowBorderStarterIndex;
		public int NumRowBorders;

		/// <summary>
		/// Fractions of the content height (rows) and width (columns); each array sums to 1 after
		/// ParseGridDefinitions.
		/// </summary>
		public float[] RowDefinitions;
		public float[] ColumnDefinitions;

		/// <summary>
		/// Display rectangle minus the outer border on every side; cells are carved out of it.
		/// </summary>
		public RectangleF MainContentRect;
		/// <summary>
		/// Per-cell rectangles after the gaps for center borders are taken out, indexed [row,
		/// column] like Controls.
		/// </summary>
		public RectangleF[,] ContentRects;
		public UIControl[,] Controls;

		/// <summary>
		/// False for grids built without border data; their UIRectData is empty and every drawing
		/// step is skipped.
		/// </summary>
		public bool IsGraphic;

		public float BorderWidth;
		/// <summary>
		/// BorderWidth is a Y extent; this is the same thickness in X units, scaled by the inverse
		/// aspect ratio.
		/// </summary>
		public float BorderWidthHorizontal;
		public float CenterBorderWidth; // actual width between children not including borders, above height, below is horizontal
		public float CenterBorderWidthHorizontal;
		/// <summary>
		/// Half the gap between neighbouring cells; each cell next to a gap gives up this much, so
		/// the two halves together make the full gap.
		/// </summary>
		private float HalfCenterBorderWidth;
		private float HalfCenterBorderWidthHorizontal;

		public Color CenterBorderTint;
		public Color CenterBorderTintCursorOver;

		/// <summary>
		/// When set, UpdateDisplayRect clamps the position into [-1, 1] and trims the size so the
		/// right and bottom edges stay within 1 and -1.
		/// </summary>
		public bool InsureWithinScreenBounds;

		/// <summary>
		/// Result of the latest CheckCursorCollision, read by OnCursorOut to decide whether
		/// children need a cursor-out.
		/// </summary>
		public int CollidedPreviousFrame;

		#region Initialize / Load UI

		/// <summary>
		/// Builds a grid with no drawn frame and with equal-sized rows and columns; border widths
		/// stay zero, so cells touch.
		/// </summary>
		public UIGrid(int numRows, int numColumns, UIGameScreen owningScreen = null)
		{
			OwningScreen = owningScreen;

			// At least one row and one column are always made, so zero or negative counts give a
			// 1x1 grid.
			numRows = (int)MathHelper.Max(1, numRows);
			numColumns = (int)MathHelper.Max(1, numColumns);

			var gridDefinitions = new GridDefinition[numRows + numColumns];

			for (int i = 0; i < numRows; i++)
			{
				gridDefinitions[i] = new GridDefinition(PartitionType.Row, 1f);
			}
			for (int j = numRows; j < gridDefinitions.Length; j++)
			{
				gridDefinitions[j] = new GridDefinition(PartitionType.Column, 1f);
			}

			// The false flag leaves UIRectData empty, so SetUIRectConstants must not be called for
			// this grid.
			ParseGridDefinitions(gridDefinitions, false);
		}
		public UIGrid(UIGameScreen owningScreen, params GridDefinition[] gridDefinitions)
		{
			OwningScreen = owningScreen;

			ParseGridDefinitions(gridDefinitions, false);
		}
		/// <summary>
		/// Builds a drawn grid whose ratios come from gridDefinitions, rows and columns told apart
		/// by each definition's Type.
		/// </summary>
		public UIGrid(BlendType blendType,
			float borderWidth, Color borderTint, Color borderTintCursorOver,
			float centerBorderWidth, Color centerBorderTint, Color centerBorderTintCursorOver,
			string borderAnimation, string borderCornerAnimation, string centerBorderAnimation, string intersectionAnimation,
			string backgroundAnimation, Color backgroundColor,
			UIGameScreen owningScreen, params GridDefinition[] gridDefinitions)
		{
			Blend = blendType;
			BorderWidth = borderWidth;
			// Widths are set before ParseGridDefinitions and SetUIRectConstants because
			// SetUIRectConstants copies them into the border pieces.
			BorderWidthHorizontal = borderWidth * ClientManager.InverseAspectRatio;
			Tint = borderTint;
			TintCursorOver = borderTintCursorOver;
			CenterBorderWidth = centerBorderWidth;
			CenterBorderWidthHorizontal = centerBorderWidth * ClientManager.InverseAspectRatio;
			HalfCenterBorderWidth = CenterBorderWidth * .5f;
			HalfCenterBorderWidthHorizontal = HalfCenterBorderWidth * ClientManager.InverseAspectRatio;
			CenterBorderTint = centerBorderTint;
			CenterBorderTintCursorOver = centerBorderTintCursorOver;

			OwningScreen = owningScreen;

			// Must come before SetUIRectConstants, which relies on the UIRectData array and start
			// indices this call creates.
			ParseGridDefinitions(gridDefinitions, true);

			SetUIRectConstants(SpriteSheetManager.UISheet.Animations[borderAnimation], SpriteSheetManager.UISheet.Animations[borderCornerAnimation],
				SpriteSheetManager.UISheet.Animations[centerBorderAnimation], SpriteSheetManager.UISheet.Animations[intersectionAnimation],
				SpriteSheetManager.UISheet.Animations[backgroundAnimation], backgroundColor);
		}
		public UIGrid(
			BlendType blendType, UITheme theme, UIGameScreen owningScreen, params GridDefinition[] gridDefinitions
			)
			: this(blendType, theme.BorderWidth, theme.BorderTint, theme.BorderHighlight,
			theme.CenterBorderWidth, theme.CenterBorderTint, theme.CenterBorderHighlight,
			theme.Border, theme.BorderCorner, theme.CenterBorder, theme.Intersection, theme.Background, theme.BackgroundTint, owningScreen, gridDefinitions)
		{ }
		/// <summary>
		/// Same as the definition-based graphic constructor, but builds equal row and column
		/// definitions from counts clamped to at least 1.
		/// </summary>
		public UIGrid(BlendType blendType,
			float borderWidth, Color borderTint, Color borderTintCursorOver,
			float centerBorderWidth, Color centerBorderTint, Color centerBorderTintCursorOver,
			string borderAnimation, string borderCornerAnimation, string centerBorderAnimation, string intersectionAnimation,
			string backgroundAnimation, Color backgroundColor,
			UIGameScreen owningScreen, int numRows, int numColumns)
		{
			OwningScreen = owningScreen;

			numRows = (int)MathHelper.Max(1, numRows);
			numColumns = (int)MathHelper.Max(1, numColumns);

			var gridDefinitions = new GridDefinition[numRows + numColumns];

			for (int i = 0; i < numRows; i++)
			{
				gridDefinitions[i] = new GridDefinition(PartitionType.Row, 1f);
			}
			for (int j = numRows; j < gridDefinitions.Length; j++)
			{
				gridDefinitions[j] = new GridDefinition(PartitionType.Column, 1f);
			}

			Blend = blendType;
			BorderWidth = borderWidth;
			BorderWidthHorizontal = borderWidth * ClientManager.InverseAspectRatio;
			Tint = borderTint;
			TintCursorOver = borderTintCursorOver;
			CenterBorderWidth = centerBorderWidth;
			CenterBorderWidthHorizontal = centerBorderWidth * ClientManager.InverseAspectRatio;
			HalfCenterBorderWidth = CenterBorderWidth * .5f;
			HalfCenterBorderWidthHorizontal = HalfCenterBorderWidth * ClientManager.InverseAspectRatio;
			CenterBorderTint = centerBorderTint;
			CenterBorderTintCursorOver = centerBorderTintCursorOver;

			ParseGridDefinitions(gridDefinitions, true);

			SetUIRectConstants(SpriteSheetManager.UISheet.Animations[borderAnimation], SpriteSheetManager.UISheet.Animations[borderCornerAnimation],
				SpriteSheetManager.UISheet.Animations[centerBorderAnimation], SpriteSheetManager.UISheet.Animations[intersectionAnimation],
				SpriteSheetManager.UISheet.Animations[backgroundAnimation], backgroundColor);
		}
		public UIGrid(
			BlendType blendType, UITheme theme, int numRows, int numColumns, UIGameScreen owningScreen = null
			)
			: this(blendType, theme.BorderWidth, theme.BorderTint, theme.BorderHighlight,
			theme.CenterBorderWidth, theme.CenterBorderTint, theme.CenterBorderHighlight,
			theme.Border, theme.BorderCorner, theme.CenterBorder, theme.Intersection, theme.Background, theme.BackgroundTint, owningScreen, numRows, numColumns)
		{ }

		/// <summary>
		/// Counts rows and columns, turns their raw ratios into fractions of the whole, allocates
		/// cell arrays, and for graphic grids sizes UIRectData to hold every border piece.
		/// </summary>
		private void ParseGridDefinitions(GridDefinition[] gridDefinitions, bool isGraphic)
		{
			IsGraphic = isGraphic;
			IsContainer = true;

			int rowCount = 0, colCount = 0;

			//number of  rows and columns and retrieve total ratio
			float wholeRowRatio = 0f, wholeColumnRatio = 0f;
			for (int i = 0; i < gridDefinitions.Length; i++)
			{
				if (gridDefinitions[i].Type == PartitionType.Row)
				{
					// Counts start from the fields' current value, so this is meant to run once
					// per grid.
					NumRows++;
					wholeRowRatio += gridDefinitions[i].SizeRatio;
				}
				else
				{
					NumColumns++;
					wholeColumnRatio += gridDefinitions[i].SizeRatio;
				}
			}

			//normalize total ratios
			wholeRowRatio = 1f / wholeRowRatio;
			wholeColumnRatio = 1f / wholeColumnRatio;

			//initialize grid size arrays
			RowDefinitions = new float[NumRows];
			ColumnDefinitions = new float[NumColumns];
			ContentRects = new RectangleF[NumRows, NumColumns];
			Controls = new UIControl[NumRows, NumColumns];

			//normalize and store individual ratios
			for (int i = 0; i < gridDefinitions.Length; i++)
			{
				if (gridDefinitions[i].Type == PartitionType.Row)
				{
					// rowCount and colCount keep each kind in its definition order, whatever the
					// mix of rows and columns in the input.
					RowDefinitions[rowCount++] = gridDefinitions[i].SizeRatio * wholeRowRatio;
				}
				else
				{
					ColumnDefinitions[colCount++] = gridDefinitions[i].SizeRatio * wholeColumnRatio;
				}
			}
			//count needed sizes for visual components
			if (IsGraphic)
			{
				// Slots 0-8 are the four sides, four corners and background. For 3 rows and 2
				// columns: 2 intersections at 9-10, row borders start at 11 with 2*2=4 slots,
				// column borders start at 15 with 3*1=3 slots, 18 in total.
				IntersectionStartIndex = 9;
				NumIntersections = (NumRows - 1) * (NumColumns - 1);

				RowBorderStarterIndex = IntersectionStartIndex + NumIntersections;
				NumRowBorders = (NumRows - 1) * NumColumns;

				ColumnBorderStartIndex = RowBorderStarterIndex + NumRowBorders;
				NumColumnBorders = NumRows * (NumColumns - 1);

				// One slot per piece, so the array length is fixed by the row and column counts
				// from here on.
				UIRectData = new VertexUIRect[ColumnBorderStartIndex + NumColumnBorders];
			}
			else
			{
				UIRectData = new VertexUIRect[0];
			}
		}
		/// <summary>
		/// Writes the parts of each border piece that do not change with size (texture, tint,
		/// direction, thickness), using the first frame of each animation.
		/// </summary>
		private void SetUIRectConstants(AnimationData2D borderAnimation, AnimationData2D borderCornerAnimation, AnimationData2D centerBorderAnimation, AnimationData2D intersectionAnimation,
			AnimationData2D backgroundAnimation, Color backgroundColor)
		{
			//border sides
			for (int i = 0; i < 4; i++)
			{
				UIRectData[i].TexCoordLoc = borderAnimation.Locations[0];
				UIRectData[i].TexCoordSize = borderAnimation.Size;
				UIRectData[i].ULength = 1;
				UIRectData[i].UOffset = 0;
				UIRectData[i].Tint = Tint;
			}

			//UIRectData[0] = TOP, [1] = LEFT, [2] = RIGHT, [3] = BOTTOM
			UIRectData[0].Direciton = new Vector2(1f, 0f);
			// Vertical sides take the horizontal width as their Height since their thickness runs
			// along X.
			UIRectData[0].Height = BorderWidth;
			UIRectData[1].Direciton = new Vector2(0f, 1f);
			UIRectData[1].Height = BorderWidthHorizontal;
			UIRectData[2].Direciton = new Vector2(0f, -1f);
			UIRectData[2].Height = BorderWidthHorizontal;
			UIRectData[3].Direciton = new Vector2(-1f, 0f);
			UIRectData[3].Height = BorderWidth;

			//border corners
			for (int i = 4; i < IntersectionStartIndex; i++)
			{
				UIRectData[i].TexCoordLoc = borderCornerAnimation.Locations[0];
				UIRectData[i].TexCoordSize = borderCornerAnimation.Size;
				UIRectData[i].ULength = 1;
				UIRectData[i].UOffset = 0;
				UIRectData[i].Tint = Tint;
			}

			//UIRectData[4] = TOP_LEFT, [5] = TOP_RIGHT, [6] = BOTTOM_LEFT, [7] = BOTTOM_RIGHT
			UIRectData[4].Direciton = new Vector2(1f, 0f);
			UIRectData[4].Height = BorderWidth;
			UIRectData[4].Length = BorderWidthHorizontal;
			UIRectData[5].Direciton = new Vector2(0f, -1f);
			UIRectData[5].Height = BorderWidthHorizontal;
			UIRectData[5].Length = BorderWidth;
			UIRectData[6].Direciton = new Vector2(0f, 1f);
			UIRectData[6].Height = BorderWidthHorizontal;
			UIRectData[6].Length = BorderWidth;
			UIRectData[7].Direciton = new Vector2(-1f, 0f);
			UIRectData[7].Height = BorderWidth;
			UIRectData[7].Length = BorderWidthHorizontal;

			//UIRectData[8] is Background constants
			UIRectData[8].Direciton = new Vector2(1f, 0f);
			UIRectData[8].TexCoordLoc = backgroundAnimation.Locations[0];
			UIRectData[8].TexCoordSize = backgroundAnimation.Size;
			UIRectData[8].ULength = 1;
			UIRectData[8].UOffset = 0;
			UIRectData[8].Tint = backgroundColor;

			//intersection
			for (int i = IntersectionStartIndex; i < RowBorderStarterIndex; i++)
			{
				UIRectData[i].Direciton = new Vector2(1f, 0f);
				UIRectData[i].TexCoordLoc = intersectionAnimation.Locations[0];
				UIRectData[i].TexCoordSize = intersectionAnimation.Size;
				UIRectData[i].ULength = 1;
				UIRectData[i].UOffset = 0;
				UIRectData[i].Tint = CenterBorderTint;
				UIRectData[i].Height = CenterBorderWidth;
				UIRectData[i].Length = CenterBorderWidthHorizontal;
			}

			//rows
			for (int i = RowBorderStarterIndex; i < ColumnBorderStartIndex; i++)
			{
				UIRectData[i].Direciton = new Vector2(1f, 0f);
				UIRectData[i].TexCoordLoc = centerBorderAnimation.Locations[0];
				UIRectData[i].TexCoordSize = centerBorderAnimation.Size;
				UIRectData[i].ULength = 1;
				UIRectData[i].UOffset = 0;
				UIRectData[i].Tint = CenterBorderTint;
				UIRectData[i].Height = CenterBorderWidth;
			}

			//columns
			for (int i = ColumnBorderStartIndex; i < UIRectData.Length; i++)
			{
				UIRectData[i].Direciton = new Vector2(0f, -1f);
				UIRectData[i].TexCoordLoc = centerBorderAnimation.Locations[0];
				UIRectData[i].TexCoordSize = centerBorderAnimation.Size;
				UIRectData[i].ULength = 1;
				UIRectData[i].UOffset = 0;
				UIRectData[i].Tint = CenterBorderTint;
				UIRectData[i].Height = CenterBorderWidthHorizontal;
			}
		}

		#endregion

		#region Handle

		/// <summary>
		/// Recomputes every size and position from the new display rectangle and then lays out each
		/// child in its cell; nothing here runs per frame.
		/// </summary>
		public override void UpdateDisplayRect(RectangleF rect)
		{
			base.UpdateDisplayRect(rect);

			//because we only need to compute this every time the resolution changes, we push that to UpdateDisplayRect
			//instead of putting it in Draw or Update, where we would be wasting new vector calculations each frame
			float borderWidth = BorderWidth, borderWidthHorizontal = BorderWidthHorizontal;

			//clamp to 0 so we can see what is going on when things move off screen
			DisplayRectangle.Size.X = MathHelper.Max(0f, DisplayRectangle.Size.X);
			DisplayRectangle.Size.Y = MathHelper.Max(0f, DisplayRectangle.Size.Y);

			// Coordinates run from -1 to 1 with Y pointing up, so the top-left is Position and the
			// bottom edge is Position.Y - Size.Y.
			if (InsureWithinScreenBounds)
			{
				//isure we are fully on-screen in case of weird aspect ratios
				DisplayRectangle.Position.X = MathHelper.Clamp(DisplayRectangle.Position.X, -1, 1);
				DisplayRectangle.Position.Y = MathHelper.Clamp(DisplayRectangle.Position.Y, -1, 1);
				float dif = DisplayRectangle.Position.X + DisplayRectangle.Size.X - 1;
				if (dif > 0)
					DisplayRectangle.Size.X -= dif;
				// Amount the bottom edge reaches below -1; with Position.Y 0.2 and Size.Y 1.5 the
				// bottom is at -1.3, dif is 0.3 and the height becomes 1.2.
				dif = (-1 - DisplayRectangle.Position.Y) + DisplayRectangle.Size.Y;
				if (dif > 0)
					DisplayRectangle.Size.Y -= dif;
			}

			//shrink border on small dimensions
			if (DisplayRectangle.Size.X < 2 * BorderWidthHorizontal)
			{
				borderWidthHorizontal = .5f * DisplayRectangle.Size.X;
			}
			if (DisplayRectangle.Size.Y < 2 * BorderWidth)
			{
				borderWidth = .5f * DisplayRectangle.Size.Y;
			}

			//get content size
			MainContentRect.Position.X = DisplayRectangle.Position.X + borderWidthHorizontal;
			MainContentRect.Position.Y = DisplayRectangle.Position.Y - borderWidth;
			MainContentRect.Size.X = DisplayRectangle.Size.X - (2f * borderWidthHorizontal);
			MainContentRect.Size.Y = DisplayRectangle.Size.Y - (2f * borderWidth);

			//border sides, corners and background
			if(IsGraphic)
			{
				// Each side's Length spans only the content edge; the corners cover the remaining
				// border squares at the ends.
				UIRectData[0].Length = MainContentRect.Size.X;
				UIRectData[0].Height = borderWidth;
				UIRectData[0].Position.X = MainContentRect.Position.X;
				UIRectData[0].Position.Y = MainContentRect.Position.Y + borderWidth;
				// ULength is how many times the texture repeats along the piece: length over
				// thickness, corrected by texture size, texture ratio and aspect ratio, so
				// stretching a side tiles the sprite instead of widening it.
				UIRectData[0].ULength = (UIRectData[0].Length * UIRectData[0].TexCoordSize.Y * UIManager.InverseTextureRatio)
					/ (UIRectData[0].Height * ClientManager.InverseAspectRatio * UIRectData[0].TexCoordSize.X);

				UIRectData[1].Length = MainContentRect.Size.Y;
				UIRectData[1].Height = borderWidthHorizontal;
				UIRectData[1].Position.X = MainContentRect.Position.X - borderWidthHorizontal;
				UIRectData[1].Position.Y = MainContentRect.Position.Y - MainContentRect.Size.Y;
				// Vertical pieces use AspectRatio where horizontal ones use InverseAspectRatio,
				// because their length is measured in Y units and their thickness in X units.
				UIRectData[1].ULength = (UIRectData[1].Length * UIRectData[1].TexCoordSize.Y * UIManager.InverseTextureRatio)
					/ (UIRectData[1].Height * ClientManager.AspectRatio * UIRectData[1].TexCoordSize.X);

				UIRectData[2].Length = MainContentRect.Size.Y;
				UIRectData[2].Height = borderWidthHorizontal;
				UIRectData[2].Position.X = MainContentRect.Position.X + MainContentRect.Size.X + (borderWidthHorizontal);
				UIRectData[2].Position.Y = MainContentRect.Position.Y;
				UIRectData[2].ULength = (UIRectData[2].Length * UIRectData[2].TexCoordSize.Y * UIManager.InverseTextureRatio)
					/ (UIRectData[2].Height * ClientManager.AspectRatio * UIRectData[2].TexCoordSize.X);

				UIRectData[3].Length = MainContentRect.Size.X;
				UIRectData[3].Height = borderWidth;
				UIRectData[3].Position.X = MainContentRect.Position.X + MainContentRect.Size.X;
				UIRectData[3].Position.Y = MainContentRect.Position.Y - MainContentRect.Size.Y - (borderWidth);
				UIRectData[3].ULength = (UIRectData[3].Length * UIRectData[3].TexCoordSize.Y * UIManager.InverseTextureRatio)
					/ (UIRectData[3].Height * ClientManager.InverseAspectRatio * UIRectData[3].TexCoordSize.X);

				// Corners are placed on the display rectangle's four outer corners and resized
				// with the possibly thinned border widths.
				UIRectData[4].Position = DisplayRectangle.Position;
				UIRectData[4].Height = borderWidth;
				UIRectData[4].Length = borderWidthHorizontal;

				UIRectData[5].Position.X = DisplayRectangle.Position.X + DisplayRectangle.Size.X;
				UIRectData[5].Position.Y = DisplayRectangle.Position.Y;
				UIRectData[5].Height = borderWidthHorizontal;
				UIRectData[5].Length = borderWidth;

				UIRectData[6].Position.X = DisplayRectangle.Position.X;
				UIRectData[6].Position.Y = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y;
				UIRectData[6].Height = borderWidthHorizontal;
				UIRectData[6].Length = borderWidth;

				UIRectData[7].Position.X = DisplayRectangle.Position.X + DisplayRectangle.Size.X;
				UIRectData[7].Position.Y = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y;
				UIRectData[7].Height = borderWidth;
				UIRectData[7].Length = borderWidthHorizontal;

				UIRectData[8].Position = MainContentRect.Position;
				// A fully transparent background gets zero Length.
				if (UIRectData[8].Tint.A != 0)
				{
					UIRectData[8].Length = MainContentRect.Size.X;
					UIRectData[8].Height = MainContentRect.Size.Y;
				}
				else
				{// don't vertex process it
					UIRectData[8].Length = 0;
				}
			}

			//by calculating the updated section sizes we have the rectangle constants of all grid elements
			RectangleF currentRect = new RectangleF(), modifiedRect;
			currentRect.Position.Y = MainContentRect.Position.Y;
			currentRect.Position.X = MainContentRect.Position.X;
			for (int i = 0; i < NumRows; i++)
			{
				// Row height is the same for all cells of a row, so it is set once per row.
				currentRect.Size.Y = MainContentRect.Size.Y * RowDefinitions[i];
				for (int k = 0; k < NumColumns; k++)
				{
					currentRect.Size.X = MainContentRect.Size.X * ColumnDefinitions[k];

					// With content width 1, two equal columns and CenterBorderWidthHorizontal
					// 0.02: column 0 keeps X and shrinks to 0.49, column 1 moves right by 0.01 to
					// 0.51 and shrinks to 0.49, leaving a 0.02 gap.
					modifiedRect = currentRect;
					if (i != 0)
					{	//applies for every row other the first, means there's a center border above
						modifiedRect.Position.Y -= HalfCenterBorderWidth;
					}
					if (k != 0)
					{	//applies for every column the first, there's a center border to the left of it
						modifiedRect.Position.X += HalfCenterBorderWidthHorizontal;
					}
					if (NumRows != 1)
					{
						if (i == 0 || i == NumRows - 1)
						{//applies for all components in the first or last row, they have one border above / below plus a cap for half border
							modifiedRect.Size.Y -= HalfCenterBorderWidth;
						}
						else
						{//applies for all components not in the first or last row, they have borders both above and below 
							modifiedRect.Size.Y -= CenterBorderWidth;
						}
					}
					if (NumColumns != 1)
					{
						if (k == 0 || k == NumColumns - 1)
						{//applies for all components in the first or last column, they have one border to their left / right plus a cap for half border
							modifiedRect.Size.X -= HalfCenterBorderWidthHorizontal;
						}
						else
						{//applies for all components not in the first or last column, they have borders both above and below 
							modifiedRect.Size.X -= CenterBorderWidthHorizontal;
						}
					}

					// Sizes are clamped to zero after copying, so gaps wider than a cell leave an
					// empty rectangle instead of a negative one.
					ContentRects[i, k] = modifiedRect;

					//sanity check
					ContentRects[i, k].Size.X = MathHelper.Max(0, ContentRects[i, k].Size.X);
					ContentRects[i, k].Size.Y = MathHelper.Max(0, ContentRects[i, k].Size.Y);

					// Advances by the untrimmed share, so gap trimming never shifts later columns.
					currentRect.Position.X += currentRect.Size.X;
				}
				//reset current rect back to the left hand column on the next row
				currentRect.Position.Y -= currentRect.Size.Y;
				currentRect.Position.X = MainContentRect.Position.X;
			}

			if (IsGraphic)
			{
				//rows
				int zNext = RowBorderStarterIndex;
				for (int i = 1; i < NumRows; i++)
				{
					for (int k = 0; k < NumColumns; k++)
					{
						UIRectData[zNext].Position.X = ContentRects[i, k].Position.X;
						// The cell's top was lowered by half a gap, so adding a full gap puts the
						// border's top half a gap above the division line and centers the strip on
						// it.
						UIRectData[zNext].Position.Y = ContentRects[i, k].Position.Y + CenterBorderWidth;
						// Spans only the cell's width, leaving the crossing squares between
						// columns for the intersections.
						UIRectData[zNext].Length = ContentRects[i, k].Size.X;
						UIRectData[zNext].Height = CenterBorderWidth;
						UIRectData[zNext].ULength = (UIRectData[zNext].Length * UIRectData[zNext].TexCoordSize.Y * UIManager.InverseTextureRatio)
							/ (UIRectData[zNext].Height * ClientManager.InverseAspectRatio * UIRectData[zNext].TexCoordSize.X);

						zNext++;
					}
				}

				//colums
				zNext = ColumnBorderStartIndex;
				for (int i = 0; i < NumRows; i++)
				{
					for (int k = 1; k < NumColumns; k++)
					{
						UIRectData[zNext].Position = ContentRects[i, k].Position;
						UIRectData[zNext].Length = ContentRects[i, k].Size.Y;
						UIRectData[zNext].Height = CenterBorderWidthHorizontal;
						UIRectData[zNext].ULength = (UIRectData[zNext].Length * UIRectData[zNext].TexCoordSize.Y * UIManager.InverseTextureRatio)
							/ (UIRectData[zNext].Height * ClientManager.AspectRatio * UIRectData[zNext].TexCoordSize.X);

						zNext++;
					}
				}

				//intersections
				//size both dimensions of intersection on only the size of the border of the adjacent sections, we know that the pathway between two intersections will always
				//hold a different section, meaning that sectionHeight is always the BorderHeight of a column, and SectionWidth is the BorderWidth of a Row.
				//Location is then calculated by using the intersections zLoc relative to the row borders, and the xLoc relative to the column borders by subtracting the
				//corresponding border width dimension from the adjacent section location.
				zNext = IntersectionStartIndex;
				int nextColumnPartitionIndex = ColumnBorderStartIndex;
				int nextRowPartitionIndex = RowBorderStarterIndex;
				for (int i = 1; i < NumRows; i++)
				{//we know there are neither intersections above first row nor below last row, adjacent indices to both is the Count.
					for (int k = 1; k < NumColumns; k++)
					{//we know there are neither intersections left of first column nor right of last column, adjacent indices to both is the Count.
						UIRectData[zNext].Length = UIRectData[nextColumnPartitionIndex].Height;
						UIRectData[zNext].Height = UIRectData[nextRowPartitionIndex].Height;
						UIRectData[zNext].Position.X = UIRectData[nextColumnPartitionIndex].Position.X - UIRectData[nextColumnPartitionIndex].Height;
						UIRectData[zNext].Position.Y = UIRectData[nextRowPartitionIndex].Position.Y;

						zNext++;
						nextColumnPartitionIndex++;
						nextRowPartitionIndex++;
					}
					// Row borders have NumColumns slots per row but the inner loop used NumColumns
					// - 1, so this skips the last one to line up with the next row.
					nextRowPartitionIndex++;
				}
			}

			//update enclaced controls
			for (int i = 0; i < NumRows; i++)
				for (int k = 0; k < NumColumns; k++)
					if (Controls[i, k] != null)
						Controls[i, k].UpdateDisplayRect(ContentRects[i, k]);
		}

		/// <summary>
		/// Children are tested only when the base test returns 1; whatever it returns is stored for
		/// OnCursorOut.
		/// </summary>
		public override int CheckCursorCollision(ref Vector2 cursorPosition)
		{
			int ret = base.CheckCursorCollision(ref cursorPosition);
			if (ret == 1)
			{
				for (int i = 0; i < NumRows; i++)
				{
					for (int k = 0; k < NumColumns; k++)
					{
						if (Controls[i, k] != null)
							Controls[i, k].CheckCursorCollision(ref cursorPosition);
					}
				}
			}
			CollidedPreviousFrame = ret;
			return ret;
		}

		/// <summary>
		/// Forwards a cursor-over to every child with false, marking them as not the control that
		/// triggered it.
		/// </summary>
		public override void OnCursorOver(bool isTriggeringControl)
		{
			base.OnCursorOver(isTriggeringControl);
			
			//signal children cursor over
			if (OwningScreen != null || !isTriggeringControl)
			{
				for (int i = 0; i < NumRows; i++)
				{
					for (int k = 0; k < NumColumns; k++)
					{
						if (Controls[i, k] != null)
							Controls[i, k].OnCursorOver(false);
					}
				}
			}
		}
		/// <summary>
		/// In the same cases as OnCursorOver, every child gets a non-triggering cursor-out;
		/// otherwise only children that had the cursor last frame are told, each as the triggering
		/// control.
		/// </summary>
		public override void OnCursorOut(bool isTriggeringControl)
		{
			base.OnCursorOut(isTriggeringControl);

			//only direct children need a cursor out, they trickle their own down
			if (OwningScreen != null || !isTriggeringControl)
			{
				for (int i = 0; i < NumRows; i++)
				{
					for (int k = 0; k < NumColumns; k++)
					{
						if (Controls[i, k] != null)
							Controls[i, k].OnCursorOut(false);
					}
				}
			}
			else
			{
				// Skips the search if the grid itself was not hit last frame.
				if (CollidedPreviousFrame == 1)
				{
					for (int i = 0; i < NumRows; i++)
					{
						for (int k = 0; k < NumColumns; k++)
						{
							if (Controls[i, k] != null && Controls[i, k].CursorWasOverPreviousFrame == 1)
								Controls[i, k].OnCursorOut(true);
						}
					}
				}
			}
		}
		/// <summary>
		/// Slots 0-7 take the outer hover tint and slots 9 onward the center hover tint; slot 8 is
		/// skipped so the background colour is kept.
		/// </summary>
		public override void SetCursorOverTint()
		{
			if (IsGraphic)
			{
				for (int i = 0; i < 8; i++)
				{
					UIRectData[i].Tint = TintCursorOver;
				}
				for (int i = 9; i < UIRectData.Length; i++)
				{
					UIRectData[i].Tint = CenterBorderTintCursorOver;
				}
			}
		}
		/// <summary>
		/// Restores the normal tints on the same slots as SetCursorOverTint.
		/// </summary>
		public override void SetCursorOutTint()
		{
			if (IsGraphic)
			{
				for (int i = 0; i < 8; i++)
				{
					UIRectData[i].Tint = Tint;
				}
				for (int i = 9; i < UIRectData.Length; i++)
				{
					UIRectData[i].Tint = CenterBorderTint;
				}
			}
		}

		#endregion

		#region Alpha Handling

		/// <summary>
		/// Passes the same multiplier to every child, so nested grids fade as a whole.
		/// </summary>
		public override void SetAlphaMultiplier(float multiplier)
		{
			base.SetAlphaMultiplier(multiplier);
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].SetAlphaMultiplier(multiplier);
				}
			}
		}

		#endregion

		#region General

		/// <summary>
		/// Registers the grid first, then each child, which registers its own children in turn.
		/// </summary>
		public override void AddControlToManager()
		{
			base.AddControlToManager();

			//add children we have
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].AddControlToManager();
				}
			}
		}
		/// <summary>
		/// Unregisters the grid and then every child, but leaves them in Controls so the grid can
		/// be added back later.
		/// </summary>
		public override void RemoveControlFromManager()
		{
			base.RemoveControlFromManager();

			RemoveAllChildren();
		}
		public override void RemoveAllChildren()
		{
			//remove all children so the manager doesn't hold onto them
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].RemoveControlFromManager();
				}
			}
		}
		public override void Hide()
		{
			base.Hide();

			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].Hide();
				}
			}
		}
		/// <summary>
		/// Clears every cell holding this control without unregistering it from the manager.
		/// </summary>
		public override void RemoveChild(UIControl control)
		{
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null && Controls[i, k] == control)
						Controls[i, k] = null;
				}
			}
		}
		/// <summary>
		/// Returns the non-null children in row-major order as a new list.
		/// </summary>
		public override IEnumerable<UIControl> GetChildren()
		{
			var val = new List<UIControl>(NumRows * NumColumns);

			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						val.Add(Controls[i, k]);
				}
			}

			return val;
		}

		/// <summary>
		/// Draws the grid's own depth pass before its children.
		/// </summary>
		public override void DrawGodRayDepth()
		{
			base.DrawGodRayDepth();
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].DrawGodRayDepth();
				}
			}
		}
		/// <summary>
		/// Applies the draw flag to the grid and every child.
		/// </summary>
		public override void SetShouldDraw(bool shouldDraw)
		{
			base.SetShouldDraw(shouldDraw);
			for (int i = 0; i < NumRows; i++)
			{
				for (int k = 0; k < NumColumns; k++)
				{
					if (Controls[i, k] != null)
						Controls[i, k].SetShouldDraw(shouldDraw);
				}
			}
		}

		/// <summary>
		/// Out-of-range indices are clamped to the nearest edge cell; a control already in that
		/// cell is unregistered and replaced.
		/// </summary>
		public void AddUIControl(int row, int column, UIControl control)
		{
			row = (int)MathHelper.Clamp(row, 0, NumRows - 1);
			column = (int)MathHelper.Clamp(column, 0, NumColumns - 1);
			
			if (Controls[row, column] != null)
				Controls[row, column].RemoveControlFromManager();

			if (OwningScreen != null)
				control.OwningScreen = null;
			
			Controls[row, column] = control;
			// Parent and the alpha multiplier are set before the control is registered and laid
			// out.
			control.Parent = this;
			control.SetAlphaMultiplier(AlphaMultiplier);

			// An inactive grid only stores the control; it is registered when AddControlToManager
			// runs and sized on the next UpdateDisplayRect.
			if (IsActive)
			{
				control.AddControlToManager();
				control.UpdateDisplayRect(ContentRects[row, column]);
			}
		}
		/// <summary>
		/// Replaces all children, filling row by row from the top-left; a null entry leaves its
		/// cell empty but still uses up a position.
		/// </summary>
		public UIGrid SetUIControls(params UIControl[] controls)
		{
			RemoveAllChildren();
			Array.Clear(Controls, 0, Controls.Length);
			int row = 0, column = 0;
			for (int i = 0; i < controls.Length; i++)
			{
				if (controls[i] != null)
					AddUIControl(row, column, controls[i]);
				// Entries past the last cell reach a row beyond NumRows - 1, which AddUIControl
				// clamps into the last row, replacing what is there.
				column++;
				if (column == NumColumns)
				{
					column = 0;
					row++;
				}
			}
			return this;
		}
		/// <summary>
		/// Same as SetUIControls, but fills column by column, moving to the next column after
		/// NumRows entries.
		/// </summary>
		public UIGrid SetUIControlsColumns(params UIControl[] controls)
		{
			RemoveAllChildren();
			Array.Clear(Controls, 0, Controls.Length);
			int row = 0, column = 0;
			for (int i = 0; i < controls.Length; i++)
			{
				if (controls[i] != null)
					AddUIControl(row, column, controls[i]);
				row++;
				if (row == NumRows)
				{
					row = 0;
					column++;
				}
			}
			return this;
		}
		/// <summary>
		/// Wraps each string in a themed label and fills the grid row by row.
		/// </summary>
		public UIGrid SetUIControls(UITheme theme, params string[] labels)
		{
			UILabel[] controls = new UILabel[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				controls[i] = new UILabel(BlendType.Alpha, theme, labels[i], false, null);
			}
			return SetUIControls(controls);
		}

		#endregion

		#region Color 

		/// <summary>
		/// All four stored tints are set, so later hover changes keep this one colour; the
		/// background slot 8 is left alone.
		/// </summary>
		public override void SetForegroundColor(Color color)
		{
			Tint = color;
			TintCursorOver = color;
			CenterBorderTint = color;
			CenterBorderTintCursorOver = color;

			if (UIRectData.Length > 0)
			{
				//border sides
				for (int i = 0; i < 8; i++)
				{
					UIRectData[i].Tint = color;
				}
				//intersection and row / column centers
				for (int i = 9; i < UIRectData.Length; i++)
				{
					UIRectData[i].Tint = color;
				}
			}

			// Iterates the 2D array in full and recolours every child.
			foreach(var control in Controls)
			{
				if (control != null)
					control.SetForegroundColor(color);
			}
		}
		/// <summary>
		/// Non-graphic grids have no background slot, so the call does nothing for them.
		/// </summary>
		public override void SetBackgroundColor(Color bgColor)
		{
			if (UIRectData.Length > 0)
				UIRectData[8].Tint = bgColor;
		}
		/// <summary>
		/// Changing only A lets UpdateDisplayRect show or drop the background when it next runs.
		/// </summary>
		public override void SetBackgroundAlpha(byte alpha)
		{
			if (UIRectData.Length > 0)
				UIRectData[8].Tint.A = alpha;
		}

		/// <summary>
		/// Sets the alpha of corner slot 4 only; the other corner methods use slots 5, 6 and 7.
		/// </summary>
		public void SetTopLeftCornerAlpha(byte alpha)
		{
			UIRectData[4].Tint.A = alpha;
		}
		public void SetTopRightCornerAlpha(byte alpha)
		{
			UIRectData[5].Tint.A = alpha;
		}
		public void SetBottomLeftCornerAlpha(byte alpha)
		{
			UIRectData[6].Tint.A = alpha;
		}
		public void SetBottomRightCornerAlpha(byte alpha)
		{
			UIRectData[7].Tint.A = alpha;
		}
		/// <summary>
		/// Zeroes the stored widths and makes the background transparent; drawn pieces change only
		/// when UpdateDisplayRect next runs.
		/// </summary>
		public void HideGridElements()
		{
			BorderWidth = 0;
			BorderWidthHorizontal = 0;
			CenterBorderWidth = 0;
			CenterBorderWidthHorizontal = 0;
			UIRectData[8].Tint = Color.Transparent;
		}

		#endregion

		#region Extensions

		/// <summary>
		/// Even split of the whole display height including borders; it ignores RowDefinitions, so
		/// it matches the cells only for equal rows.
		/// </summary>
		public float RowHeight
		{
			get
			{
				return DisplayRectangle.Size.Y / NumRows;
			}
		}
		/// <summary>
		/// Even split of the whole display width including borders; it ignores ColumnDefinitions.
		/// </summary>
		public float ColumnWidth
		{
			get
			{
				return DisplayRectangle.Size.X / NumColumns;
			}
		}

		#endregion
	}
}
