namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Gameplay.Entities;
    using Gameplay.Entities.Ships.AIShips;
    using GUI;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips;

    /// <summary>
    /// maintains a lot of logic that is specific to the gemini consume abilities.
    /// </summary>
    public abstract class GeminiConsumeAbility : Ability
    {
        /// <summary>
        /// the range from the owner that the ability can affect gemini beacons
        /// </summary>
        public float Range;
        /// <summary>
        /// stores the targets that the ability will or has affected
        /// </summary>
        public Dictionary<ushort, byte> BeaconTargets;

        /// <summary>
        /// list of targets that were invalid
        /// </summary>
        protected List<ushort> InvalidTargets;

        /// <summary>
        /// creates an ability with the given properties
        /// </summary>
        /// <param name="name">the name of the ability</param>
        /// <param name="type">the type of the ability</param>
        /// <param name="alignment">the alignment of the ability</param>
        /// <param name="cooldown">the cooldown of the ability</param>
        /// <param name="energyCost">the energy cost of the ability</param>
        /// <param name="heatCost">the heat cost of the ability</param>
        /// <param name="shieldCost">the shield cost of the ability</param>
        /// <param name="hullCost">the hull cost of the ability</param>
        /// <param name="payload">the payload of the ability</param>
        /// <param name="range">the range of the ability from the owner</param>
        public GeminiConsumeAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float range) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            // Maps beacon uid to the number of times it was targeted.
            BeaconTargets = new Dictionary<ushort, byte>();
            InvalidTargets = new List<ushort>();
            Range = range;
            IsGeminiConsumer = true;
        }
        /// <summary>
        /// creates an ability with the given properties
        /// </summary>
        /// <param name="name">the name of the ability</param>
        /// <param name="type">the type of the ability</param>
        /// <param name="alignment">the alignment of the ability</param>
        /// <param name="cooldown">the cooldown of the ability</param>
        /// <param name="energyCost">the energy cost of the ability</param>
        /// <param name="heatCost">the heat cost of the ability</param>
        /// <param name="shieldCost">the shield cost of the ability</param>
        /// <param name="hullCost">the hull cost of the ability</param>
        /// <param name="payload">the payload of the ability</param>
        /// <param name="globalCooldown">the global cooldown timer of the ability</param>
        /// <param name="range">the range of the ability from the owner</param>
        /// <param name="id">the id of the ability</param>
        protected GeminiConsumeAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, float range, ushort id) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            BeaconTargets = new Dictionary<ushort, byte>();
            InvalidTargets = new List<ushort>();
            Range = range;
        }

        /// <summary>
        /// can activate override to check for valid beacons
        /// </summary>
        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            if (owner.NumBeacons > 0)
            {
                // Targets are rebuilt on each check, so Activate uses the set found in the latest
                // UniqueCanActivate.
                ClearBeaconTargets();
                GetBeaconTargetsWithinRange(owner, Range);

                if (BeaconTargets.Count > 0)
                    return true;
            }

            // Reached both when the owner has no beacons and when none are within range.
            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityInsufficientBeaconsInRange, null, 0);

            return false;
        }
        /// <summary>
        /// actiovates the ability
        /// </summary>
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Hit logic must run before the owner's beacons are cleared, since it needs the
            // targets while they still exist.
            DoBeaconHitLogic();
            owner.ClearOwnedGeminiBeacons();

            base.Activate();

            // Cleared after base.Activate so the targets are still present when the activation
            // packet is written.
            ClearBeaconTargets();
        }
        /// <summary>
        /// remote activation
        /// </summary>
        /// <param name="latency">the latency to activate with</param>
        public override void ActivateRemote(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            DoBeaconHitLogic();
            owner.ClearOwnedGeminiBeacons();
        }
        /// <summary>
        /// no logic, override in derived classes
        /// </summary>
        protected virtual void DoBeaconHitLogic()
        { }

        /// <summary>
        /// AI trying activating ability
        /// </summary>
        public override float ShouldActivate(AIShip ai)
        {
            float retVal = base.ShouldActivate(ai);
            // The AI check goes through UniqueCanActivate, which fills targets; clearing keeps
            // them from persisting into later use.
            ClearBeaconTargets();
            return retVal;
        }

        /// <summary>
        /// write packet for rpc's
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteBeaconTargets();
        }
        /// <summary>
        /// read packet for rpc's
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadBeaconTargets();
        }
        /// <summary>
        /// write the gemini beacon targets
        /// </summary>
        protected void WriteBeaconTargets()
        {
            // The count is written as a byte, so more than 255 targets would wrap and misalign the
            // reader.
            NetManager.Writer.Write((byte)BeaconTargets.Count);
            foreach (ushort uid in BeaconTargets.Keys)
            {
                NetManager.Writer.Write(uid);
                NetManager.Writer.Write(BeaconTargets[uid]);
            }
        }
        /// <summary>
        /// read the gemini beacon targets
        /// </summary>
        protected void ReadBeaconTargets()
        {
            ClearBeaconTargets();

            byte numTgts = NetManager.Reader.ReadByte();
            // A uid repeated in the packet would make Dictionary.Add throw.
            for (int i = 0; i < numTgts; i++)
                BeaconTargets.Add(
                    NetManager.Reader.ReadUInt16(),
                    NetManager.Reader.ReadByte());

            // Remote beacons may already be gone or dead; those are dropped before hit logic uses
            // them.
            ValidateBeaconTargets();
        }
        /// <summary>
        /// clear the gemini beacon targets
        /// </summary>
        protected void ClearBeaconTargets()
        {
            BeaconTargets.Clear();
        }
        /// <summary>
        /// add a beacon target
        /// </summary>
        protected void AddBeaconTarget(ushort uid)
        {
            if (!BeaconTargets.Keys.Contains(uid))
                BeaconTargets.Add(uid, 1);
            else
                BeaconTargets[uid] += 1;
        }
        /// <summary>
        /// gets all beacon targets within range of the rangeF
        /// </summary>
        protected void GetBeaconTargetsWithinRange(Entity rangeFrom, float range)
        {
            Vector2 toRangeFrom = new Vector2();
            Entity owner = ClientManager.EByID[OwnerUID];
            // Compares squared distances to avoid a square root; the range is squared once here.
            range *= range;

            Entity e;
            for (int i = 0; i < owner.BeaconTargetUIDS.Count; i++)
            {
                e = ClientManager.EByID[owner.BeaconTargetUIDS[i]];

                toRangeFrom.X = e.Position2D.X - rangeFrom.Position2D.X;
                toRangeFrom.Y = e.Position2D.Y - rangeFrom.Position2D.Y;

                if ((toRangeFrom.X * toRangeFrom.X) + (toRangeFrom.Y * toRangeFrom.Y) <= range)
                    AddBeaconTarget(owner.BeaconTargetUIDS[i]);
            }
        }
        /// <summary>
        /// reomve any invalid beacon targets
        /// </summary>
        protected void ValidateBeaconTargets()
        {
            // Invalid uids are gathered first because a dictionary cannot be changed while
            // enumerated.
            foreach (ushort uid in BeaconTargets.Keys)
            {
                if (!ClientManager.EByID.Keys.Contains(uid) || ClientManager.EByID[uid].Live == 0)
                    InvalidTargets.Add(uid);
            }

            for (int i = InvalidTargets.Count - 1; i >= 0; i--)
            {
                BeaconTargets.Remove(InvalidTargets[i]);
                // Removing from the end keeps the indices valid and leaves the reused list empty.
                InvalidTargets.RemoveAt(i);
            }
        }
    }
}
