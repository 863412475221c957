/*
 * A passive ability that reacts to the Gemini apply event with two optional callbacks: OwnerEffect
 * runs when its owner is the entity hit, and TargetEffect runs when its owner is the one applying.
 * The handler is subscribed in the protected constructor that Clone uses and is removed in
 * Dispose.
 */
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
	public class ConditionalOnBeaconAdd : Ability {
		public EventManager.OnGeminiEvent OwnerEffect;
		public EventManager.OnGeminiEvent TargetEffect;

		public ConditionalOnBeaconAdd(string name, 
            AbilityAlignment alignment, 
		    EventManager.OnGeminiEvent ownerEffect = null, 
		    EventManager.OnGeminiEvent targetEffect = null) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0) {

			OwnerEffect = ownerEffect;
			TargetEffect = targetEffect;

		}

		protected ConditionalOnBeaconAdd(string name, 
            AbilityAlignment alignment, 
            float globalCooldown, 
		    ushort id, 
            EventManager.OnGeminiEvent ownerEffect, 
            EventManager.OnGeminiEvent targetEffect) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0, globalCooldown, id) {

			OwnerEffect = ownerEffect;
			TargetEffect = targetEffect;
            
			EventManager.OnGeminiApply += OnGeminiApply;

		}

		public void OnGeminiApply(ushort ownerUID, ushort hitUID, byte numBeacon) {
            // A null callback is skipped. If the owner applies to itself, both callbacks run,
            // OwnerEffect first.
            if (OwnerEffect != null && OwnerUID == hitUID) {
                OwnerEffect(ownerUID, hitUID, numBeacon);
            }

            if (TargetEffect != null && OwnerUID == ownerUID) {
                TargetEffect(ownerUID, hitUID, numBeacon);
            }

        }

        public override Ability Clone() {
            // The copy shares the same delegate instances as the original.
            return new ConditionalOnBeaconAdd(Name,
                Alignment,
                GlobalCooldown,
                ID,
                OwnerEffect,  
                TargetEffect);

        }

        public override void Dispose() {
            EventManager.OnGeminiApply -= OnGeminiApply;

            base.Dispose();

        }

    }

}
