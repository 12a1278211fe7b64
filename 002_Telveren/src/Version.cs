namespace Telveren
{
    /// <summary>
    /// Program version: the dotted number (e.g. "1.22.00") and a build number.
    /// </summary>
    public class Version
    {
        public string Number { get; private set; }
        public int Build { get; private set; }

        public Version(string number, int build)
        {
            Number = number;
            Build = build;
        }

        /// <summary>
        /// The dotted number only; the updater compares it part by part.
        /// </summary>
        public override string ToString()
        {
            return Number;
        }
    }
}
