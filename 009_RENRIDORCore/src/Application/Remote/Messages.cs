using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RENRIDOR.Core.Application.Message;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// The text of a remote line after its command, up to the line end (CR LF).
    /// </summary>
    public class TextPayload : MessageObject
    {
        public string Text { get; set; }

        public TextPayload()
        {
            Text = "";
        }

        [MsgPart(CalcSizeMeth = "CalcSize")]
        public byte[] MarshalledText
        {
            get { return RemoteBase.ToBytes(Text ?? ""); }
            set { Text = RemoteBase.ToString(value); }
        }

        public int CalcSize(byte[] data)
        {
            int end = RemoteBase.SearchBytes(data, new byte[] { 0x0d, 0x0a });
            return end < 0 ? data.Length : end;
        }
    }

    /// <summary>
    /// A remote command with a text after it (arguments in, answer text out).
    /// </summary>
    public class TextMessage : RemoteBase
    {
        public TextMessage(string cmd) : base(cmd, new TextPayload()) { }

        public string Text
        {
            get { return ((TextPayload)Data).Text; }
            set { ((TextPayload)Data).Text = value; }
        }
    }

    /// <summary>
    /// An answer line: the command text followed by the given text, e.g. "ERROR: " + message.
    /// </summary>
    public class GenericMessage : TextMessage
    {
        public GenericMessage(string cmd) : base(cmd) { }

        public void Send(string text)
        {
            lock (this)
            {
                Text = text;
                Send();
            }
        }
    }

    /// <summary>
    /// Key/value pairs in braces, "{key=value;key=value}"; the part may be missing (no pairs).
    /// </summary>
    public class KeyValueMessage : MessageObject
    {
        public KeyValueMessage(string name)
        {
            Name = name;
            KeyValuePairs = new Dictionary<string, string>();
        }

        public string Name { get; private set; }

        public Dictionary<string, string> KeyValuePairs { get; set; }

        [MsgPart(CalcSizeMeth = "CalcSize")]
        public byte[] MarshalledPairs
        {
            get
            {
                // No pairs give no part at all, as a missing part parses to no pairs.
                if (KeyValuePairs.Count == 0)
                    return new byte[0];
                return RemoteBase.ToBytes("{" + string.Join(";", KeyValuePairs.Select(p => p.Key + "=" + p.Value).ToArray()) + "}");
            }
            set
            {
                KeyValuePairs = new Dictionary<string, string>();
                string text = RemoteBase.ToString(value).Trim('{', '}');
                foreach (string pair in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq < 0)
                        throw new MessageObjectException("Invalid pair in " + Name + ": " + pair);
                    KeyValuePairs[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
            }
        }

        public int CalcSize(byte[] data)
        {
            if (data.Length == 0 || data[0] != (byte)'{')
                return 0;
            int end = RemoteBase.SearchBytes(data, new byte[] { (byte)'}' });
            if (end < 0)
                throw new MessageObjectException("Missing } in " + Name);
            return end + 1;
        }
    }

    /// <summary>
    /// A line of key/value pairs whose command is set when it is sent (MeasureValues,
    /// MeasureValuesEV, SysValues).
    /// </summary>
    public class KeyValuePairMessage : RemoteBase
    {
        public KeyValuePairMessage() : base("", new KeyValueMessage("Values")) { }

        public Dictionary<string, string> KeyValuePairs
        {
            get { return ((KeyValueMessage)Data).KeyValuePairs; }
        }

        public void Send(string name, Dictionary<string, string> values)
        {
            lock (this)
            {
                SetCMD(name);
                ((KeyValueMessage)Data).KeyValuePairs = values;
                Send();
            }
        }
    }

    /// <summary>
    /// Binary data as Base64 text up to the line end.
    /// </summary>
    public class Base64Message : MessageObject
    {
        public Base64Message(string name)
        {
            Name = name;
            Data = new byte[0];
        }

        public string Name { get; private set; }

        public byte[] Data { get; set; }

        [MsgPart(CalcSizeMeth = "CalcSize")]
        public byte[] MarshalledData
        {
            get { return RemoteBase.ToBytes(Convert.ToBase64String(Data)); }
            set { Data = Convert.FromBase64String(RemoteBase.ToString(value)); }
        }

        public int CalcSize(byte[] data)
        {
            int end = RemoteBase.SearchBytes(data, new byte[] { 0x0d, 0x0a });
            return end < 0 ? data.Length : end;
        }
    }

    /// <summary>
    /// SetDateTime;dd.MM.yyyy HH:mm:ss (or date and time as two arguments: the ';' between them is
    /// dropped before parsing).
    /// </summary>
    public class DateTimeMessage : TextMessage
    {
        public const string FORMAT = "dd.MM.yyyy HH:mm:ss";

        public DateTimeMessage(string cmd) : base(cmd) { }

        public DateTime DateTime
        {
            get { return DateTime.ParseExact(Text.Trim(), new[] { FORMAT, "dd.MM.yyyyHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None); }
        }
    }

    /// <summary>
    /// SetHighBaudrate[;baud rate]: the rate the remote port switches to (115200 without one).
    /// </summary>
    public class BaudrateMessage : TextMessage
    {
        public BaudrateMessage(string cmd) : base(cmd) { }

        public int Baudrate
        {
            get { return string.IsNullOrEmpty(Text.Trim()) ? Hardware.RemotePort.HIGH_BAUD_RATE : int.Parse(Text.Trim(), CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// SetAccuCapacity;capacity in mAh
    /// </summary>
    public class AccuCapacityMessage : TextMessage
    {
        public AccuCapacityMessage(string cmd) : base(cmd) { }

        public float Capacity
        {
            get { return float.Parse(Text.Trim(), CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// SetDisplayBrightness;percent
    /// </summary>
    public class BrightnessMessage : TextMessage
    {
        public BrightnessMessage(string cmd) : base(cmd) { }

        public int Brightness
        {
            get { return int.Parse(Text.Trim(), CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// GetRpeCalibration, SetRpeCalibration;{offset=value;gain=value}: the resistance calibration of
    /// the EV adapter's RPE measurement.
    /// </summary>
    public class CalibrateRpeMessage : RemoteBase
    {
        public CalibrateRpeMessage(string cmd) : base(cmd, new KeyValueMessage("Calibration")) { }

        public Dictionary<string, string> Values
        {
            get { return ((KeyValueMessage)Data).KeyValuePairs; }
        }
    }

    /// <summary>
    /// Calibrate;arguments
    /// </summary>
    public class CalibrateMessage : TextMessage
    {
        public CalibrateMessage(string cmd) : base(cmd) { }
    }

    /// <summary>
    /// The answer to *WhoAreYou: "IAm" and the device's identification.
    /// </summary>
    public class IAmMessage : GenericMessage
    {
        public IAmMessage(string cmd) : base(cmd) { }
    }

    /// <summary>
    /// The answer to Help: "KnownCommands" and the list of commands.
    /// </summary>
    public class HelpAnswer : GenericMessage
    {
        public HelpAnswer(string cmd) : base(cmd) { }
    }

    /// <summary>
    /// Explain;command: asks for the description of a command.
    /// </summary>
    public class ExplainMessage : TextMessage
    {
        public ExplainMessage(string cmd) : base(cmd) { }

        public string Command
        {
            get { return Text.Trim(); }
        }
    }

    /// <summary>
    /// GetResource;path: a resource path whose parts are separated by '.', '/' or '\'.
    /// </summary>
    public class GetResourceMessage : TextMessage
    {
        public GetResourceMessage(string cmd) : base(cmd) { }

        public IEnumerable<string> Path
        {
            get { return Text.Trim().Split(new[] { '.', '/', '\\' }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }
}
