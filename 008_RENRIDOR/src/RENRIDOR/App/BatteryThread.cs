using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Hardware;
using Telveren;
using Telveren.Gui.Forms;

namespace RENRIDOR.App {
    /// <summary>
    /// Akkuanzeige in der Kopfzeile. Das Akku-Programm liest den Ladezustandsbaustein und antwortet
    /// auf TCP 9998 auf "&lt;Nennkapazität&gt;;false" mit dem Akkuzustand als JSON. Program.Main beendet
    /// beim Start ein noch laufendes; hier wird es neu gestartet (wie comPort den Communicator), dann
    /// alle 2 s abgefragt und der Ladestand in Prozent im aktuellen Fenster gezeigt (UpdateBattery);
    /// ob das Gerät am Netz ist, erhält Battery.Instance.
    /// Es bedient nur den ersten Client seiner Laufzeit.
    /// </summary>
    public static class BatteryThread {
        const string BatteryApp = "/FFSDISK/startup/Programm/ST755BatteryApp.exe";
        const string BatteryIcon = "Resources.Icons.statusBattery.png";
        const int Interval = 2000;

        public static void Start() {
            try {
                System.Diagnostics.Process.Start(BatteryApp, "");
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
            Thread thread = new Thread(Run);
            thread.Name = "Battery";
            thread.IsBackground = true;
            thread.Start();
        }

        static void Run() {
            TcpClient client = null;
            while (true) {
                try {
                    // Das Programm lauscht erst einen Moment nach seinem Start: bis dahin wird der
                    // Verbindungsaufbau bei jedem Durchlauf wiederholt.
                    if (client == null) {
                        client = new TcpClient();
                        client.Connect("127.0.0.1", 9998);
                        // die erste Messung des Programms dauert einige Sekunden
                        client.ReceiveTimeout = 30000;
                    }
                    exchangeBatteryData data = Request(client.GetStream());
                    // der Netzbetrieb, wie ihn das Update prüft (Battery.OnBattery)
                    bool onBattery;
                    if (bool.TryParse(data.OnBattery, out onBattery)) Battery.Instance.OnBattery = onBattery;
                    Show(data);
                } catch (Exception ex) {
                    Globals.Logger.Debug("Akku: " + ex.Message);
                    if (client != null) client.Close();
                    client = null;
                }
                Thread.Sleep(Interval);
            }
        }

        /// <summary>
        /// Die Antwort hat kein Ende-Zeichen und keine Länge: gelesen wird, bis das JSON-Objekt
        /// geschlossen ist.
        /// </summary>
        static exchangeBatteryData Request(NetworkStream stream) {
            byte[] request = Encoding.ASCII.GetBytes(SetupObject.Instance.Nennkapazität.ToString() + ";false");
            stream.Write(request, 0, request.Length);
            StringBuilder json = new StringBuilder();
            byte[] buffer = new byte[2048];
            int depth = 0;
            do {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read == 0) throw new IOException("Akku-Programm beendet");
                string part = Encoding.ASCII.GetString(buffer, 0, read);
                json.Append(part);
                foreach (char c in part) {
                    if (c == '{') depth++;
                    else if (c == '}') depth--;
                }
            } while (depth > 0 || json.ToString().IndexOf('{') < 0);
            return JsonConvert.DeserializeObject<exchangeBatteryData>(json.ToString());
        }

        /// <summary>
        /// Ladung in Prozent der Nennkapazität, auf 0 bis Nennkapazität begrenzt wie
        /// Battery.NormalizedBatteryCharge. Angezeigt im Fenster, das beim Ausführen aktuell ist.
        /// </summary>
        static void Show(exchangeBatteryData data) {
            float charge = float.Parse(data.BatteryCharge, CultureInfo.InvariantCulture);
            float capacity = float.Parse(data.Nennkapazitaet, CultureInfo.InvariantCulture);
            string text = (Math.Min(Math.Max(0, charge), capacity) / capacity * 100f).ToString("n0") + "%";
            TelverenForm form = TelverenForm.Current;
            if (form == null || !form.IsHandleCreated) return;
            form.BeginInvoke((Action)(() => {
                if (TelverenForm.Current != null) TelverenForm.Current.UpdateBattery(text, BatteryIcon);
            }));
        }
    }
}
