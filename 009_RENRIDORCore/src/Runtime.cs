using System.IO;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.Core
{
    /// <summary>
    /// State of the running program: the sequence being tested and the selected test, and which
    /// storage media are plugged in.
    /// </summary>
    public class Runtime
    {
        public static Sequence ActiveSequence { get; set; }

        public TestProcedure ActiveTest { get; set; }

        /// <summary>
        /// The SD card is mounted as the folder \SDCard.
        /// </summary>
        public static bool HasSDCardDrive()
        {
            return Directory.Exists("/SDCard");
        }

        /// <summary>
        /// A USB stick is mounted as the folder \Hard Disk.
        /// </summary>
        public static bool HasUsbStickDrive()
        {
            return Directory.Exists("/Hard Disk");
        }
    }
}
