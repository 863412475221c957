/*
 * Event action that spawns a super entity built by a supplied factory from SuperData and applies
 * the given piloting value. It can also register a per-update spin and run an optional attach
 * callback. A static flag makes the asset loader run only in a constructor that follows a Clone
 * call.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Util;
using CydeTia.Graphics;
namespace CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity
{
  public class ASpawnGenSuper : ASpawnSuperEntity
  {
    public ASpawnGenSuper(string name, FactionType faction, float piloting, Vector2 position,
      float rotation, float angVel, VoidDelegate loadMethod, ConstructParam<AIShip> getSuper,
      DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>> attachLogic = null,
      Dictionary<string, object> superData = null, Dictionary<string, object> attachData = null) :
      base(position, rotation, faction, 0f, name, false, null)
    {
      LoadMethod = loadMethod;
      GetSuperEntityLogic = getSuper;
      SuperAngVel = angVel;
      AttachLogic = attachLogic;
      SuperData = superData;
      AttachData = attachData;
      Piloting = piloting;
      // LoadAssets starts false and is set only by Clone. A direct construction therefore skips
      // LoadMethod, and each Clone triggers it once.
      if (LoadAssets)
      {
        if (LoadMethod != null) LoadMethod();
        LoadAssets = false;
      }
    }

    protected override void DoUniqueActionLocal()
    {
      // The factory receives SuperData, which may be null.
      DoCommonSuperEntityLogic(GetSuperEntityLogic(SuperData), Piloting);
      if (SuperAngVel != 0f)
      {
        // Only when the spin is nonzero: registers a per-entity update that adds SuperAngVel times
        // TimeSmoothMultiplier to the rotation each update.
        ClientManager.SpecialCaseUpdates.Add(SuperEntity.UID, (e) => { e.SimulationState.Rotation += SuperAngVel * ClientManager.TimeSmoothMultiplier; });
      }
      if (AttachLogic != null)
      {
        // The optional attach step receives this action and AttachData.
        AttachLogic(this, AttachData);
      }
    }

    public override EventAction Clone()
    {
      // Arms the static flag so the constructor called on the next line runs LoadMethod.
      LoadAssets = true;
      return new ASpawnGenSuper(Name, Faction, Piloting, Position, Rotation, SuperAngVel, LoadMethod, GetSuperEntityLogic, AttachLogic, SuperData, AttachData);
    }

    public override string ToString()
    {
      return CommonToString("ASpawnGenSuper");
    }

    protected VoidDelegate LoadMethod;
    protected ConstructParam<AIShip> GetSuperEntityLogic;
    protected float SuperAngVel;
    protected DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>> AttachLogic;
    public Dictionary<string, object> SuperData, AttachData;
    public float Piloting;

    /// <summary>
    /// Shared by all instances; the constructor resets it right after loading.
    /// </summary>
    private static bool LoadAssets;
  }
}
