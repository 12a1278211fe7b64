/*
 * Holds the device's remote-protocol messages as shared static instances, so callers send or
 * compare against the same objects instead of building their own. The static constructor creates
 * them once and gives each one the command text it carries. Start messages also get a numeric code
 * and two integer arrays, passed as written. The private constructor keeps the class from being
 * instantiated. A receive handler answers a resource request by loading the named image, encoding
 * it as a bitmap and sending the bytes through the shared Resource message.
 */
using System;
using Telveren;
using System.IO;
using System.Linq;
using Telveren.Collections;
using Telveren.RENRIDOR;
using Telveren.RENRIDOR.Mapping;
using Telveren.RENRIDOR.Message;
using System.Data.SQLite;
 

namespace RENRIDOR.Core.Application.Remote
{
  /// <summary>
  /// Klasse zur Verwaltung des RENRIDOR Prüfgerätes.
  /// </summary>
  public class RemoteProtocol
  {
    #region Properties

    /// <summary>
    /// Setters are public, so any caller can replace one of these shared instances, and every later
    /// reader of the property then gets the replacement.
    /// </summary>
    public static RemoteBase WhoAreYou { get; set; }
    public static IAmMessage IAm { get; set; }

    public static RemoteBase Help { get; set; }
    public static HelpAnswer HelpAnswer { get; set; }

    public static ExplainMessage Explain { get; set; }

    /// <summary>
    /// Property names and command texts do not always match: Remote carries "REMOTE", Ping carries
    /// "PING" and RequestMeasureValues carries "GetMeasureValues". Search by the text when tracing
    /// a command.
    /// </summary>
    public static RemoteBase RemoteSuperUserTelverenProduction { get; set; }
    public static RemoteBase Remote { get; set; }
    public static RemoteBase Local { get; set; }
    public static RemoteBase Ping { get; set; }
    public static RemoteBase Pong { get; set; }
    public static RemoteBase RemoteDebug { get; set; }

    public static RemoteBase GetTime { get; set; }
    public static RemoteBase GetDate { get; set; }
    public static DateTimeMessage SetDateTime { get; set; }

    public static RemoteBase SetHighBaudrate { get; set; }

    public static RemoteBase GetAccuState { get; set; }
    public static RemoteBase GetAccuCapacity { get; set; }
    public static RemoteBase SetAccuCapacity { get; set; }
    public static RemoteBase GetSystemTypes { get; set; }
    public static RemoteBase SetSystemTypes { get; set; }
    public static RemoteBase GetGridType { get; set; }
    public static RemoteBase GetDisplayBrightness { get; set; }
    public static RemoteBase SetDisplayBrightness { get; set; }

    public static RemoteBase GetKernelVersion { get; set; }

    public static RemoteBase SetSerialNumber { get; set; }

    public static RemoteBase GetWLANInformation { get; set; }
    public static RemoteBase GetBluetoothInformation { get; set; }

    public static RemoteBase GetRpeCalibration { get; set; }
    public static RemoteBase SetRpeCalibration { get; set; }

    public static RemoteBase GetProcedureCounter { get; set; }
    public static RemoteBase GetRuleSetCounter { get; set; }
    public static RemoteBase GetTestplanCounter { get; set; }

    public static RemoteBase DoBeep { get; set; }
    public static RemoteBase Stop { get; set; }
    public static RemoteBase RequestMeasureValues { get; set; }
    public static RemoteBase RequestSysValues { get; set; }

    public static RemoteBase Pause { get; set; }
    public static RemoteBase Continue { get; set; }
    public static RemoteBase Reset { get; set; }
    public static RemoteBase Umpolung { get; set; }
    public static RemoteBase Calibrate { get; set; }

    public static GenericMessage Noop { get; set; }
    public static GenericMessage Error { get; set; }
    public static GenericMessage Ok { get; set; }
    public static GenericMessage RequestedValue { get; set; }
    public static GetResourceMessage GetResource { get; set; }
    public static ResourceMessage Resource { get; set; }
    /// <summary>
    /// Three separate KeyValuePairMessage instances, created without a command text, so measured
    /// values, EV values and system values never share one object.
    /// </summary>
    public static KeyValuePairMessage MeasureValues { get; set; }
    public static KeyValuePairMessage MeasureValuesEV { get; set; }
    public static KeyValuePairMessage SysValues { get; set; }

    /// <summary>
    /// Each start message pairs its text with a numeric code and two integer arrays; the codes
    /// assigned in the static constructor are all distinct, so a code matches exactly one start
    /// message.
    /// </summary>
    public static StartMessage RPEStart { get; set; }
    public static StartMessage RISO1Start { get; set; }
    public static StartMessage RISO2Start { get; set; }
    public static StartMessage RISO3Start { get; set; }
    public static StartMessage RISO4Start { get; set; }
    public static StartMessage IPEStart { get; set; }
    public static StartMessage IABLStart { get; set; }
    public static StartMessage PABLStart { get; set; }
    public static StartMessage IBERStart { get; set; }
    public static StartMessage FunktionStart { get; set; }
    public static StartMessage KabelStart { get; set; }
    public static StartMessage UAStart { get; set; }
    public static StartMessage UASchweißStart { get; set; }
    public static StartMessage IberSchweißStart { get; set; }

    public static StartMessage PRCDAC_Start { get; set; }
    public static StartMessage PRCDA_Start { get; set; }
    public static StartMessage PRCDF_Start { get; set; }
    public static StartMessage PRCDB_Start { get; set; }
    public static StartMessage PRCDBPlus_Start { get; set; }
    public static StartMessage PRCD2Pol_Start { get; set; }
    public static StartMessage PRCD3Pol_Start { get; set; }
    public static StartMessage PRCDK_Start { get; set; }
    public static StartMessage PRCDS_Start { get; set; }
    public static StartMessage PRCDSPlus_Start { get; set; }
    public static StartMessage PRCDDC_Start { get; set; }
    public static StartMessage EV_Start { get; set; }

    public static StartMessage EVM2T2P1_Start { get; set; }
    public static StartMessage EVM2T2P3_Start { get; set; }
    public static StartMessage EVM2T1P1_Start { get; set; }
    public static StartMessage EVM3T2P1_Start { get; set; }
    public static StartMessage EVM3T2P3_Start { get; set; }
    public static StartMessage EVM3T1P1_Start { get; set; }


    #endregion


    /// <summary>
    /// Initialisiert die Nachrichten des Protokolls.
    /// </summary>
    static RemoteProtocol()
    {
      // Runs once, before the first access to any static member, so every property is already set
      // when read; if a constructor here throws, the type fails with a TypeInitializationException
      // on each later access. WhoAreYou is the only command text here that begins with an
      // asterisk.
      WhoAreYou = new RemoteBase("*WhoAreYou", null);

      GetTime = new RemoteBase("GetTime", null);
      GetDate = new RemoteBase("GetDate", null);
      SetDateTime = new DateTimeMessage("SetDateTime");

      // The property is typed RemoteBase but holds a BaudrateMessage; AccuCapacityMessage,
      // SystemTypesMessage, BrightnessMessage, SerialNumberMessage, CalibrateRpeMessage and
      // CalibrateMessage are stored the same way, which compiles only because those types convert
      // to RemoteBase.
      SetHighBaudrate = new BaudrateMessage("SetHighBaudrate");

      DoBeep = new RemoteBase("DoBeep", null);

      GetAccuState = new RemoteBase("GetAccuState", null);
      GetAccuCapacity = new RemoteBase("GetAccuCapacity", null);
      SetAccuCapacity = new AccuCapacityMessage("SetAccuCapacity");

      GetSystemTypes = new RemoteBase("GetSystemTypes", null);
      SetSystemTypes = new SystemTypesMessage("SetSystemTypes");

      GetGridType = new RemoteBase("GetGridType", null);

      GetDisplayBrightness = new RemoteBase("GetDisplayBrightness", null);
      SetDisplayBrightness = new BrightnessMessage("SetDisplayBrightness");

      GetKernelVersion = new RemoteBase("GetKernelVersion", null);

      SetSerialNumber = new SerialNumberMessage("SetSerialNumber");

      GetWLANInformation = new RemoteBase("GetWLANInformation", null);
      GetBluetoothInformation = new RemoteBase("GetBluetoothInformation", null);

      // Both calibration messages use the same type and differ only in their command text.
      GetRpeCalibration = new CalibrateRpeMessage("GetRpeCalibration");
      SetRpeCalibration = new CalibrateRpeMessage("SetRpeCalibration");

      GetProcedureCounter = new RemoteBase("GetProcedureCounter", null);
      GetRuleSetCounter = new RemoteBase("GetRuleSetCounter", null);
      GetTestplanCounter = new RemoteBase("GetTestplanCounter", null);

      Help = new RemoteBase("Help", null);
      // The answer to Help uses the text "KnownCommands", not "Help".
      HelpAnswer = new HelpAnswer("KnownCommands");

      Explain = new ExplainMessage("Explain");

      Remote = new RemoteBase("REMOTE", null);
      RemoteSuperUserTelverenProduction = new RemoteBase("RemoteSuperUserTelverenProduction", null);
      Local = new RemoteBase("LOCAL", null);
      Pause = new RemoteBase("Pause", null);
      Continue = new RemoteBase("Continue", null);
      Reset = new RemoteBase("Reset", null);
      Umpolung = new RemoteBase("Umpolung", null);
      Calibrate = new CalibrateMessage("Calibrate");

      Ping = new RemoteBase("PING", null);
      Pong = new RemoteBase("PONG", null);
      IAm = new IAmMessage("IAm");

      RemoteDebug = new RemoteBase("RemoteDebug", null);

      Noop = new GenericMessage("NOOP");
      // Error's text ends in a colon and a space, unlike the other generic messages; keep that if
      // other code compares against it.
      Error = new GenericMessage("ERROR: ");
      Ok = new GenericMessage("OK");
      RequestedValue = new GenericMessage("");

      MeasureValues = new KeyValuePairMessage();
      MeasureValuesEV = new KeyValuePairMessage();
      SysValues = new KeyValuePairMessage();

      #region Starts

      // Arguments are the start text, its code and two integer arrays, passed as written,
      // including the unsorted order {1, 3, 2}.
      RPEStart = new StartMessage("RPE", 1, new[] { 1, 3, 2 }, new int[] { 1 });
      RISO1Start = new StartMessage("RISO-1", 15, new[] { 1, 3, 2 }, new int[] { 1, 2, 3 });
      RISO2Start = new StartMessage("RISO-2", 16, new[] { 1, 3, 2 }, new int[] { 1, 2, 3 });
      RISO3Start = new StartMessage("RISO-3", 17, new[] { 1, 3, 2 }, new int[] { 1, 2, 3 });
      // RISO-4 breaks the RISO pattern: code 32 instead of the 15 to 17 run, and {1} instead of
      // {1, 2, 3} as the second array.
      RISO4Start = new StartMessage("RISO-4", 32, new[] { 1, 3, 2 }, new int[] { 1 });
      IPEStart = new StartMessage("IPE", 19, new[] { 1, 3 }, new int[] { 1 });
      // IABL and PABL both use {2} for each array.
      IABLStart = new StartMessage("IABL", 21, new[] { 2 }, new int[] { 2 });
      PABLStart = new StartMessage("PABL", 22, new[] { 2 }, new int[] { 2 });
      IBERStart = new StartMessage("IBER", 20, new[] { 1, 3 }, new int[] { 1, 2 });
      FunktionStart = new StartMessage("FUNKTION", 31, new[] { 1, 3, 2 }, new int[] { 1, 2 });
      KabelStart = new StartMessage("KABEL", 26, new[] { 1, 3, 2 }, new int[] { 1, 2 });
      UAStart = new StartMessage("UA", 24, new[] { 1 }, new int[] { 1, 2 });
      UASchweißStart = new StartMessage("UASCHWEISS", 25, new[] { 3 }, new int[] { 1, 2 });
      IberSchweißStart = new StartMessage("IBERSCHWEISS", 23, new[] { 3 }, new int[] { 1, 2 });

      // The PRCD variants take consecutive codes 3 to 12, each with {1} for both arrays.
      PRCDAC_Start = new StartMessage("PRCDAC", 3, new[] { 1 }, new int[] { 1 });
      PRCDA_Start = new StartMessage("PRCDA", 4, new[] { 1 }, new int[] { 1 });
      PRCDF_Start = new StartMessage("PRCDF", 5, new[] { 1 }, new int[] { 1 });
      PRCDB_Start = new StartMessage("PRCDB", 6, new[] { 1 }, new int[] { 1 });
      PRCDBPlus_Start = new StartMessage("PRCDBPlus", 7, new[] { 1 }, new int[] { 1 });
      PRCD2Pol_Start = new StartMessage("PRCD2Pol", 8, new[] { 1 }, new int[] { 1 });
      PRCD3Pol_Start = new StartMessage("PRCD3Pol", 9, new[] { 1 }, new int[] { 1 });
      PRCDK_Start = new StartMessage("PRCDK", 10, new[] { 1 }, new int[] { 1 });
      PRCDS_Start = new StartMessage("PRCDS", 11, new[] { 1 }, new int[] { 1 });
      PRCDSPlus_Start = new StartMessage("PRCDSPlus", 12, new[] { 1 }, new int[] { 1 });

      // PRCD-DC stands apart from that run with code 33.
      PRCDDC_Start = new StartMessage("PRCD-DC", 33, new[] { 1 }, new int[] { 1 });

      // The EV codes span 35 to 41 but are not assigned in numeric order, so match by code, not by
      // position in this list.
      EV_Start = new StartMessage("EV", 35, new[] { 1 }, new int[] { 1 });
      EVM2T2P1_Start = new StartMessage("EVM2T2P1", 37, new[] { 1 }, new int[] { 1 });
      EVM2T2P3_Start = new StartMessage("EVM2T2P3", 38, new[] { 1 }, new int[] { 1 });
      EVM2T1P1_Start = new StartMessage("EVM2T1P1", 36, new[] { 1 }, new int[] { 1 });
      EVM3T2P1_Start = new StartMessage("EVM3T2P1", 40, new[] { 1 }, new int[] { 1 });
      EVM3T2P3_Start = new StartMessage("EVM3T2P3", 41, new[] { 1 }, new int[] { 1 });
      EVM3T1P1_Start = new StartMessage("EVM3T1P1", 39, new[] { 1 }, new int[] { 1 });

      // Stop is a plain RemoteBase, not a StartMessage, so it carries no code or arrays.
      Stop = new RemoteBase("STOP", null);

      RequestMeasureValues = new RemoteBase("GetMeasureValues", null);
      RequestSysValues = new RemoteBase("GetSysValues", null);

      #endregion

      // Built last; GetResource_OnReceive expects its sender to be this message type and replies
      // through Resource.
      GetResource = new GetResourceMessage("GetResource");
      Resource = new ResourceMessage("Resource");
    }

    /// <summary>
    /// The private constructor blocks instances, so everything goes through the static properties.
    /// </summary>
    private RemoteProtocol()
    {
    }

    /// <summary>
    /// The attribute makes the compiler warn at any call site with the given text.
    /// </summary>
    [Obsolete("??")]
    internal static void GetResource_OnReceive(object sender, EventArgs e)
    {
      // A sender that is not a GetResourceMessage makes the cast throw InvalidCastException. Path
      // is copied to an array so it can be indexed from the end.
      var path = ((GetResourceMessage)sender).Path.ToArray();
      // The last two segments form the resource name, which needs at least two segments or
      // indexing throws; for Path ["Images", "Icons", "Logo", "png"] this gives "Logo.png".
      var name = path[path.Length - 2] + "." + path[path.Length - 1];
      // The leading segments, joined with dots, form the namespace; the same example gives
      // "Images.Icons".
      var @namespace = string.Join(".", path.Take(path.Length - 2).ToArray());
      
      var img = Resources.GetImage(name, @namespace);
      var str = new MemoryStream();
      // Encodes as BMP whatever the stored format is; ToArray then copies the whole stream content
      // regardless of the current position.
      img.Save(str, System.Drawing.Imaging.ImageFormat.Bmp);
      // Bytes must be set before Send, because Resource is one shared instance and keeps these
      // bytes until the next request overwrites them.
      Resource.Bytes = str.ToArray();
      Resource.Send();
    }
   
  }
}
