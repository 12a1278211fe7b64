namespace RENRIDOR.Core
{
    /// <summary>
    /// Fixed program settings.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Program version; Program replaces it at start-up by the series' version.
        /// </summary>
        public static Telveren.Version Version = new Telveren.Version("1.22.00", 1008);

        /// <summary>
        /// Smallest difference between a value and its threshold that counts as weaker or stronger.
        /// </summary>
        public static float Tolerance = 0.0001f;

        /// <summary>
        /// Device counts of a cloud project from which the user is warned, and from which he is
        /// told to split the project.
        /// </summary>
        public static int BTECWARNINGLEVELPROJECTS = 500;
        public static int BTECERRORLEVELPROJECTS = 2000;

        public static bool ShowFixedSequences = false;
        public static bool ShowNormVDE0701VDE0702 = true;

        /// <summary>
        /// Marks every translated text with a leading "#" (for translators).
        /// </summary>
        public static bool ShowTranslatorHint = false;
    }
}
