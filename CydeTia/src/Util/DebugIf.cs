/*
 * Debug-only helpers that take a flag; NoRepeat records the last message that differs, ignoring
 * case, from the one before it.
 */
using System;
namespace CydeTia.Util
{
    public static class DebugIf
    {
        /// <summary>
        /// Holds the last message
        /// </summary>
        private static string LastMessage;

        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(bool writeMessage, string message)
        {
        }

        /// <summary>
        /// Calls to this method are dropped at compile time unless DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void NoRepeat(bool writeMessage, string message)
        {
            // LastMessage starts null, so the first non-null message counts as different.
            if (writeMessage && (string.Compare(message, LastMessage, StringComparison.OrdinalIgnoreCase) != 0))
            {
                LastMessage = message;
            }
        }
    }
}
