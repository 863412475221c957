/*
 * Friction buff whose parameters are set again every update by a supplied callback. The callback
 * receives the owner entity, the affected entity and the buff itself, and it runs before the base
 * friction update in both the normal and the prediction path. This way the base logic always works
 * with parameters fitted to the current state.
 */
using System;
using System.Collections.Generic;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class SmartFrictionBuff: FrictionBuff
    {
        //Called at the time the friction buff is modified
        public TripleInstanceMethod<Entity,Entity,FrictionBuff> SetParamLogic;

        #region<General>

        public SmartFrictionBuff()
        {
        }

        public SmartFrictionBuff(TripleInstanceMethod<Entity,Entity,FrictionBuff> setParamLogic, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName) : base(0, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            SetParamLogic = setParamLogic;
        }

        #endregion

        #region<Update>

        public override void UniqueUpdate()
        {
            // The callback runs before base.UniqueUpdate so the base friction logic uses the newly
            // set parameters.
            SetParamLogic(ClientManager.EByID[OwnerUID], ClientManager.EByID[EffectedEntityUID], this);
            base.UniqueUpdate();
        }

        /// <summary>
        /// For prediction the callback gets the entity being predicted, not a lookup of
        /// EffectedEntityUID.
        /// </summary>
        public override void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth)
        {
            SetParamLogic(ClientManager.EByID[OwnerUID], entity, this);
            base.PredictionUpdate(entity, ref state, timeSmooth);
        }
        #endregion

        /// <summary>
        /// The copy shares the same callback delegate.
        /// </summary>
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            SmartFrictionBuff buff = copyTo as SmartFrictionBuff;
            buff.SetParamLogic = SetParamLogic;
        }
    }
}
