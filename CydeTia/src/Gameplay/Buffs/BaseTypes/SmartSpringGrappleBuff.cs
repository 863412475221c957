/*
 * Runs a spring grapple whose settings are recomputed every update by the SetParamLogic delegate.
 * The delegate receives the owner, the affected entity and this buff. The base constructor gets
 * zeros for several numeric arguments, and the delegate adjusts the buff on each UniqueUpdate and
 * PredictionUpdate before the base spring logic runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Buffs.BaseTypes {
    public class SmartSpringGrappleBuff : SpringGrappleBuff {

        /// <summary>
        /// Called with owner, affected entity and this buff; CopyTo passes it on to copies.
        /// </summary>
        public TripleInstanceMethod<Entity, Entity, SpringGrappleBuff> SetParamLogic;

        public SmartSpringGrappleBuff() : base() { }
        public SmartSpringGrappleBuff(Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, 
            TripleInstanceMethod<Entity, Entity, SpringGrappleBuff> paramLogic, byte pulls = 1, byte pushes = 1, bool makesEffectedAdrift = true, bool disableEffected = false,
            float breakDistance = 0)
            : base(emitter, tempEmitterData, lineData, sprite, tint, soundCueName, 0, 0, pulls, pushes, makesEffectedAdrift, disableEffected, 0, breakDistance) {
            SetParamLogic = paramLogic;
        }

        public override void UniqueUpdate() {
            // The delegate runs first so the base update sees the freshly set values.
            SetParamLogic(ClientManager.EByID[OwnerUID], ClientManager.EByID[EffectedEntityUID], this);
            base.UniqueUpdate();
        }

        //only occures on remote clients
        public override void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth) {
            // Uses the entity handed in for prediction rather than looking up EffectedEntityUID.
            SetParamLogic(ClientManager.EByID[OwnerUID], entity, this);
            base.PredictionUpdate(entity, ref state, timeSmooth);
        }

        public override void CopyTo(Buff copyTo) {
            base.CopyTo(copyTo);
            // The cast assumes the target is also a SmartSpringGrappleBuff; copies share the same
            // delegate.
            SmartSpringGrappleBuff smartSpring = copyTo as SmartSpringGrappleBuff;
            smartSpring.SetParamLogic = SetParamLogic;
        }
    }
}
