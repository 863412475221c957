/*
 * Holds one dialogue line whose text comes from a delegate each time Text is read, a persona that
 * falls back to Personas.Nero, and an optional action that OnDisplay runs.
 */
using System;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;

namespace CydeTia.GUI.DialogueSystem
{
    public class Chat
    {
        public DialoguePersona Persona;
        public OutDelegate<String> _Text;
        public VoidDelegate Action;

        public Chat(OutDelegate<String> text, DialoguePersona persona = null, VoidDelegate action = null)
        {
            Persona = persona == null ? Personas.Nero : persona;
            _Text = text;
            Action = action;
        }

        /// <summary>
        /// Wraps a fixed string in a lambda so both constructors share the delegate-based storage.
        /// </summary>
        public Chat(String text, DialoguePersona persona = null, VoidDelegate action = null)
            : this(() => text, persona, action)
        {
        }

        public void OnDisplay()
        {
            if (Action != null)
                Action();
        }

        public String Text { get { return _Text(); } }
    }
}
