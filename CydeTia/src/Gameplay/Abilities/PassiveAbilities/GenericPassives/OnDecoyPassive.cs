/*
 * Generic passive that passes each decoy the owner creates to a supplied DecoyEvent delegate. Only
 * the id-taking constructor, which Clone uses, subscribes to OnDecoyCreation, and Dispose removes
 * that subscription. Each clone receives the same delegate instance.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities.GenericPassives
{
    public class OnDecoyPassive : Ability
    {
        public EventManager.DecoyEvent Action;

        public OnDecoyPassive(string name, AbilityAlignment alignment, EventManager.DecoyEvent action) : 
            base(name, AbilityType.Trigger, alignment, 0, 0, 0, 0, 0, 0)
        {
            this.Action = action;

            // A zero-cost trigger, and activation cost handling is turned off.
            this.DoActivationCostLogic = false;
            this.DisabledActivateEnabled = true;
        }
        public OnDecoyPassive(string name, AbilityAlignment alignment, EventManager.DecoyEvent action, ushort id) : 
            base(name, AbilityType.Trigger, alignment, 0, 0, 0, 0, 0, 0, 0, id)
        {
            this.Action = action;

            EventManager.OnDecoyCreation += this.OnDecoy;
        }

        /// <summary>
        /// Decoys created by other ships are ignored. The delegate receives the owner UID and the
        /// new decoy.
        /// </summary>
        public void OnDecoy(ushort uid, AIDecoy decoy)
        {
            if (uid == OwnerUID)
            {
                Action.Invoke(OwnerUID, decoy);
            }
        }

        public override Ability Clone()
        {
            return new OnDecoyPassive(Name, Alignment, Action, ID);
        }
        public override void Dispose()
        {
            base.Dispose();

            EventManager.OnDecoyCreation -= this.OnDecoy;
        }
    }
}
