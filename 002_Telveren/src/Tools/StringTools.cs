using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Telveren.Tools
{
    public static class StringTools
    {
        public static bool IsEmpty(string name)
        {
            return name == null || name.Trim().Length == 0;
        }

        /// <summary>
        /// Pads a number to the given width with the fill character, e.g. ("42", 5, '0') gives
        /// "00042". Anything that is not a whole number is returned as it is.
        /// </summary>
        public static string FormatNumber(string id, int width, char fill)
        {
            long number;
            if (id == null || !long.TryParse(id.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                return id;
            return id.Trim().PadLeft(width, fill);
        }

        /// <summary>
        /// Turns a typed number into a float: a decimal comma counts as a point, other characters
        /// are dropped, e.g. "1,5 m" gives 1.5. An empty result gives 0.
        /// </summary>
        public static float ScrubFloat(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? "")
            {
                if (char.IsDigit(c) || c == '.' || (c == '-' && sb.Length == 0))
                    sb.Append(c);
                else if (c == ',')
                    sb.Append('.');
            }
            float result;
            return float.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        public static string[] Split(string ident, string separator)
        {
            return ident.Split(new string[] { separator }, StringSplitOptions.None);
        }

        public static string NormalizeLineBreak(string text)
        {
            return text == null ? null : text.Replace("\r\n", "\n").Replace('\r', '\n');
        }

        /// <summary>
        /// Breaks the text into lines no wider than width pixels in the given font: at line breaks,
        /// then between words; a single word wider than the line is cut.
        /// </summary>
        public static List<string> Wrap(string s, Font font, int width)
        {
            List<string> lines = new List<string>();
            if (s == null)
                return lines;
            foreach (string paragraph in NormalizeLineBreak(s).Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && Measure(candidate, font) > width)
                    {
                        lines.Add(line);
                        candidate = word;
                    }
                    while (candidate.Length > 1 && Measure(candidate, font) > width)
                    {
                        int cut = candidate.Length - 1;
                        while (cut > 1 && Measure(candidate.Substring(0, cut), font) > width)
                            cut--;
                        lines.Add(candidate.Substring(0, cut));
                        candidate = candidate.Substring(cut);
                    }
                    line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }

        private static int Measure(string text, Font font)
        {
            return TextRenderer.MeasureText(text, font).Width;
        }
    }
}
