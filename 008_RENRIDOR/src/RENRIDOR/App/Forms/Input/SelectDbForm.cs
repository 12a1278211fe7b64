using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Input
{
    /// <summary>
    /// Auswahl der Prüfdatenbank (App-Datenbank): alle Datenbanken im Flash (Config.APP_DB_DIR),
    /// auf der SD-Karte und dem USB-Stick, dazu "Neue Datenbank", die Updater.CreateAppDb anlegt.
    /// </summary>
    public class SelectDbForm : TelverenForm
    {
        /// <summary>
        /// Eine Datenbankdatei in der Auswahl.
        /// </summary>
        private class DbEntry
        {
            public string Medium;
            public string File;

            public override string ToString()
            {
                return File == null ? Globals.Translator._("Neue Datenbank") : Globals.Translator._(Medium) + ": " + Path.GetFileNameWithoutExtension(File);
            }
        }

        /// <summary>
        /// Ordner, in denen Prüfdatenbanken liegen können.
        /// </summary>
        private static IEnumerable<DbEntry> Folders()
        {
            yield return new DbEntry { Medium = "Flash", File = Config.APP_DB_DIR };
            if (Runtime.HasSDCardDrive())
                yield return new DbEntry { Medium = "SD-Karte", File = "/SDCard" };
            if (Runtime.HasUsbStickDrive())
                yield return new DbEntry { Medium = "USB-Stick", File = "/Hard Disk" };
        }

        /// <summary>
        /// Lässt den Benutzer eine Prüfdatenbank wählen oder eine neue anlegen. Mit createNew wird
        /// ohne Auswahl gleich nach dem Namen der neuen Datenbank gefragt. True, wenn eine andere
        /// Datenbank gewählt wurde und nun Program.AppDb ist; eine neue Datenbank wird erst nach
        /// der Namenseingabe angelegt und geöffnet (dann kehrt die Tastatur zum Aufrufer zurück, und
        /// created zeigt sie dort an).
        /// </summary>
        public static bool SelectAppDb(bool createNew, Action created = null)
        {
            List<DbEntry> entries = new List<DbEntry>();
            if (!createNew)
            {
                foreach (DbEntry folder in Folders())
                {
                    if (!Directory.Exists(folder.File))
                        continue;
                    foreach (string file in Directory.GetFiles(folder.File, "*.db").OrderBy(f => f))
                    {
                        string name = Path.GetFileName(file).ToLowerInvariant();
                        if (name == "admin.db" || name == "user.db")
                            continue;
                        entries.Add(new DbEntry { Medium = folder.Medium, File = file });
                    }
                }
            }
            entries.Add(new DbEntry());

            string current = Program.AppDb is IFileDB ? Path.GetFullPath(((IFileDB)Program.AppDb).FullName) : null;
            DbEntry selected = entries.FirstOrDefault(e => e.File != null && Path.GetFullPath(e.File) == current);
            DbEntry choice = createNew ? entries[0] : TelverenComboBoxOptionsForm.GetValue<DbEntry>(Globals.Translator._("Datenbank"), entries, selected);
            if (choice == null)
                return false;
            if (choice.File == null)
            {
                KeyboardForm.GetValue<string>(name =>
                {
                    try
                    {
                        if (name != null && !Updater.CreateAppDb(name))
                            InformationPopup.ShowError(Globals.Translator._("Die Datenbank $1 existiert bereits.", name));
                        else if (name != null && created != null)
                            created();
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                        InformationPopup.ShowError(Globals.Translator._("Datenbankfehler"));
                    }
                }, "Name der Datenbank");
                return false;
            }
            if (choice == selected)
                return false;

            SqlLiteDb db = new SqlLiteDb(choice.File);
            Program.AppDb = db;
            Config.DB_DIR = Path.GetDirectoryName(db.FullName);
            Config.DB_NAME = db.FileName;
            return true;
        }
    }
}
