using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
	/// <summary>
	/// The removal counterpart of ConditionalOnBeaconAdd: runs its effects when a Gemini beacon
	/// is consumed or removed.
	/// </summary>
	public class ConditionalOnBeaconRemove : Ability {
		public EventManager.OnGeminiRemoveEvent OwnerEffect;
		public EventManager.OnGeminiRemoveEvent TargetEffect;

		public ConditionalOnBeaconRemove(string name, 
            AbilityAlignment alignment, 
		    EventManager.OnGeminiRemoveEvent ownerEffect = null, 
		    EventManager.OnGeminiRemoveEvent targetEffect = null) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0) {

			OwnerEffect = ownerEffect;
			TargetEffect = targetEffect;

		}

		/// <summary>
		/// Only this constructor, used by Clone, subscribes to the beacon event. The effect
		/// delegates are shared with the source, not copied.
		/// </summary>
		protected ConditionalOnBeaconRemove(string name, 
            AbilityAlignment alignment, 
            float globalCooldown, 
		    ushort id, 
            EventManager.OnGeminiRemoveEvent ownerEffect, 
            EventManager.OnGeminiRemoveEvent targetEffect) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0, globalCooldown, id) {

			OwnerEffect = ownerEffect;
			TargetEffect = targetEffect;
            
			EventManager.OnGeminiRemove += OnGeminiRemove;

		}

		/// <summary>
		/// OwnerEffect runs when a beacon is removed from the owner; TargetEffect runs when a
		/// beacon the owner applied is removed. If the owner's beacon was on itself, both run.
		/// </summary>
		public void OnGeminiRemove(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess) {
            if (OwnerEffect != null && OwnerUID == hitUID) {
                OwnerEffect(ownerUID, hitUID, numBeacon, removedDueToExcess);
            }

            if (TargetEffect != null && OwnerUID == ownerUID) {
                TargetEffect(ownerUID, hitUID, numBeacon, removedDueToExcess);
            }

        }

        public override Ability Clone() {
            return new ConditionalOnBeaconRemove(Name,
                Alignment,
                GlobalCooldown,
                ID,
                OwnerEffect,  
                TargetEffect);

        }

        public override void Dispose() {
            EventManager.OnGeminiRemove -= OnGeminiRemove;

            base.Dispose();

        }

    }

}
