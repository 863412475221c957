/*
 * A passive ability that helps its owner deploy: it cuts the remaining cooldown of the owner's
 * deploy abilities when they activate, gives each of the owner's spawns a buff that lasts
 * indefinitely, and raises the owner's deploy cap by one. Only the protected constructor, which
 * Clone uses, subscribes to the event hooks and switches off activation costs. The public
 * constructor only stores settings, so only cloned instances react to events. Dispose removes all
 * three subscriptions before calling the base.
 */
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class AgileDeployment : Ability
    {
        public Buff Buff;
        public float CooldownReductionRatio;

        public AgileDeployment( string name, AbilityAlignment alignment, Buff buff, float cooldownReductionRatio )
            : base( name, AbilityType.Passive, alignment, 0, 0, 0, 0, 0, 0 )
        {
            Buff = buff;
            CooldownReductionRatio = cooldownReductionRatio;
        }

        protected AgileDeployment( string name, AbilityAlignment alignment, ushort id, Buff buff, float cooldownReductionRatio )
            : base( name, AbilityType.Passive, alignment, 0, 0, 0, 0, 0, 0, 0, id )
        {
            Buff = buff;
            CooldownReductionRatio = cooldownReductionRatio;

            // Activation cost processing is turned off for this passive copy.
            DoActivationCostLogic = false;

            EventManager.OnAbilityActivation += OnAbilityActivate;
            EventManager.OnSpawn += OnSpawn;
            EventManager.OnGetMaxDeploy += OnGetMaxDeploy;
        }

        public void OnAbilityActivate( Ability ability, bool actualActivation )
        {
            if (ability.OwnerUID == OwnerUID && ability.IsDeployAbility)
            {
                // The remaining cooldown is scaled by 1 − ratio: a ratio of 0.25 leaves 75% of it.
                // This runs on every activation event, whatever actualActivation is.
                ability.MultiplyCooldownRemaining( 1 - CooldownReductionRatio );
            }
        }

        public void OnSpawn(ushort spawnUID)
        {
            Entity spawn = ClientManager.EByID[spawnUID];
            if (spawn.UIDofOwner == OwnerUID)
            {
                // The spawn is both source and target, and float.MaxValue makes the buff
                // effectively permanent.
                Buff.Apply(spawnUID, spawnUID, float.MaxValue, 0, 0);
            }
        }

        public int OnGetMaxDeploy(ushort owner, ref int max)
        {
            if (owner == OwnerUID)
            {
                // The max is raised through the ref and also returned, so each subscribed instance
                // belonging to this owner adds one.
                max++;
            }
            return max;
        }

        public override Ability Clone()
        {
            return new AgileDeployment( Name, Alignment, ID, Buff, CooldownReductionRatio );
        }

        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnAbilityActivate;
            EventManager.OnSpawn -= OnSpawn;
            EventManager.OnGetMaxDeploy -= OnGetMaxDeploy;
            base.Dispose();
        }
    }
}
