using System;
using System.Linq;

namespace RENRIDOR.App {
    /// <summary>
    /// Hält die Startparameter des Programms.
    /// </summary>
    public static class CommandLineTools {
        private static string[] _Args = new string[0];

        public static void setArgs(string[] args) {
            _Args = args ?? new string[0];
        }

        /// <summary>
        /// true, wenn einer der Parameter das Wort enthält (Groß-/Kleinschreibung egal).
        /// </summary>
        public static bool isWordInParameter(string word) {
            return _Args.Any(a => a.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
