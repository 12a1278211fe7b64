using RENRIDOR.Core.Model.UserDB;

namespace RENRIDOR.App.Forms.Settings.Expert
{
    /// <summary>
    /// Experten-Einstellungen ("ExpertSettingsMenu", aus dem Hauptmenü und dem Favoriten 3 des
    /// Smart-Menüs): Protokoll, Platinentest, Software-Update über Netz und USB-Stick, MA-EV1-Update.
    /// Nur für Rollen mit Zugriff auf die Experten-Einstellungen.
    /// </summary>
    public class ExpertSettingsMenu : SettingsMenu
    {
        public ExpertSettingsMenu()
            : base("ExpertSettingsMenu", "Experten-Einstellungen", new string[,] {
                { "Protokoll", "LogForm" },
                { "Platinentest", "BoardTester" },
                { "Update über Netzwerk", "WebUpdate" },
                { "Update über USB-Stick", "USBUpdate" },
                { "MA-EV1 Update", "MAEV1Updater" }
            })
        {
        }

        public override bool HasAccessRights
        {
            get
            {
                return User.ActiveUser.Role.AccessExpertSettings;
            }
        }
    }
}
