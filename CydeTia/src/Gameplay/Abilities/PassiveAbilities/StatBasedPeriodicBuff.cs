/*
 * Passive ability that, on a fixed period while its owner is alive, applies a buff to the owner a
 * number of times set by a chosen stat's current ratio or its inverse ratio. The local client
 * computes the count, applies it and sends it as one byte, so remote copies apply the same count.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
   /// <summary>
   /// Applies [[Buff]] to the owner every [[Period]] seconds while alive, a number of times scaling with [[Stat]]'s
   /// current ratio (or its inverse).
   /// </summary>
   public class StatBasedPeriodicBuff : Ability {

      public StatType Stat;

      public bool InverseRatio;

      public float Period;
      protected float ElapsedInterval;

      public int NumStages;

      protected byte NumBuffs;

      public Buff Buff;

      public StatBasedPeriodicBuff(string name, StatType stat, int numStages, Buff buff, float period, bool inverseRatio = false) : 
         base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0) {
         IsPassiveAbility = true;
         DoActivationCostLogic = false;

         Stat = stat;
         NumStages = numStages;
         Buff = buff;
         Period = period;
         InverseRatio = inverseRatio;
      }

      protected StatBasedPeriodicBuff(string name, ushort id, StatType stat, int numStages, Buff buff, float period, bool inverseRatio) :
         base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id) {
         IsPassiveAbility = true;
         DoActivationCostLogic = false;

         Stat = stat;
         NumStages = numStages;
         Buff = buff;
         Period = period;
         InverseRatio = inverseRatio;
      }

      public override void Activate() {
         Entity e = ClientManager.EByID[OwnerUID];
         if (!InverseRatio) {
            // With a ratio of 0.55 and 4 stages, 2.2 truncates to 2 and the increment below makes
            // 3 buffs; a ratio of 1 gives 5.
            NumBuffs = (byte)(e.Statistics.Stats[(int)Stat].CurrentRatio * NumStages);
         } else {
            NumBuffs = (byte)(e.Statistics.Stats[(int)Stat].InverseCurrentRatio * NumStages);
         }

         //we always want atleast 1.
         NumBuffs++;

         CommonActivate();

         base.Activate();
      }

      public override void ActivateRemote(float latency) {
         CommonActivate();
      }

      protected void CommonActivate() {
         for (int i = 0; i < NumBuffs; i++) {
            // Each stack lasts one Period, matching the activation interval.
            Buff.Apply(OwnerUID, OwnerUID, Period, 0, 0);
         }
      }

      public override void UpdateLocalAbilityLogic() {
         Entity owner = ClientManager.EByID[OwnerUID];
         if (owner.Live == 1) {
            ElapsedInterval += ClientManager.ElapsedGameTimeSeconds;

            // Subtracting Period keeps the overshoot: with Period 2 and 2.05 elapsed, 0.05 carries
            // over. At most one activation happens per frame, and the timer pauses while the owner
            // is dead.
            if (ElapsedInterval >= Period) {
               TryActivate(false);
            
               ElapsedInterval -= Period;
            }
         }
         
         base.UpdateLocalAbilityLogic();
      }

      public override void WriteUniqueActivationData() {
         // Remote copies receive this count rather than recomputing it from their own view of the
         // stat.
         NetManager.Writer.Write(NumBuffs);
      }

      public override void ReadActivationPacket() {
         NumBuffs = NetManager.Reader.ReadByte();
      }

      public override Ability Clone() {
         return new StatBasedPeriodicBuff(Name, ID, Stat, NumStages, Buff, Period, InverseRatio);
      }
   }
}
