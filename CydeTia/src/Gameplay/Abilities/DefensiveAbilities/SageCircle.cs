/*
 * A defensive sage ability that places a timed circular field at the activation position and
 * shields its owner with a mitigation buff. Activate and ActivateRemote both go through
 * CreateField. CreateField registers a Field in ClientManager.ActiveFields, then attaches two
 * sprites, two sounds and a weapon-blocking circular obstacle to that field object. The remote
 * path scales the field's duration down by the measured latency. Clone rebuilds the ability
 * through the protected constructor so the global cooldown and ID carry over.
 */
using System;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Gameplay.Fields;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    //When activated, create a field that blocks enemy weapons and shields the caster.
    public class SageCircle : Ability
    {
        public float Radius;
        public float Duration;
        public const float Mitigation = 0.25f;
        public const float MitDuration = 1f;

        public SageCircle(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Duration = duration;

            IsSageAbility = true;
        }

        protected SageCircle(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, UInt16 id,
            float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Duration = duration;
        }

        public override void Activate()
        {
            // The local activation uses a duration ratio of 1, so the field gets the full
            // Duration, and the owner's entity is passed as the field's target.
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1);

            BuffManager.E_SageShieldMitigate.Apply(OwnerUID, OwnerUID, 1, 0, 0);
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // The ratio shrinks by the share of Duration already lost to latency. With Duration 4
            // and latency 0.2 the ratio is 0.95, so CreateField builds a field lasting 3.8. A
            // latency at or above Duration gives a ratio of 0 or less.
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1 - (latency / Duration));

            // The buff is shortened by EstimatedLatency, the ability's own estimate, not by the
            // latency argument.
            BuffManager.E_SageShieldMitigate.Apply(OwnerUID, OwnerUID, 1 - EstimatedLatency, 0, 0);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            //update for visuals
            float duration = Duration * durationLeftRatio;

            //make 3D animated circles
            Field field = new Field(FieldType.Null, false, true, OwnerUID, ID, duration, Radius, 0, target);
            ClientManager.ActiveFields.AddLast(field);

            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, 0.2f,
              ref TDManager.AlphaRotationZero, 0.2f, duration, 1, 1, 0, 0, 0, 0, 0, field, 0);


            ClientManager.AddAnimatedSprite("radialLineBuffAccent", AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, 0.2f,
              ref TDManager.AlphaRotationZero, 0.2f, duration, 1, 1, 0, 0, 0, 0, 0.04f, field, 0);

            AudioManager.PlaySmartSound3D(SBType.Ability, "shieldUp", field);
            AudioManager.PlaySmartSound3D(SBType.Loop, "chargeComplexRubby2", field).SetPowerRatio(1);

            // ActiveFields.Last.Value is the field added by AddLast above, so this line must stay
            // after that call. The obstacle is registered against the factions listed as enemies
            // of the owner's faction, with ObstructWeapons. CreatorUID records the owner.
            ClientManager.AddObstacle(new O_Circle(ClientManager.ActiveFields.Last.Value, Radius, ObstacleMaterialType.SmoothElastic, 5), FactionManager.FactionEnemies[ClientManager.EByID[OwnerUID].Faction.Type], true, Obstacle.ObstructWeapons).CreatorUID = OwnerUID;
        }

        //we want to make sure that different sage abilities are either to close or far away from enemies
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The activation score comes from the shared avoidance helper with a range of twice
            // the circle's radius, for example 300 for a radius of 150.
            return AIShip.DoGenericAvoidanceLogic(this, ai, Radius * 2, false);
        }
        public override Ability Clone()
        {
            // This uses the protected constructor so GlobalCooldown and ID are copied as well.
            return new SageCircle(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, (byte)MaxPayload, GlobalCooldown, ID, Radius, Duration);
        }
    }
}
