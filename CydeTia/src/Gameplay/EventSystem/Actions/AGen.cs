/*
 * Wraps any parameterless delegate as an event action. The delegate runs whenever the action runs
 * locally, and again in FinishedOnJoinLogic only if that was asked for at construction.
 */
namespace CydeTia.Gameplay.EventSystem.Actions {
    using Entities;
    using Missions;
    using Audio;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.Sprite3D;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Microsoft.Xna.Framework;
    using Util;
    using Items.Equip;
    using GameStateManagement.Screens.UIScreens.HudScreens;
    using Items;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Buffs;
    using Items.Stat;
    using Gameplay.Abilities;
    using Entities.Ships.AIShips.SuperEntities;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;

    public class AGen : EventAction {
        
        public VoidDelegate Effect;
        /// <summary>
        /// When false, FinishedOnJoinLogic does nothing and the effect is not replayed there.
        /// </summary>
        public bool DoFinishedOnJoinLogic;

        public AGen(VoidDelegate effect, bool doFinishedOnJoinLogic = false) {
            Effect = effect;
            DoFinishedOnJoinLogic = doFinishedOnJoinLogic;
        }

        public override void DoActionLocal() {
            Effect();
        }

        public override void FinishedOnJoinLogic() {
            if (DoFinishedOnJoinLogic) {
                DoActionLocal();
            }
        }

        public override EventAction Clone() {
            // Clones reuse the same delegate, so they invoke the same target and captured state.
            return new AGen(Effect, DoFinishedOnJoinLogic);
        }

        public override string ToString() {
            // Only the flag is printed, since the delegate has no readable form here.
            return "[AGen] - DoFinishedOnJoinLogic: " + DoFinishedOnJoinLogic;
        }
    }
}
