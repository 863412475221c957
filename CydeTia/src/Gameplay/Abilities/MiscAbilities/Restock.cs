namespace CydeTia.Gameplay.Abilities.MiscAbilities
{
    using System.Collections.Generic;
    using Audio;
    using Gameplay.Entities;
    using Gameplay.Entities.Ships.AIShips;
    using Gameplay.Items;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Graphics.ThreeDimensional.Sprite3D;
    using Graphics.TwoDimensional.SpriteSheets;
    using Microsoft.Xna.Framework;
    using Util;
    using Util.DataStructures;
    using CydeTia.Gameplay.Entities.Ships.AIShips;

    /// <summary>
    /// Restock ability. Reloads payloads (class derived from ability)
    /// </summary>
    public class Restock : Ability
    {
        public float EnergyPerBasePayloadRatio;

        private float EnergyAtActivate;
        private List<Ability> PayloadAbilities;

        #region constructor
        /// <summary>
        /// creates a restock ability
        /// </summary>
        /// <param name="cooldown">cooldown of the ability</param>
        /// <param name="energyPerBasePayloadRatio">the amount of energy needed to reload 1 point of payload</param>
        public Restock(float cooldown, float energyPerBasePayloadRatio) : base("Restock", AbilityType.Support, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0)
        {
            EnergyPerBasePayloadRatio = energyPerBasePayloadRatio;
            PayloadAbilities = new List<Ability>(0);
        }
        /// <summary>
        /// creates a restock ability
        /// </summary>
        /// <param name="cooldown">cooldown of the ability</param>
        /// <param name="energyPerBasePayloadRatio">the amount of energy needed to reload 1 point of payload</param>
        /// <param name="globalCooldown">the global cooldown on the ability</param>
        /// <param name="id">the id of the ability</param>
        protected Restock(float cooldown, float energyPerBasePayloadRatio, float globalCooldown, ushort id) : base("Restock", AbilityType.Support, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0, globalCooldown, id)
        {
            EnergyPerBasePayloadRatio = energyPerBasePayloadRatio;
            PayloadAbilities = new List<Ability>();
        }
        #endregion

        #region methods
        /// <summary>
        /// Activate ability. Gets the owners energy stat at the time of the activation and calls CommonActivate();
        /// </summary>
        public override void Activate()
        {
            // The energy is captured before base.Activate so any energy cost the base applies does
            // not shrink the budget; the same value is sent to remote clients so both sides reload
            // the same amounts.
            EnergyAtActivate = ClientManager.EByID[OwnerUID].Statistics.Energy.Current;
            base.Activate();
            CommonActivate();
        }
        /// <summary>
        /// Activate ability remotely
        /// </summary>
        /// <param name="latency">the latency the ability was activated with</param>
        public override void ActivateRemote(float latency)
        {
            // EnergyAtActivate here comes from ReadActivationPacket, not from the remote copy of
            // the owner's energy, so reload amounts match the activating client.
            CommonActivate();
        }
        /// <summary>
        /// activation logic that isn't specific to the local/remote environment
        /// </summary>
        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Budget in base payload units, e.g. 30 energy at a ratio of 10 gives 3 units to share
            // across abilities.
            float payToSpend = EnergyAtActivate / EnergyPerBasePayloadRatio;
            float payLeftToSpend = payToSpend;
            // The list is reused between activations, so it is cleared before collecting.
            PayloadAbilities.Clear();

            //collect all abilities
            foreach (ushort abilityID in owner.Abilities.Keys)
            {
                Ability a = owner.Abilities[abilityID];
                // Only abilities that carry payload and are not full are considered; MaxPayload >
                // 0 also keeps the later division by BasePayload away from abilities without
                // payload.
                if (a.MaxPayload > 0 && a.CurrentPayload != a.MaxPayload)
                    PayloadAbilities.Add(a);
            }

            //sort abilites by largest payload difference 
            CollectionUtil.FloatSort(PayloadAbilities, Ability.PayloadSort);

            float payloadNeeded; int index;
            for (index = 0; index < PayloadAbilities.Count; index++)
            {
                // Each step subtracts at most what is left, so the budget only reaches zero once
                // exhausted; this stops work on the remaining abilities.
                if (payLeftToSpend <= 0)
                    break;//shouldn't happen but just in case.

                Ability a = PayloadAbilities[index];
                // Converts the missing payload into base units, e.g. max 12, current 6, base 3
                // gives 2 units; the amount is capped by what the budget still allows.
                payloadNeeded = (a.MaxPayload - a.CurrentPayload) / (float)a.BasePayload;
                if (payloadNeeded > payLeftToSpend)
                    payloadNeeded = payLeftToSpend;
                a.Reload(payloadNeeded);

                //reduce pay remaining
                payLeftToSpend -= payloadNeeded;
            }

            //compute the energy spent on reloading
            if (payToSpend != 0)
                owner.EffectStatistic(StatType.Energy,
                    -EnergyAtActivate * ((payToSpend - payLeftToSpend) / payToSpend),
                    OwnerUID);

            AudioManager.PlaySmartSound3D(Audio.SBType.Ability, "quickReload", owner, 1);

            //add particles
            ClientManager.AddAnimatedSprite("whirl", AnimationType.Stop, BlendType.Additive, new Color(100, 180, 255, 255), 200,
                ref TDManager.AlphaRotationZero, .15f, ref TDManager.ScaleAlphaRotationZero,
                GlobalCooldownMedium, 0, 2, 2, 0, 0, 0, 0, .175f, owner);

            // A second whirl with the opposite offset so the effect appears on both sides of the
            // owner.
            ClientManager.AddAnimatedSprite("whirl", AnimationType.Stop, BlendType.Additive, new Color(100, 180, 255, 255), 200,
                ref TDManager.AlphaRotationZero, .15f, ref TDManager.ScaleAlphaRotationZero,
                GlobalCooldownMedium, 0, 2, 2, 0, 0, 0, 0, -.175f, owner);
        }

        /// <summary>
        /// apply ability specific logic to the activation packet
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            // Sent as a half-precision float, so the remote side gets a rounded energy value and
            // its reload amounts may differ slightly.
            NetManager.WriteAsHalfSingle(EnergyAtActivate);
        }
        /// <summary>
        /// read ability activation packet
        /// </summary>
        public override void ReadActivationPacket()
        {
            EnergyAtActivate = NetManager.ReadHalfSingle();
        }
        /// <summary>
        /// ability specific logic for AIs usage of abilities
        /// </summary>
        /// <param name="ai">the AI trying to activate the ability</param>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            //check how many ability payloads are missing.
            float payloadMissing = 0;
            Ability a;
            foreach (ushort id in ai.Abilities.Keys)
            {
                a = ai.Abilities[id];
                if (a.BasePayload != 0)
                    payloadMissing += (a.MaxPayload - a.CurrentPayload) / (float)a.BasePayload;
            }

            // Scales total missing payload by the current energy ratio, so an AI with little
            // energy rarely wants to restock.
            return payloadMissing * ai.Statistics.Energy.CurrentRatioNonAbsolute;
        }
        /// <summary>
        /// creates a copy of the ability
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            // Passes the global cooldown and id so the copy keeps the same identity for network
            // matching.
            return new Restock(Cooldown, EnergyPerBasePayloadRatio, GlobalCooldown, ID);
        }
        #endregion

        #region iconstuff
        /// <summary>
        /// icon name for the ability to be used in the ui
        /// </summary>
        /// <returns></returns>
        public override string GetIcon()
        {
            return "restock";
        }
        #endregion
    }
}
