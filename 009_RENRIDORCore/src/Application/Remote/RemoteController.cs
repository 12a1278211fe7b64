using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Data;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// Steuerung über die serielle Fernbedienung (PC). Die Startphase fragt nur IsRemote ab:
    /// Fehler gehen dann an die Gegenstelle statt auf den Bildschirm. Start hängt die Befehle des
    /// RemoteProtocol an ihre Bearbeitung; jede Antwort ist eine Zeile mit CR LF: OK, ERROR: Text,
    /// der erfragte Wert (RequestedValue) oder eine eigene Antwort (IAm, KnownCommands, PONG,
    /// MeasureValues, SysValues, Resource).
    /// </summary>
    public class RemoteController
    {
        private static RemoteController _Instance;
        public static RemoteController Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new RemoteController();
                return _Instance;
            }
        }

        /// <summary>
        /// true, solange eine Fernsteuerung aktiv ist.
        /// </summary>
        public bool Active { get; set; }

        public bool IsRemote()
        {
            return Active;
        }

        /// <summary>
        /// Remote lines sent and received are logged (command RemoteDebug).
        /// </summary>
        public bool Remote_Debug { get; set; }

        /// <summary>
        /// Remote control by the production (command RemoteSuperUserTelverenProduction): the
        /// procedures then skip their questions to the user.
        /// </summary>
        public bool SuperUser { get; set; }

        public bool IsRemoteSuperUser()
        {
            return Active && SuperUser;
        }

        private bool started;

        /// <summary>
        /// Opens the remote port (RemotePort, COM2) and attaches the handler of every command. Called
        /// once by the program's start; an error is logged and the program runs without remote control.
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                if (started)
                    return;
                started = true;
            }
            try
            {
                RemoteProtocol.WhoAreYou.OnReceive += (s, e) => RemoteProtocol.IAm.Send(";" + SetupObject.Instance.DeviceName + ";" + SetupObject.Instance._Seriennummer);
                RemoteProtocol.Help.OnReceive += (s, e) => RemoteProtocol.HelpAnswer.Send(";" + string.Join(";", Commands().Select(c => c.ToString()).ToArray()));
                RemoteProtocol.Explain.OnReceive += Explain_OnReceive;
                RemoteProtocol.Remote.OnReceive += (s, e) => SetMode(true, false);
                RemoteProtocol.RemoteSuperUserTelverenProduction.OnReceive += (s, e) => SetMode(true, true);
                RemoteProtocol.Local.OnReceive += (s, e) => SetMode(false, false);
                RemoteProtocol.Ping.OnReceive += (s, e) => RemoteProtocol.Pong.Send();
                RemoteProtocol.RemoteDebug.OnReceive += (s, e) => { Remote_Debug = !Remote_Debug; Ok(); };

                RemoteProtocol.GetTime.OnReceive += (s, e) => Answer(Globals.SystemEnvironment.GetSysDateTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                RemoteProtocol.GetDate.OnReceive += (s, e) => Answer(Globals.SystemEnvironment.GetSysDateTime().ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
                RemoteProtocol.SetDateTime.OnReceive += (s, e) => { Globals.SystemEnvironment.SetSysDateTime(((DateTimeMessage)s).DateTime); Ok(); };
                RemoteProtocol.SetHighBaudrate.OnReceive += SetHighBaudrate_OnReceive;
                RemoteProtocol.DoBeep.OnReceive += (s, e) => { Beeper.Instance.DoBeep(1, 500); Ok(); };

                RemoteProtocol.GetAccuState.OnReceive += (s, e) => Answer(Battery.Instance.ToString());
                RemoteProtocol.GetAccuCapacity.OnReceive += (s, e) => Answer(SetupObject.Instance.Nennkapazität.ToString(CultureInfo.InvariantCulture));
                RemoteProtocol.SetAccuCapacity.OnReceive += (s, e) =>
                {
                    SetupObject.Instance.Nennkapazität = ((AccuCapacityMessage)s).Capacity;
                    SetupObject.Instance.WriteAccuCapacity();
                    Ok();
                };
                RemoteProtocol.GetSystemTypes.OnReceive += (s, e) =>
                {
                    SetupObject setup = SetupObject.Instance;
                    Answer("TeilenummerA=" + setup.TeilenummerA + ";TeilenummerB=" + setup.TeilenummerB + ";TypA=" + setup.TypA + ";TypB=" + setup.TypB);
                };
                RemoteProtocol.SetSystemTypes.OnReceive += (s, e) =>
                {
                    var message = (SystemTypesMessage)s;
                    SetupObject setup = SetupObject.Instance;
                    setup.TeilenummerA = message.teilenummmerA;
                    setup.TeilenummerB = message.teilenummmerB;
                    setup.TypA = message.typA;
                    setup.TypB = message.typB;
                    setup.WriteDeviceType();
                    Ok();
                };
                RemoteProtocol.SetSerialNumber.OnReceive += (s, e) =>
                {
                    SetupObject.Instance.Seriennummer = ((SerialNumberMessage)s).serialnumber;
                    SetupObject.Instance.Write();
                    Ok();
                };
                RemoteProtocol.GetGridType.OnReceive += (s, e) => RemoteProtocol.Error.Send("GetGridType: no grid type is known on this device");
                RemoteProtocol.GetDisplayBrightness.OnReceive += (s, e) => Answer(Globals.SystemEnvironment.DisplayBrightnessPercent.ToString(CultureInfo.InvariantCulture));
                RemoteProtocol.SetDisplayBrightness.OnReceive += (s, e) => { Globals.SystemEnvironment.DisplayBrightnessPercent = ((BrightnessMessage)s).Brightness; Ok(); };
                RemoteProtocol.GetKernelVersion.OnReceive += (s, e) => Answer(System.Environment.OSVersion.ToString());
                RemoteProtocol.GetWLANInformation.OnReceive += (s, e) => Answer(string.Join(";", WlanInfo.All.Select(w => w.SSID + "=" + w.StateText).ToArray()));
                RemoteProtocol.GetBluetoothInformation.OnReceive += (s, e) =>
                    Answer(string.Join(";", Globals.SystemEnvironment.SearchBluetoothDevices().Select(b => b.Name + "=" + b.Address).ToArray()));
                RemoteProtocol.GetRpeCalibration.OnReceive += GetRpeCalibration_OnReceive;
                RemoteProtocol.SetRpeCalibration.OnReceive += SetRpeCalibration_OnReceive;
                RemoteProtocol.Calibrate.OnReceive += (s, e) => { Battery.Instance.DoCalibration(); Ok(); };

                RemoteProtocol.GetProcedureCounter.OnReceive += (s, e) => Answer(Counters(name => !name.StartsWith("TEST_") && !name.StartsWith("RuleSet-")));
                RemoteProtocol.GetRuleSetCounter.OnReceive += (s, e) => Answer(Counters(name => name.StartsWith("RuleSet-")));
                RemoteProtocol.GetTestplanCounter.OnReceive += (s, e) => Answer(Counters(name => name.StartsWith("TEST_")));

                foreach (PropertyInfo property in typeof(RemoteProtocol).GetProperties(BindingFlags.Public | BindingFlags.Static))
                    if (property.PropertyType == typeof(StartMessage))
                        ((StartMessage)property.GetValue(null, null)).OnReceive += Start_OnReceive;
                RemoteProtocol.Stop.OnReceive += (s, e) => { Running().Stop(); Ok(); };
                RemoteProtocol.Pause.OnReceive += (s, e) => { Running().Pause(); Ok(); };
                RemoteProtocol.Continue.OnReceive += (s, e) =>
                {
                    Running().Start((ushort)Procedure.Procedure.TargetTime, false, true);
                    Ok();
                };
                RemoteProtocol.Reset.OnReceive += (s, e) => { Running().Reset(); Ok(); };
                RemoteProtocol.Umpolung.OnReceive += (s, e) => { Running().ChangePolarity(); Ok(); };
                RemoteProtocol.RequestMeasureValues.OnReceive += RequestMeasureValues_OnReceive;
                RemoteProtocol.RequestSysValues.OnReceive += RequestSysValues_OnReceive;

                RemoteProtocol.GetResource.OnReceive += RemoteProtocol.GetResource_OnReceive;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        #region Answers

        private static void Ok()
        {
            RemoteProtocol.Ok.Send("");
        }

        private static void Answer(string value)
        {
            RemoteProtocol.RequestedValue.Send(value);
        }

        private void SetMode(bool remote, bool superUser)
        {
            Active = remote;
            SuperUser = superUser;
            Ok();
        }

        /// <summary>
        /// The commands the device answers (those with a handler), in the order of RemoteProtocol.
        /// </summary>
        private static IEnumerable<RemoteBase> Commands()
        {
            return typeof(RemoteProtocol).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => p.GetValue(null, null) as RemoteBase)
                .Where(m => m != null && m.IsReceivable);
        }

        private static void Explain_OnReceive(object sender, EventArgs e)
        {
            string command = ((ExplainMessage)sender).Command;
            RemoteBase message = Commands().FirstOrDefault(c => c.ToString() == command);
            if (message == null)
            {
                RemoteProtocol.Error.Send("unknown command " + command);
                return;
            }
            string syntax = command;
            if (message is StartMessage)
            {
                var payload = (StartMessage.Payload)message.Data;
                string[] norms = { "", "VDE701", "VDE751", "VDE544" };
                syntax += ";" + string.Join("|", payload.VDE.Rulesets.Select(r => norms[r]).ToArray())
                    + ";" + string.Join("|", payload.SK.Schutzklassen.Select(k => "SK" + k).ToArray())
                    + ";{Option=Wert;...};{Grenzwert=Wert;...}";
            }
            else if (message is DateTimeMessage)
                syntax += ";" + DateTimeMessage.FORMAT;
            else if (message is BaudrateMessage)
                syntax += "[;" + RemotePort.HIGH_BAUD_RATE + "]";
            else if (message is AccuCapacityMessage)
                syntax += ";mAh";
            else if (message is BrightnessMessage)
                syntax += ";0-100";
            else if (message is SystemTypesMessage)
                syntax += ";TeilenummerA=...;TeilenummerB=...;TypA=...;TypB=...";
            else if (message is SerialNumberMessage)
                syntax += ";Serial=" + new string('0', 12);
            else if (message is CalibrateRpeMessage && message != RemoteProtocol.GetRpeCalibration)
                syntax += ";{offset=Wert;gain=Wert}";
            else if (message is ExplainMessage)
                syntax += ";Befehl";
            else if (message is GetResourceMessage)
                syntax += ";Namensraum.Name.Endung";
            Answer(syntax);
        }

        private static void SetHighBaudrate_OnReceive(object sender, EventArgs e)
        {
            if (((BaudrateMessage)sender).Baudrate != RemotePort.HIGH_BAUD_RATE)
                throw new ArgumentException("Supported is " + RemotePort.HIGH_BAUD_RATE + " only.");
            Ok();
            // The answer still goes out at the old rate; the port is then opened again at the high
            // one with the same handlers.
            RemotePort.speed_rate = true;
            RemotePort.Create(RemotePort.Instance.PortName);
        }

        private static void GetRpeCalibration_OnReceive(object sender, EventArgs e)
        {
            MAEV1Communication.MAEV1communication.ResistCalibration calibration = RPEProcedure.Instance.Maev1CommInterface.GetResistanceCalibration();
            if (calibration == null)
                throw new InvalidOperationException("MA EV 1 does not answer.");
            Answer("{offset=" + calibration.offset.ToString(CultureInfo.InvariantCulture) + ";gain=" + calibration.gain.ToString(CultureInfo.InvariantCulture) + "}");
        }

        private static void SetRpeCalibration_OnReceive(object sender, EventArgs e)
        {
            Dictionary<string, string> values = ((CalibrateRpeMessage)sender).Values;
            if (!RPEProcedure.Instance.Maev1CommInterface.SetResistanceCalibration(
                float.Parse(values["offset"], CultureInfo.InvariantCulture), float.Parse(values["gain"], CultureInfo.InvariantCulture)))
                throw new InvalidOperationException("MA EV 1 does not answer.");
            Ok();
        }

        /// <summary>
        /// name=count of the counters (settings COUNTER_name) the filter picks.
        /// </summary>
        private static string Counters(Func<string, bool> filter)
        {
            return string.Join(";", Globals.UserManager.GetAll<Setting>()
                .Where(s => s.Name != null && s.Name.StartsWith(Counter.Prefix))
                .Select(s => s.Name.Substring(Counter.Prefix.Length))
                .Where(filter)
                .Select(name => name + "=" + Counter.GetCounter(name)).ToArray());
        }

        #endregion

        #region Measurement

        private static Procedure.Procedure Running()
        {
            Procedure.Procedure procedure = Procedure.Procedure.current;
            if (procedure == null)
                throw new InvalidOperationException("No measurement was started.");
            return procedure;
        }

        /// <summary>
        /// Starts the measurement the message names, for a device of the rule set (VDE) and
        /// protection class (SK) given, as a manual test: options set the procedure's settings of
        /// that name (TargetTime: test time in s, 0 = until STOP), thresholds the limits of the
        /// device's threshold list.
        /// </summary>
        private static void Start_OnReceive(object sender, EventArgs e)
        {
            var message = (StartMessage)sender;
            DataManager admin = DataManager.GetInstance("admin");
            Procedure.Procedure previous = Procedure.Procedure.current;
            if (previous != null && previous.State.CurrentState != ProcedureState.State.STOPPED)
                previous.Stop();
            Procedure.Procedure.ResetProcedures();

            Sequence sequence = Sequence.Create(message.VDE);
            sequence.ProtectionClass = ProtectionClass.All.First(p => p.Id == message.SK);
            TestProcedure test = admin.Get<TestProcedure>(message.Procedure);
            Procedure.Procedure procedure;
            if (message.Procedure >= TestProcedure.PRCDAC && message.Procedure <= TestProcedure.PRCDSPlus)
            {
                sequence.Device.PrcdProcedure = test;
                test = admin.Get<TestProcedure>(TestProcedure.PRCDProcedure);
                procedure = PRCDProcedure.Instance;
            }
            else if (message.Procedure >= TestProcedure.EV_MODE2_1PH_TYP1 && message.Procedure <= TestProcedure.EV_MODE3_3PH_2TYP2)
            {
                Procedure.Procedure.EVMode2_1PH_Typ1 = message.Procedure == TestProcedure.EV_MODE2_1PH_TYP1;
                Procedure.Procedure.EVMode2_1PH_Typ2 = message.Procedure == TestProcedure.EV_MODE2_1PH_TYP2;
                Procedure.Procedure.EVMode2_3PH_Typ2 = message.Procedure == TestProcedure.EV_MODE2_3PH_TYP2;
                Procedure.Procedure.EVMode3_1PH_Typ1 = message.Procedure == TestProcedure.EV_MODE3_1PH_2TYP1;
                Procedure.Procedure.EVMode3_1PH_Typ2 = message.Procedure == TestProcedure.EV_MODE3_1PH_2TYP2;
                Procedure.Procedure.EVMode3_3PH_Typ2 = message.Procedure == TestProcedure.EV_MODE3_3PH_2TYP2;
                Procedure.Procedure.isEV1phase = message.Procedure != TestProcedure.EV_MODE2_3PH_TYP2 && message.Procedure != TestProcedure.EV_MODE3_3PH_2TYP2;
                sequence.Device.EvProcedure = test;
                test = admin.Get<TestProcedure>(TestProcedure.EVProcedure);
                procedure = EVProcedure.Instance;
            }
            else
                procedure = test.Procedure;

            ushort targetTime = 0;
            foreach (KeyValuePair<string, string> option in message.Options)
            {
                if (option.Key == "TargetTime")
                    targetTime = ushort.Parse(option.Value, CultureInfo.InvariantCulture);
                else
                    SetValue(procedure, option.Key, option.Value);
            }
            foreach (KeyValuePair<string, string> threshold in message.Thresholds)
                SetValue(sequence.Device.ActiveThresholdList, threshold.Key, threshold.Value);

            procedure.Sequence = sequence;
            procedure.TestProcedure = test;
            procedure.Executed = false;
            sequence.StartProcedure(procedure);
            procedure.Start(targetTime);
            Ok();
        }

        /// <summary>
        /// Sets the property of that name (static or not) from its text; a flag takes 1/0 or true/false.
        /// </summary>
        private static void SetValue(object target, string name, string text)
        {
            if (target == null)
                throw new ArgumentException("No threshold list for " + name + ".");
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase);
            if (property == null || !property.CanWrite)
                throw new ArgumentException("Unknown setting " + name + ".");
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object value = type == typeof(bool) && (text == "0" || text == "1")
                ? text == "1"
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            property.SetValue(target, value, null);
        }

        private static void RequestMeasureValues_OnReceive(object sender, EventArgs e)
        {
            Procedure.Procedure procedure = Running();
            RemoteProtocol.MeasureValues.Send("MeasureValues", Values(procedure, procedure.MeasuredValues));
            if (procedure.MeasuredValuesEV != null && procedure.MeasuredValuesEV.Count > 0)
                RemoteProtocol.MeasureValuesEV.Send("MeasureValuesEV", Values(procedure, procedure.MeasuredValuesEV));
        }

        /// <summary>
        /// The state of the measurement, its time and ident=value of each value.
        /// </summary>
        private static Dictionary<string, string> Values(Procedure.Procedure procedure, IEnumerable<IProcedureValue> values)
        {
            var pairs = new Dictionary<string, string>();
            pairs["Procedure"] = procedure.Name;
            pairs["State"] = procedure.State.CurrentState.ToString();
            pairs["Time"] = Procedure.Procedure.ActualTime.ToString(CultureInfo.InvariantCulture);
            if (values != null)
                foreach (IProcedureValue value in values)
                    pairs[value.Ident] = Convert.ToString(value.Val, CultureInfo.InvariantCulture);
            return pairs;
        }

        /// <summary>
        /// The system values of the measuring board, read from it.
        /// </summary>
        private static void RequestSysValues_OnReceive(object sender, EventArgs e)
        {
            SystemValues values = SystemValues.Instance;
            if (!values.Values.ReadRequest.SyncSend())
                throw new InvalidOperationException("The measuring board does not answer.");
            var pairs = new Dictionary<string, string>();
            foreach (PropertyInfo property in values.GetType().GetProperties())
            {
                var part = (Message.MsgPart)Attribute.GetCustomAttribute(property, typeof(Message.MsgPart));
                if (part != null)
                    pairs[part.Name ?? property.Name] = Convert.ToString(property.GetValue(values, null), CultureInfo.InvariantCulture);
            }
            RemoteProtocol.SysValues.Send("SysValues", pairs);
        }

        #endregion
    }
}
