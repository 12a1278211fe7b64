using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RENRIDOR.Tests
{
    public class HelperProgramsTests
    {
        [Fact]
        public void CleanupClearsReadOnlyBelowTheFlashDisk()
        {
            string disk = Device.Create();
            string folder = Path.Combine(disk, "Update", "Sub");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "file.txt");
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            new DirectoryInfo(folder).Attributes |= FileAttributes.ReadOnly;

            Device.Mono("RENRIDOR.Cleanup.exe");

            Assert.Equal(0, (int)(File.GetAttributes(file) & FileAttributes.ReadOnly));
            Assert.Equal(0, (int)(new DirectoryInfo(folder).Attributes & FileAttributes.ReadOnly));
        }

        [Fact]
        public void RestartWaitsThenStartsUpdaterBat()
        {
            string disk = Device.Create();
            string log = Path.Combine(disk, "startup", "Programm", "Updater.bat.log");
            var watch = Stopwatch.StartNew();
            Device.Mono("RENRIDOR.Restart.exe");
            Assert.True(watch.ElapsedMilliseconds >= 2900);
            for (int i = 0; i < 50 && !File.Exists(log); i++)
                Thread.Sleep(100);
            Assert.Contains("Updater.bat ran", File.ReadAllText(log));
        }
    }
}
