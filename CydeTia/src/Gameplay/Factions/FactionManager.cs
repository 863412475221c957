using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.Factions
{
    public static class FactionManager
    {
        #region Field(s)

        public static List<Faction> Factions = new List<Faction>();

        public static Faction CIR, Runners, FreeLancers, Spectators;

        public static byte FactionID = 0;

        public static int NumFactions;
        public static int NumFactionsNotIncludingNull;
        public static List<FactionType> AllFactions;
        public static FactionType[] PlayableFactions;
        public static Dictionary<FactionType, FactionType[]> OFactions;
        public static Dictionary<FactionType, FactionType[]> FactionEnemies;
        public static Dictionary<FactionType, FactionType[]> FactionFriends;
        #endregion Field(s)

        #region Constructor(s)

        public static void Initialize()
        {
            // GetFields on an enum also returns its instance value field, so subtracting one
            // leaves the count of enum members. The casts below assume the members run from 0 to
            // NumFactions - 1.
            NumFactions = typeof(FactionType).GetFields().Length - 1;
            // Treats the highest enum value as the null faction, so PlayableFactions leaves it
            // out.
            NumFactionsNotIncludingNull = NumFactions - 1;

            AllFactions = new List<FactionType>(NumFactions);
            for (int i = 0; i < NumFactions; i++)
                AllFactions.Add((FactionType)i);

            PlayableFactions = new FactionType[NumFactionsNotIncludingNull];
            for (int i = 0; i < NumFactionsNotIncludingNull; i++)
                PlayableFactions[i] = (FactionType)i;

            // Each faction type can appear only once as a key. A second Add for the same type
            // throws.
            OFactions = new Dictionary<FactionType, FactionType[]>(FactionTypeEqualityComparer.Default);
            // A one-element array of default(FactionType), which is the enum member with value 0.
            OFactions.Add(FactionType.CIR, new FactionType[1]);
            OFactions.Add(FactionType.Runners, new FactionType[] { FactionType.Runners });
            OFactions.Add(FactionType.FreeLancers, new FactionType[] { FactionType.FreeLancers });
            OFactions.Add(FactionType.Spectator, new FactionType[] { FactionType.CIR, FactionType.Runners });

            // The arguments are the type, its enemies, its friends, then the colours. FreeLancers
            // lists itself as an enemy, so they fight each other. The three sides fight None, as
            // None fights them.
            CIR = new Faction(FactionType.CIR, new FactionType[] { FactionType.Runners, FactionType.FreeLancers, FactionType.None }, new FactionType[1],
               DrawUtil.CIRBlue, DrawUtil.BrightCIRBlue, DrawUtil.TransparentCIRBlue, DrawUtil.TransparentBrightCIRBlue, DrawUtil.CIRBlue);

            Runners = new Faction(FactionType.Runners, new FactionType[] { FactionType.CIR, FactionType.FreeLancers, FactionType.None }, new FactionType[] { FactionType.Runners },
               DrawUtil.RunnerRed, DrawUtil.BrightRunnerRed, DrawUtil.TransparentRunnerRed, DrawUtil.TransparentBrightRunnerRed, new Color(255, 40, 40, 255));

            FreeLancers = new Faction(FactionType.FreeLancers, new FactionType[] { FactionType.FreeLancers, FactionType.Runners, FactionType.CIR, FactionType.None },
               new FactionType[] { }, DrawUtil.FreeLancerOrange, DrawUtil.BrightFreeLancerOrange, DrawUtil.TransparentFreeLancerOrange, DrawUtil.TransparentBrightFreeLancerOrange, new Color(255, 180, 000, 255));

            Spectators = new Faction(FactionType.Spectator, new FactionType[] { },
               new FactionType[] { }, Color.White, Color.White, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), Color.White);

            // None, last in Factions as in the enum before NULL: the side of the missions that
            // give it to the player, and it fights the three sides.
            new Faction(FactionType.None, new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.FreeLancers },
               new FactionType[] { }, Color.White, Color.White, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), Color.White);

            // Filled from the Factions list, so this must run after the five factions above are
            // built. A faction not in that list gets no entry, and a repeated type throws.
            FactionEnemies = new Dictionary<FactionType, FactionType[]>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < Factions.Count; i++)
                FactionEnemies.Add(Factions[i].Type, Factions[i].EnemyFactions);

            // These dictionaries share the arrays held by each Faction, so a change made through
            // either one is seen by both.
            FactionFriends = new Dictionary<FactionType, FactionType[]>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < Factions.Count; i++)
                FactionFriends.Add(Factions[i].Type, Factions[i].FriendlyFactions);
        }

        #endregion Constructor(s)
    }
}
