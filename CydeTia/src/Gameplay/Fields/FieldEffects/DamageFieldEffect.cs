namespace CydeTia.Gameplay.Fields.FieldEffects
{
    using System;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Util;
    /// <summary>
    /// An ammunition field effect that damages its targets.
    /// </summary>
    public class DamageFieldEffect : FieldEffect
    {
        /// <summary>
        /// The direct damage of the field effect.
        /// </summary>
        public float Damage;
        /// <summary>
        /// The UID of the owner entity of this field effect.
        /// </summary>
        public ushort OwnerUID;
        /// <summary>
        /// The owner's ability's ID of this field effect.
        /// </summary>
        public ushort AbilityID;
        /// <summary>
        /// True to play the hit cue.
        /// </summary>
        public bool PlayAudio;

        public DamageFieldEffect(float damage, ushort ownerUID, ushort abilityID, float tickInterval, int effectsEnemies=1, int effectsFriendlies=0, bool playAudio=false)
            : base(tickInterval, effectsEnemies, 0, effectsFriendlies, 0)
        {
            Damage = damage;
            OwnerUID = ownerUID;
            AbilityID = abilityID;
            PlayAudio = playAudio;
            // Intervals are floored at one 60th of a second.
            TickInterval = Math.Max(TickInterval, 1 / 60f);
        }

        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            // Negative or zero damage does nothing; healing goes through StatTickFieldEffect
            // instead.
            if (circle.Intersected == 1 && Damage > 0)
                entity.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage, OwnerUID, circle.NormToCenter, PlayAudio);
        }
    }
}
