using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Networking;
using CydeTia.Audio;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Abilities.StealthAbilities
{
    /// <summary>
    /// Persistant ability that can be toggled on/off that gives
    /// the owner the "Stealth" buff, thus cloaking them.
    /// </summary>
    public class PersistentCloak : Ability
    {
        /// <summary>
        /// If true the ability is toggled on and in stealth, otherwise off and not in stealth
        /// </summary>
        public bool ToggledOn;

        /// <summary>
        /// Instantiates a new instance of the PersistentCloak ability
        /// </summary>
        /// <param name="name">Common name for the ability</param>
        /// <param name="type">Specific type categorization for this ability</param>
        /// <param name="alignment">Alignment of this ability</param>
        /// <param name="cooldown">Seconds before ability can be used again</param>
        /// <param name="energyCost">Amount of the Energy Cost this ability consumes when activated</param>
        /// <param name="heatCost">Amount of the Heat Cost this ability siphons off when activated</param>
        /// <param name="shieldCost">Amount of the ShieldCost to subtract from shield value when activated</param>
        /// <param name="hullCost">Amount of the HullCost to subtract from hull value when activated</param>
        /// <param name="maxPayload">The maximum amount of skill payload this ability can accept</param>
        public PersistentCloak(
            String name,
            AbilityType type, AbilityAlignment alignment,
            float cooldown,
            float energyCost, float heatCost,
            float shieldCost, float hullCost,
            byte maxPayload):
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // This marks the ability as a stealth ability for code elsewhere that filters on
            // IsStealthAbility.
            this.IsStealthAbility = true;
        }

        private PersistentCloak(
            String name,
            AbilityType type, AbilityAlignment alignment,
            float cooldown,
            float energyCost, float heatCost,
            float shieldCost, float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort id): 
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost,maxPayload, globalCooldown, id)
        {
            // Only clones made through Clone subscribe to the spawn event. Dispose must run to
            // unsubscribe, or the event keeps the clone alive.
            EventManager.OnSpawn += OnSpawn;
        }
        #region Template
        /// <summary>
        /// Performs the ability logic, activating the ability
        /// </summary>
        public override void Activate()
        {
            Entity ows = ClientManager.EByID[OwnerUID];
            // The toggle follows the entity's real InStealth state, not ToggledOn. Stealth gained
            // from elsewhere is therefore also turned off by this ability.
            if (ows.InStealth != 0)
            {
                AudioManager.PlaySmartSound3D(SBType.Ability, "stealthOff", ows, 1f);
                // Int32.MaxValue removes every stealth buff on the owner, not just the one this
                // ability applied.
                ows.RemoveBuffsByType(BuffType.Stealth, Int32.MaxValue);
                ToggledOn = false;
            }
            else
            {
                AudioManager.PlaySmartSound3D(SBType.Ability, "stealth", ows, 1f);
                // Single.MaxValue duration makes the cloak last until it is toggled off.
                BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, Single.MaxValue, 0, 0); 
                ToggledOn = true;
            }

            // The base activation runs after ToggledOn is set. This presumably lets
            // WriteUniqueActivationData send the new state.
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            Entity ows = ClientManager.EByID[OwnerUID];
            // Remote machines do not toggle. They apply the ToggledOn value received through
            // ReadActivationPacket, so both sides agree even if their stealth states drifted.
            if (ToggledOn)
            {
                AudioManager.PlaySmartSound3D(SBType.Ability, "stealth", ows,1f);
                BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, Single.MaxValue, 0, 0);
            }
            else
            {
                AudioManager.PlaySmartSound3D(SBType.Ability, "stealthOff", ows, 1f);
                ClientManager.EByID[OwnerUID].RemoveBuffsByType(BuffType.Stealth, Int32.MaxValue);
            }
        }

        /// <summary>
        /// Writes logic for any additional activation data to the NetManager
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write(ToggledOn);
        }
        /// <summary>
        /// Reads logic for any additional activation data from the NetManager
        /// and applies it to the ability right after activation logic for remote players
        /// </summary>
        public override void ReadActivationPacket()
        {
            ToggledOn = NetManager.Reader.ReadBoolean();
        }
        /// <summary>
        /// Gets the weight of using this ability in a given situation
        /// </summary>
        /// <param name="ai">Agent determining to use this ability</param>
        /// <returns>Interest level in using the ability on a scale from 0-1</returns>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            Entity ows = ClientManager.EByID[OwnerUID];
            // The AI always wants to cloak when visible and never wants to uncloak.
            if (ows.InStealth == 0) { return 1; }
            return 0;
        }

        /// <summary>
        /// Invokes TryActivate(false) upon new ship spawn event with this abilities owner
        /// </summary>
        /// <param name="uid">UID of spawning entity</param>
        public void OnSpawn(ushort uid)
        {
            if (uid == OwnerUID)
            {
                // Only the owning machine re-cloaks on spawn. Remote machines follow through the
                // activation packet.
                if (ClientManager.EByID[OwnerUID].IsLocal == 1)
                {
                    TryActivate(false);
                }
            }
        }
        #endregion
        #region Clone
        /// <summary>
        /// Creates a deeply cloned copy of this ability, having exactly the same properties
        /// and values as the current instance
        /// </summary>
        /// <returns>Deeply cloned ability</returns>
        public override Ability Clone()
        {
            return new PersistentCloak(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost,this.MaxPayload, this.GlobalCooldown, this.ID);
        }


        public override void Dispose()
        {
            EventManager.OnSpawn -= OnSpawn;
            base.Dispose();
        }
        #endregion
    }
}
