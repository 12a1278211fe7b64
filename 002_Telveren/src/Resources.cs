using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Telveren
{
    /// <summary>
    /// Loads the program's images by name and resource namespace, e.g. ("Login.png",
    /// "Resources.Panels.SubImage"). An image is looked up as a file below
    /// Environment.ResourcePath (or the program folder), then as an embedded resource of a loaded
    /// assembly. A missing image gives a blank placeholder.
    /// </summary>
    public static class Resources
    {
        public static Image GetImage(string name, string ns)
        {
            return Load(name, ns) ?? new Bitmap(1, 1);
        }

        private static Image Load(string name, string ns)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            try
            {
                string folder = (ns ?? "").Replace('.', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
                string baseDir = Environment.ResourcePath ?? AppDomain.CurrentDomain.BaseDirectory;
                string file = Path.Combine(Path.Combine(baseDir, folder), name);
                if (File.Exists(file))
                {
                    using (Stream stream = File.OpenRead(file))
                    {
                        return new Bitmap(Image.FromStream(stream));
                    }
                }

                string resourceName = (string.IsNullOrEmpty(ns) ? "" : ns + ".") + name;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                        continue;
                    foreach (string manifestName in assembly.GetManifestResourceNames())
                    {
                        if (manifestName == resourceName || manifestName.EndsWith("." + resourceName))
                        {
                            using (Stream stream = assembly.GetManifestResourceStream(manifestName))
                            {
                                return new Bitmap(Image.FromStream(stream));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
            return null;
        }
    }
}
