/*
 * Passive ability that strengthens unmanned entities spawned under its owner: on each spawn event
 * it applies every buff in Buffs to the new entity and shifts its piloting. Only instances made by
 * the protected constructor, which Clone calls, listen for spawns, and Dispose detaches them.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
   /// <summary>
   /// On spawning an unmanned ship owned by this ability's owner, applies the buffs to it and adjusts its piloting.
   /// </summary>
   public class DeployedEntityBuff : Ability {

      public Buff[] Buffs;
      public float Duration;

      /// <summary>
      /// Added to the current piloting of the new spawn.
      /// </summary>
      public float PilotingDelta;

      public DeployedEntityBuff(string name, AbilityAlignment alignment, Buff buff, float duration, float pilotingDelta = 0) :
         base(name, AbilityType.Passive, alignment, 0, 0, 0, 0, 0, 0) {
         // The single buff is wrapped in a one-element array so OnSpawn treats both public
         // constructors alike.
         Buffs = new Buff[]{buff};
         Duration = duration;
         PilotingDelta = pilotingDelta;
      }

      public DeployedEntityBuff(string name, AbilityAlignment alignment, float duration, float pilotingDelta, 
         params Buff[] buffs) : base(name, AbilityType.Passive, alignment, 0, 0, 0, 0, 0, 0) {
         Buffs = buffs;
         Duration = duration;
         PilotingDelta = pilotingDelta;
      }

      protected DeployedEntityBuff(string name, AbilityAlignment alignment, ushort id, Buff[] buffs,
         float duration, float pilotingDelta) :
         base(name, AbilityType.Passive, alignment, 0, 0, 0, 0, 0, 0, 0, id) {
         Buffs = buffs;
         Duration = duration;
         PilotingDelta = pilotingDelta;
         DoActivationCostLogic = false;

         EventManager.OnSpawn += OnSpawn;
      }

      public void OnSpawn(ushort spawnUID) {
         Entity e = ClientManager.EByID[spawnUID];
         if (!e.IsManned() && e.UIDofOwner == OwnerUID) {
            for (int i = 0; i < Buffs.Length; i++) {
               // The spawn is both source and target, and the duration is shortened by
               // EstimatedLatency, so a Duration of 10 with 0.1 latency gives 9.9 seconds.
               Buffs[i].Apply(spawnUID, spawnUID, Duration - EstimatedLatency, 0, 0);
            }

            e.Piloting += PilotingDelta;
         }
      }

      public override Ability Clone() {
         // The clone receives the same Buffs array reference, not a copy.
         return new DeployedEntityBuff(Name, Alignment, ID, Buffs, Duration, PilotingDelta);
      }

      public override void Dispose() {
         EventManager.OnSpawn -= OnSpawn;

         base.Dispose();
      }
   }
}
