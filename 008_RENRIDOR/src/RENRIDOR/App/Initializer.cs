using System;
using RENRIDOR.Core.Application.Procedure;
using Telveren;

namespace RENRIDOR.App {
    /// <summary>
    /// Geräte-Initialisierung beim Programmstart, nachdem das Hauptfenster erzeugt ist:
    /// Kommunikation mit der Messplatine aufbauen. Ein Fehler wird protokolliert; das Programm
    /// startet trotzdem, damit Datenbank und Einstellungen erreichbar bleiben.
    /// </summary>
    public static class Initializer {
        public static void InitDevice() {
            try {
                Procedure.InitDevice();
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
            // Fernsteuerung über die serielle Schnittstelle (COM2).
            RENRIDOR.Core.Application.Remote.RemoteController.Instance.Start();
            StartDeviceThreads();
            // Akkuanzeige in der Kopfzeile (Akku-Programm auf TCP 9998).
            BatteryThread.Start();
            Globals.initializationDone = true;
        }

        /// <summary>
        /// Speichermedien überwachen (SD-Karte, USB-Stick): der Zustand geht an die Kopfzeile
        /// (TelverenForm.HasSdCard/HasUsb, nach denen Program.AppManager eine Datenbank auf einem
        /// entfernten Medium fallen lässt), danach wird SDCardFullRead/USBStickFullRead gemeldet
        /// (AutoTestForm schließt die Datenbank und warnt). Dann die Bluetooth-Suche (BluetoothHelper).
        /// </summary>
        public static void StartDeviceThreads() {
            try {
                Briberen.DeviceNotificationsThread.SDCardStateChanged += state => {
                    Telveren.Gui.Forms.TelverenForm.HasSdCard = state;
                    EventHandler read = Briberen.DeviceNotificationsThread._SDCardFullRead;
                    if (read != null) read(null, EventArgs.Empty);
                };
                Briberen.DeviceNotificationsThread.MemStick1StateChanged += state => {
                    Telveren.Gui.Forms.TelverenForm.HasUsb = state;
                    EventHandler read = Briberen.DeviceNotificationsThread._USBStickFullRead;
                    if (read != null) read(null, EventArgs.Empty);
                };
                Briberen.DeviceNotificationsThread.StartThread();
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
            BluetoothHelper.Instance.Init();
        }
    }
}
