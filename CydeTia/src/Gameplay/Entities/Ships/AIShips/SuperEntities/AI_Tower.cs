/*
 * Outpost that stays fixed in its spawn pose. At spawn it computes world-space culling bounds from
 * the hull model and uses them every frame for frustum tests. Each update it turns its core and
 * second turret to match its own rotation. Its death animation has the tilt and drop values
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Abilities;
namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
  public class AI_Tower : AI_Outpost
  {
    public AI_Tower(Hull hull, params Equipment[] equipment)
      : base(hull, equipment)
    { }
    protected AI_Tower(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
      : base(hull, isLocal, id, defaultEquipmentIDs)
    { }

    #region Update and Draw Handlers

    public override void SpecialCaseAttachedEntityUpdate()
    {
      // Turns the "core" and "turret_2" attachments to the tower's own rotation on every update.
      float rot = SimulationState.Rotation;
      SetAttachedRotation("core", rot);
      SetAttachedRotationConditional("turret_2", rot);
    }

    protected override void ShouldDrawLogic()
    {
      // Drawn only if both the cull sphere and the box touch the frustum; ShouldDraw holds 1 or 0.
      ShouldDraw = (CameraManager.ActiveCamera.Frustum.Contains(CullSphere) != ContainmentType.Disjoint &&
        CameraManager.ActiveCamera.Frustum.Contains(BoundingBox) != ContainmentType.Disjoint ? (byte)1 : (byte)0);
    }

    protected override void OnSpawnLogic()
    {
      base.OnSpawnLogic();
      // The model's box is rotated about Y, scaled by BoundingSphere.Radius and then moved to the
      // position. This class computes it only here, so it reflects the spawn-time pose.
      BoundingBox = Hull.Model.OriginalBoundingBox;
      BoundingBox = MathUtil.Rotate(BoundingBox, 0f, SimulationState.Rotation, 0f);
      BoundingBox = MathUtil.Scale(BoundingBox, BoundingSphere.Radius);
      BoundingBox = MathUtil.Translate(BoundingBox, SimulationState.Position);

      // The sphere centre is scaled, rotated about Y and translated, while the radius is only
      // scaled. Example: centre (1,0,0), scale 2 and rotation π/2 give (2,0,0), which turns into
      // (0,0,-2) before the position is added.
      float origScale = BoundingSphere.Radius;
      CullSphere = Hull.Model.OriginalBoundingSphere;
      CullSphere.Center *= origScale;
      CullSphere.Center = Vector3.Transform(CullSphere.Center, Matrix.CreateRotationY(SimulationState.Rotation));
      CullSphere.Center += SimulationState.Position;
      CullSphere.Radius *= origScale;
    }

    #endregion

    #region Death Functionality

    public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
    {
      base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
      // Cleared after the base trigger, so any tilt or drop it set is undone.
      DeathXRotation = 0f;
      DeathYPosition = 0f;
      DeathZRotation = 0f;
    }

    #endregion Death Functionality

    #region Cloning

    public override Entity Clone(BinaryReader reader)
    {
      // Reads a ushort hull ID from the stream and builds a non-local copy (isLocal 0) with no
      // default equipment list.
      return new AI_Tower(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
    }

    public override Entity CloneAsLocal()
    {
      // Same as above, but as a local copy (isLocal 1) that reuses this hull.
      return new AI_Tower(Hull, 1, ID, null);
    }

    #endregion

    public BoundingBox BoundingBox;
    public BoundingSphere CullSphere;
  }
}
