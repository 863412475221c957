/*
 * Holds a dialogue speaker's name, sound cue, icon, per-letter delay and a pitch value mapped from
 * semitones into 0 to 1.
 */
using Microsoft.Xna.Framework;

namespace CydeTia.GUI.DialogueSystem.SpecificPersonas
{
    public class DialoguePersona
    {
        public string Name, SoundCueName, Icon;
        public float TimeBetweenLetters, PitchBend;
        public DialoguePersona(string name, string soundCueName, float lettersPerSecond, string icon = "runner", int pitchBend = 0)
        {
            // Pitch is clamped to ±12 and then mapped linearly, so -12 gives 0, 0 gives 0.5 and 12
            // gives 1; 20 letters per second gives a 0.05 s delay.
            pitchBend = (int)MathHelper.Clamp(pitchBend, -12, 12);
            PitchBend = (pitchBend + 12) / 24f;
            Name = name;
            SoundCueName = soundCueName;
            Icon = icon;
            TimeBetweenLetters = 1f / lettersPerSecond;
        }
    }
}
