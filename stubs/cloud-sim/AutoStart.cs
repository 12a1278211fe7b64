// Stand-in for the installer efusA9x/AutoStart.exe inside an update package (the updater runs
// /Update/Unzipped/efusA9x/AutoStart.exe and then asks for a reboot). It installs nothing: it only
// records that it ran, with the package's version (Version.txt beside it) and its arguments, in
// AutoStart.exe.log beside itself. Built by make-update.sh with mcs.
using System;
using System.IO;

static class AutoStart
{
    static void Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string version = File.Exists(Path.Combine(dir, "Version.txt")) ? File.ReadAllText(Path.Combine(dir, "Version.txt")).Trim() : "";
        File.AppendAllText(Path.Combine(dir, "AutoStart.exe.log"),
            "AutoStart.exe ran " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + version + " " + string.Join(" ", args) + "\n");
    }
}
