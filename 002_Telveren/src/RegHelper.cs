using Microsoft.Win32;

namespace Telveren
{
    /// <summary>
    /// Writes the registry to its store, so keys written just before survive a power cut.
    /// </summary>
    public static class RegHelper
    {
        public static void Save()
        {
            Registry.LocalMachine.Flush();
            Registry.CurrentUser.Flush();
        }
    }
}
