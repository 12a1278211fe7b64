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
            Globals.initializationDone = true;
        }
    }
}
