/*
 * Loads device settings from a key=value setup.ini beside the executable into one lazily created
 * SetupObject, matching keys case-insensitively to public writable properties by reflection. On
 * that first load it also reconciles the serial number between the device (read and written
 * through Procedure) and the ini, and flags when the file needs rewriting. Configured() reports
 * whether startup may continue and performs that pending rewrite. Write, WriteAccuCapacity and
 * WriteDeviceType each push the serial to the device, re-read the whole file, replace a few keys
 * and write it back. Read-only properties derive the active type, part number and feature flags
 * from TypA/TypB and Config.WeldingCard.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Language;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core.Application.Remote;

namespace RENRIDOR.Core.Application
{
    [DbTable(Name = "<-__->")]
    public partial class SetupObject : PersistentObject
    {
        #region ID based on Inifile

        /// <summary>
        /// Only the file name; SetupFilepath joins it with the assembly directory.
        /// </summary>
        const String SETUP_FILE_NAME = "setup.ini";

        [DbColumn(IsPrimaryKey = true)]
        int StubId { get; set; }

        public string Name { get; set; }

        public string Typ
        {
            get
            {
                // Config.WeldingCard selects the B variant, e.g. TypA "ST 755", TypB "ST 760" and
                // WeldingCard true give "ST 760". There is no setter, so an ini key "typ" is never
                // applied and is reported as unused.
                return Config.WeldingCard ? TypB : TypA;
            }
        }
 
        public string Teilenummer
        {
            get
            {
                return Config.WeldingCard ? TeilenummerB : TeilenummerA;
            }
        }

        public string TypA { get; set; }
        public string TypB { get; set; }
        public string TeilenummerA { get; set; }
        public string TeilenummerB { get; set; }

        public string Seriennummer { get; set; }

        public string _Seriennummer
        {
            // never need to give back empty serial number.
            get
            {
                // Null or "" becomes "0", so Write and SetDeviceSerialNumber store "0" rather than
                // an empty value.
                return !string.IsNullOrEmpty(Seriennummer) ? Seriennummer : "0";
            } 
        }

        public string DeviceName
        {
            // E.g. Name "Tester" with Typ "ST 760" gives "Tester ST 760"; a null Name leaves just
            // a leading space.
            get { return string.Format("{0} {1}", Name, Typ); }
        }

        #region ST - Series checks
        
        public bool isRENRIDOR
        {
            get
            {
                // Exact comparison, so "ST 755+" is false here and only matches isST755PLUS.
                if (Typ.Equals("ST 755")) return true;
                else return false;
            }
        }
        public bool isST760
        {
            get
            {
                if (Typ.Equals("ST 760")) return true;
                else return false;
            }
        }
        public bool isST755PLUS
        {
            get {
                // Contains rather than Equals, so any type text holding "ST 755+", such as "ST
                // 755+ X", matches.
                if (Typ.Contains("ST 755+")) return true;
                else return false;
                
            }
        }
        public bool isST760PLUS
        {
            get
            {
                if (Typ.Contains("ST 760+")) return true;
                else return false;
            }
        }
        public bool isHT700RCD
        {
            get
            {
                if (Typ.Equals("HT700 RCD")) return true;
                else return false;
            }
        }
        public bool isHT700ARC
        {
            get
            {
                if (Typ.Equals("HT700 ARC")) return true;
                else return false;
            }
        }
        public bool isHT700RCDPLUS
        {
            get
            {
                // Exact match; "HT700 RCD" without the plus is handled by isHT700RCD.
                if (Typ.Equals("HT700+ RCD")) return true;
                else return false;
            }
        }
        public bool isHT700ARCPLUS
        {
            get
            {
                if (Typ.Equals("HT700+ ARC")) return true;
                else return false;
            }
        }
        public bool isSTxxxPLUS_Series
        {
            // This device recognition is only for Dynamic Device Rows --> PREVIEW function
            get
            {
                // The same four checks also drive AllowDynamicDeviceRows, AllowAutoID and
                // AllowSmartMenu.
                if (isST755PLUS || isST760PLUS || isHT700RCDPLUS || isHT700ARCPLUS) return true;
                else return false;
            }
        }
        public bool isOEM_Device
        {
            get
            {
                // Constant false; no setup value changes it.
                return false;                
            }
        }
        #endregion

        #region Static

        /// <summary>
        /// Cached object built by the Instance getter on its first call; nothing shown resets it,
        /// so the ini is read once per process.
        /// </summary>
        static SetupObject _Instance = null;
        /// <summary>
        /// Set as soon as the file exists, before parsing, so a parse failure still counts as
        /// having an ini in Configured().
        /// </summary>
        static Boolean _hasIni = false;

        #endregion

        public String FullName
        {
            get
            {
                // The translator fills the ${type} placeholder from the dictionary entry "type",
                // i.e. the current Typ.
                return Globals.Translator._("Gerätetester ${type}", new Dictionary<string, object>
                       {
                           {"type", Typ}
                       });
            }
        }

        public float Nennkapazität { get; set; }

        public String Telefonnummer { get; set; }

        public String Fax { get; set; }

        public String Email { get; set; }

        public String Internet { get; set; }

        string UpdateURL { get; set; }

        public string updateURL
        {
            get
            {
                String re = UpdateURL;
                try
                { // Falls eine HTTP URL in der config stand, soll HTTPS verwendet werden.
                    // Only a lowercase "http:" prefix is rewritten; if UpdateURL is null,
                    // StartsWith throws, the catch logs it and null is returned.
                    if (re.StartsWith("http:"))
                    {
                        re = re.Replace("http:", "https:");
                    }
                }
                catch (System.Exception e)
                {
                    Globals.Logger.LogException(e);
                }
                return re;
            }
            set
            {
                UpdateURL = value;
            }
        }

        /// <summary>
        /// Base address of the cloud service (setup.ini key cloudURL, ending in '/'); when empty the
        /// cloud connection keeps its built-in address.
        /// </summary>
        public String cloudURL { get; set; }

        public String DefaultAdminPassword { get; set; }

        public String FirstRun { get; set; }

        /// <summary>
        /// Private, so Instance is the only creator; these defaults stay for every key the ini does
        /// not supply.
        /// </summary>
        SetupObject()
        {
            // default initialisasion for OEM Device usage
            TypA = "Typ A";
            TypB = "Typ B";
            TeilenummerA = "0000000000-Typ A";
            TeilenummerB = "0000000000-Typ B";
            DefaultAdminPassword = "<DEFAULT_ADMIN_PASSWORD>";
            FirstRun = "false";
        }

        private static String SetupFilepath()
        {
            String path = string.Empty;
            // In simulation mode the path stays empty and the result is the relative "setup.ini",
            // resolved against the current directory.
            if (!Globals.SimulateCeNotWorkingAtPC)
            {
                // CodeBase is a file URI; Uri.LocalPath turns it into a file-system path whose
                // directory is taken.
                path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            }
            return Path.Combine(path, SETUP_FILE_NAME);
        }

        public static SetupObject Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Assigned before loading, so if anything below throws, the partly filled
                    // instance is still cached and returned.
                    _Instance = new SetupObject();

                    try
                    {
                        var filepath = SetupFilepath();
                        String serial = "0";

                        if (File.Exists(filepath))
                        {
                            _hasIni = true;

                            String readText;
                            using (var reader = File.OpenText(filepath))
                            {
                                readText = reader.ReadToEnd();
                            }
                            // Lines split on '\n' (a trailing '\r' is removed by Trim) and each
                            // line on every '='; only the first two parts are used, so "a=b=c"
                            // yields value "b". A line without '=' throws on key[1] and a repeated
                            // key makes ToDictionary throw; both end in the outer catch.
                            var keyValueSeperatedByEqualsign = readText.Split('\n')
                                .Where(l => !string.IsNullOrEmpty(l.Trim()))
                                .Select(k => k.Split('='));
                            var setupDict = keyValueSeperatedByEqualsign.ToDictionary(key => key[0].Trim(), key => key[1].Trim());

                            // Includes get-only properties such as Typ and DeviceName; the setter
                            // check below skips them.
                            var setupProps = typeof(SetupObject).GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList();

                            List<String> usedKey = new List<String>();

                            foreach (var setup in setupDict)
                                foreach (var prop in setupProps)
                                {
                                    // Requires a public setter, so the private UpdateURL and
                                    // StubId are never set from the file.
                                    if (prop.CanWrite && prop.GetSetMethod() != null)
                                    {
                                        if (prop.Name.ToLower() == setup.Key.ToLower())
                                        {
                                            if (prop.Name.ToLower() == "seriennummer")
                                            {
                                                // The ini serial is only remembered here; the device
                                                // value read below takes priority and this is the
                                                // fallback.
                                                serial = setup.Value;
                                            }
                                            else
                                            {
                                                // Converts the text to the property type, e.g. "2.5"
                                                // to float for Nennkapazität; an unconvertible value
                                                // throws and stops loading the remaining keys. The
                                                // break stops at the first property whose name
                                                // matches.
                                                prop.SetValue(_Instance, Convert.ChangeType(setup.Value, prop.PropertyType, null), null);
                                                usedKey.Add(setup.Key);
                                                break;
                                            }
                                        }
                                    }
                                }

                            // Reports every file key that set no property, including misspelt keys
                            // and ones naming get-only properties.
                            foreach (var unusedKey in setupDict.Keys.Except(usedKey).ToArray())
                            {
                                Globals.Logger.Warn("Unused config key: " + unusedKey);
                            }
                        }
                        else Globals.Logger.Warn("Es wurde keine setup.ini gefunden. Überspringe Setup.");
                        
                        // require seriennummer from microcontroller
                        _Instance.Seriennummer = Procedure.Procedure.GetDeviceSerialNumber();
                        // The device serial was read first; only when it is not accepted by
                        // CheckSeriennummer does the ini serial replace it and get written back to
                        // the device.
                        if (_Instance.EmptySeriennummer())
                        {
                            _Instance.Seriennummer = serial;
                            if (_Instance.EmptySeriennummer())
                            {
                                Globals.Logger.Warn("Written serialnumber to config is also empty.");
                            }
                            else
                            {
                                try
                                {
                                    // A failed write to the device is only logged; the instance
                                    // still uses the ini serial.
                                    Procedure.Procedure.SetDeviceSerialNumber(serial);
                                }
                                catch (Exception e)
                                {
                                    Globals.Logger.LogException(e);
                                }
                            }
                        }
                        else
                        {
                            // The device serial wins: e.g. device "1234" and ini "1200" sets the
                            // flag, and Configured() later rewrites the ini with "1234". An empty
                            // ini serial never triggers this.
                            if (_Instance._Seriennummer != serial && !String.IsNullOrEmpty(serial))
                            {
                                Globals.Logger.Warn("Correcting serialnumber mismatch (EEPROM: \"" + _Instance._Seriennummer + "\" / .ini: \"" + serial + "\")");
                                _Instance._UpdateIni = true;
                            }

                            // Checked only when the device already had a serial; exactly "true" or
                            // "TRUE" is reset, while "True" stays unchanged.
                            if (_Instance.FirstRun.Equals("true") || _Instance.FirstRun.Equals("TRUE"))
                            {
                                Globals.Logger.Warn("Correcting FirstRun! to false");
                                _Instance.FirstRun = "false";
                                _Instance._UpdateIni = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Globals.Logger.LogException(e);
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Returns true without an ini (after showing an error popup) so startup goes on with
        /// constructor defaults; returns false only for an unusable serial.
        /// </summary>
        public Boolean Configured()
        {
            if (!_hasIni)
            {
                InformationPopup.ShowError(Globals.Translator.Translate("Es wurde keine setup.ini gefunden. Überspringe Setup."));
                Globals.Logger.Info("Starting without setup.ini");
                return true; // Use default initialisation
            }
            // Returning here leaves _UpdateIni set, so no rewrite happens until the serial is
            // valid.
            if (EmptySeriennummer()) return false;

            if (_UpdateIni)
            {
                // Write handles its own exceptions, so the flag is cleared even when writing
                // failed.
                Write();
                _UpdateIni = false;
            }

            return true;
        }

        /// <summary>
        /// Raised only by the Instance getter when the ini serial or FirstRun needs correcting;
        /// consumed by Configured().
        /// </summary>
        Boolean _UpdateIni = false;

        Boolean EmptySeriennummer()
        {
            // Checks _Seriennummer, so a null or empty serial is passed to CheckSeriennummer as
            // "0".
            if (CheckSeriennummer(_Seriennummer)) return false;
            return true;
        }

        /// <summary>
        /// Use this function ONLY to write the nennkapazität, because the teilenumber wont be modified.
        /// </summary>
        public void WriteAccuCapacity()
        {
            // In simulation mode nothing is written, neither to the device nor to the file.
            if (!Globals.SimulateCeNotWorkingAtPC)
            {
                try
                {
                    // The serial is pushed to the device before the file is read, so it is updated
                    // even when the file step fails.
                    Procedure.Procedure.SetDeviceSerialNumber(_Seriennummer);

                    var settingsFile = SetupFilepath();
                    Dictionary<string, string> oldSettings = new Dictionary<string, string>();
                    using (var stream = new StreamReader(settingsFile))
                    {
                        var keyValueSeperatedByEqualsign = stream.ReadToEnd().Split('\n')
                            .Where(l => !string.IsNullOrEmpty(l.Trim()))
                            .Select(k => k.Split('='));
                        // Same parsing as the initial load; a malformed line or duplicate key
                        // throws here and the file is left untouched.
                        oldSettings = keyValueSeperatedByEqualsign.ToDictionary(key => key[0].Trim(), key => key[1].Trim());
                    }

                    // The key match is case-sensitive, so a file key spelt differently stays and a
                    // second line is added. The float is formatted with the current culture,
                    // matching how ChangeType read it.
                    oldSettings["nennkapazität"] = Nennkapazität.ToString();
                    // Opening the StreamWriter truncates the file; all keys read above are written
                    // back as "key = value", with only the replaced ones changed.
                    using (var stream = new StreamWriter(settingsFile))
                    {
                        oldSettings.Select(key => string.Format("{0} = {1}", key.Key, key.Value))
                            .Where(l => !string.IsNullOrEmpty(l.Trim()))
                            .ToList()
                            .ForEach(l => stream.WriteLine(l));
                        stream.Flush();
                    }
                }
                catch (Exception e)
                {
                    // In remote mode the error goes to the remote client and the log; locally it
                    // is passed to the global handler.
                    if (RemoteController.Instance.IsRemote())
                    {
                        RemoteProtocol.Error.Send("Look at screen:" + e.Message);
                        Globals.Logger.LogException(e);
                    }
                    else Globals.HandleException(e, false);
                }
            }
        }

        public void WriteDeviceType()
        {
            if (!Globals.SimulateCeNotWorkingAtPC)
            {
                try
                {
                    Procedure.Procedure.SetDeviceSerialNumber(_Seriennummer);

                    var settingsFile = SetupFilepath();
                    Dictionary<string, string> oldSettings = new Dictionary<string, string>();
                    using (var stream = new StreamReader(settingsFile))
                    {
                        var keyValueSeperatedByEqualsign = stream.ReadToEnd().Split('\n')
                            .Where(l => !string.IsNullOrEmpty(l.Trim()))
                            .Select(k => k.Split('='));
                        oldSettings = keyValueSeperatedByEqualsign.ToDictionary(key => key[0].Trim(), key => key[1].Trim());
                    }

                    // Stores both A and B variants so either WeldingCard setting finds its values
                    // on the next start.
                    oldSettings["teilenummerA"] = TeilenummerA;
                    oldSettings["teilenummerB"] = TeilenummerB;
                    oldSettings["typA"] = TypA;
                    oldSettings["typB"] = TypB;
                    using (var stream = new StreamWriter(settingsFile))
                    {
                        oldSettings.Select(key => string.Format("{0} = {1}", key.Key, key.Value))
                            .Where(l => !string.IsNullOrEmpty(l.Trim()))
                            .ToList()
                            .ForEach(l => stream.WriteLine(l));
                        stream.Flush();
                    }
                }
                catch (Exception e)
                {
                    if (RemoteController.Instance.IsRemote())
                    {
                        RemoteProtocol.Error.Send("Look at screen:" + e.Message);
                        Globals.Logger.LogException(e);
                    }
                    else Globals.HandleException(e, false);
                }
            }
        }

        public void Write()
        {
            if (!Globals.SimulateCeNotWorkingAtPC)
            {
                try
                {
                    Procedure.Procedure.SetDeviceSerialNumber(_Seriennummer);

                    var settingsFile = SetupFilepath();
                    Dictionary<string, string> oldSettings = new Dictionary<string, string>();
                    using (var stream = new StreamReader(settingsFile))
                    {
                        var keyValueSeperatedByEqualsign = stream.ReadToEnd().Split('\n')
                            .Where(l => !string.IsNullOrEmpty(l.Trim()))
                            .Select(k => k.Split('='));
                        oldSettings = keyValueSeperatedByEqualsign.ToDictionary(key => key[0].Trim(), key => key[1].Trim());
                    }

                    // Persists the values the Instance getter may have corrected: FirstRun, the
                    // capacity and the "0"-defaulted serial.
                    oldSettings["firstRun"] = FirstRun;
                    oldSettings["nennkapazität"] = Nennkapazität.ToString();
                    oldSettings["seriennummer"] = _Seriennummer;

                    using (var stream = new StreamWriter(settingsFile))
                    {
                        oldSettings.Select(key => string.Format("{0} = {1}", key.Key, key.Value))
                                    .Where(l => !string.IsNullOrEmpty(l.Trim()))
                                    .ToList()
                                    .ForEach(l => stream.WriteLine(l));
                        stream.Flush();
                    }
                }
                catch (Exception e)
                {
                    if (RemoteController.Instance.IsRemote())
                    {
                        RemoteProtocol.Error.Send("Look at screen:" + e.Message);
                        Globals.Logger.LogException(e);
                    }
                    else Globals.HandleException(e, false);
                }
            }
        }

        public Boolean AllowDynamicDeviceRows
        {
            // This device recognition is only for Dynamic Device Rows --> PREVIEW function
            get
            {
                // True for the same four plus types as isSTxxxPLUS_Series.
                if (isST755PLUS || isST760PLUS || isHT700RCDPLUS || isHT700ARCPLUS) return true;
                else return false;
            }
        }
        public Boolean AllowTestLabelPrinting
        {
            // PSZ Automat printing allowanceread
            get
            {
                // Constant true for every device type.
                return true;
            }
        }
        public Boolean AllowAutoID
        {
            get
            {
                // True for the same four plus types as isSTxxxPLUS_Series.
                if (isST755PLUS || isST760PLUS || isHT700RCDPLUS || isHT700ARCPLUS) return true; ;
                return false;
            }
        }

        public Boolean AllowSmartMenu
        {
            get
            {
                // True for the same four plus types as isSTxxxPLUS_Series.
                if (isST755PLUS || isST760PLUS || isHT700RCDPLUS || isHT700ARCPLUS) return true;
                return false;
            }
        }
        #endregion

        #region OEM Translation
        public string OEMTranslationSuffix
        {
            // Stored in the shared language model, not in this object; because the setter is
            // public, an ini key OEMTranslationSuffix is applied there by the reflection loop.
            get { return Model.Admin.Language.OEM_Suffix; }
            set { Model.Admin.Language.OEM_Suffix = value; }
        }
        #endregion
    }
}
