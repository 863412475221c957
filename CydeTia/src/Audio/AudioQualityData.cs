using System;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace CydeTia.Audio
{
    public struct AudioQualityData
    {
        /// <summary>
        /// If the player is farther than this distance from what is calling the Update3D function on the AudioSmartCue, the sound of that SmartCue
        /// will be culled regardless of whether or not the SmartCue still wants to update / exists.
        /// </summary>
        public float CullDistance;


        /// <summary>
        /// This is the time delay between which something that is moving around needs to update it's 3D audio emitter. The smaller the value, the more accurate and fast
        /// a sound will track a moving object in 3D. You'll need one of these for each distinct speed. So, tanks will be slower, but ships will be faster.
        /// The reason for these is so I can measure how fast objects are moving and use the fastest slowest update rate to update all smart cues in that instance. This
        /// is one part of the bandwidth saving procedures I utilize in the audio system.
        /// </summary>
        public float UpdateInterval3D;

        /// <summary>
        /// This is the min time needed between setting a variable. This will limit how often a variable is set. We should ideally never set a variable faster than this speed.
        /// </summary>
        public float SetVariableInterval;

        /// <summary>
        /// This is the minimum amount of difference between a variable update before a variable is set on a cue. This value should never be set to less than 0.05f. This is
        /// because of variables jiggling around very near a decimal place. We don't want to have to set a variable if it's going to change a value from 3.54989 to 3.54990. I should
        /// also note here that the magnitude of setting a slightly changed variable is huge, and this value will reduce the number of variable sets to a minimum while maintaining
        /// the quality of the sound.
        /// </summary>
        public float SetVariableDelta;

        /// <summary>
        /// Create the smart sound quality settings. Keep in mind that 'backend' calls that lack a 3D position (a non-moving object at the location of the player for instance) will always over-ride
        /// the framerate delay. This means that you'll get less optimizations on those types of sounds.
        /// </summary>
        /// <param name="cullDistance">The distance away from the player where the sound will not be played at all.</param>
        /// <param name="numUpdatesPerSecond">The number of times a second we should be updating a moving object.</param>
        /// <param name="numSetVarsPerSecond">The number of times we can set a variable per second depending on time passed.</param>
        /// <param name="setVariableDelta">The minimum amount of variable change we need to set a variable.</param>
        public AudioQualityData(float cullDistance, uint numUpdatesPerSecond, uint numSetVarsPerSecond, float setVariableDelta)
        {
            // A negative cull distance becomes 0.
            CullDistance = (float)Math.Max(0, cullDistance);
            // Capped at 60 updates per second, so the shortest interval is 1/60. For example, 20
            // gives 0.05 and 120 gives 1/60. Passing 0 gives an infinite interval.
            UpdateInterval3D = 1f / (float)Math.Min(numUpdatesPerSecond, 60);

            // Uses the same 60-per-second cap as the 3D update interval. A value of 0 also yields
            // infinity here.
            SetVariableInterval = 1f / (float)Math.Min(numSetVarsPerSecond, 60);
            // Clamped into the range 0 to 1, so a delta above 1 is reduced to 1.
            SetVariableDelta = MathHelper.Clamp(setVariableDelta, 0, 1);

        }
    }
}
