/*
 * Console and file helpers: a file-lock probe, a numeric console prompt, an indexed foreach
 * extension and a kilobyte formatter.
 */
using System;
using System.Windows.Forms;
using System.IO;
using static Telveren.Globals;
using System.Globalization;
using System.Collections.Generic;

namespace RENRIDOR_Cloud_Connection.Classes
{
    static class helper
    {
        public static bool FileInUse(string path)
        {
            try
            {
                // OpenOrCreate creates a missing file; only IOException means in use.
                using (new FileStream(path, FileMode.OpenOrCreate)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        public static int askUser(string question)
        {
            Logger.Debug(question);
            string input = "";

            // Blank lines are re-read; X or Q ends via an exception, and non-numeric text makes
            // Convert.ToInt16 throw.
            while (input == "")
            {
                input = Console.ReadLine();
            }
            if (input.ToUpper() == "X" || input.ToUpper() == "Q") throw new Exception("Terminationg application");

            return Convert.ToInt16(input);
        }

        public static void Each<T>(this IEnumerable<T> ie, Action<T, int> action)
        {
            var i = 0;
            foreach (var e in ie) action(e, i++);
        }
        public static string makeByteSizeReadable(long len)
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture("de-De");
            // Integer division comes first, so 1536 gives 1; German grouping shows 2097152 as
            // "2.048 KB".
            return string.Format(culture, "{0:N0} KB", Math.Round((double)(len / 1024), 0));
        }
    }
}
