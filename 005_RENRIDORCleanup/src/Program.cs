/*
 * Clears the read-only attribute from every file and subdirectory beneath a fixed root directory,
 * walking the tree depth-first through recursion.
 */
using System.IO;

namespace RENRIDOR.Cleanup
{
    class Program
    {
        public static void ScrubAttributes(string target_dir)
        {
            string[] fileEntries = Directory.GetFiles(target_dir);
            string[] subdirectoryEntries = Directory.GetDirectories(target_dir);

            foreach (string fileName in fileEntries) {
                FileInfo fileInfo = new FileInfo(fileName);
                FileAttributes attributes = fileInfo.Attributes;
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    // Only the ReadOnly bit is removed; other attributes such as Hidden stay set.
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                }
            }

            foreach (string subdirectory in subdirectoryEntries) {
                DirectoryInfo directoryInfo = new DirectoryInfo(subdirectory);
                FileAttributes attributes = directoryInfo.Attributes;
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    directoryInfo.Attributes &= ~FileAttributes.ReadOnly;
                }
                // Recursion follows the directory's own flag change, and any failing path throws,
                // ending the whole walk.
                ScrubAttributes(subdirectory);
            }
        }

        static void Main(string[] args)
        {
            // The root's own attributes are never changed, only entries beneath it.
            ScrubAttributes("/FFSDISK");
        }
    }
}
