/*
 * Builds a settings screen that lists update packages offered by a web server and installs the one
 * the user picks. Every download goes through Request, which fetches a URL over HTTPS, through a
 * configured proxy if there is one, and returns the whole body as bytes. The server's page is
 * scanned for anchor tags, and relative links are joined to the base address by GetFullUrl.
 * OnSwitchTo fills the list with current and older zip packages, and DoUpdate downloads the chosen
 * zip and its description file before switching to the "Updater" screen.
 * PhoneHomeAndCheckForUpdates compares the installed versions with those in the server's job file
 * and returns a package to install, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

using Telveren.Gui.Controls;
using Rebex.Net;
using Ionic.Zip;
using RENRIDOR.Core;

using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.App.Forms.Settings.Expert.Update
{
    /// <summary>
    /// Screen that lists update packages from the address in URL and installs the selected one.
    /// Init must run before OnSwitchTo or PhoneHomeAndCheckForUpdates, because both scan pages with
    /// UrlFinder.
    /// </summary>
    public class WebUpdate : TelverenForm
    {
        #region Properties
        /// <summary>
        /// Finds anchor tags in a directory page. Group 2 is the HREF value and group 3 is the link
        /// text. HREF must be followed directly by a quote character, and the same kind of quote
        /// must close the value just before '&gt;'.
        /// </summary>
        private Regex UrlFinder { get; set; }
        #endregion

        #region Properties

        /// <summary>
        /// One link from a directory page. URL is the HREF value as found, often relative. Name is
        /// the link text, which the list shows through ToString.
        /// </summary>
        public class UpdateURL
        {
            public string Name { get; set; }
            public string URL { get; set; }

            public UpdateURL(string url,string name)
            {
                this.URL = url;
                this.Name = name;
            }
            public override string ToString()
            {
                return Name;
            }
        }
        /// <summary>
        /// Base address of the update directory. Relative links are resolved against it, and the
        /// job file name is appended to it.
        /// </summary>
        public string URL
        {
            get 
            {
                string newUrl;

                // In simulation the address is fixed; otherwise it comes from the setup object.
                if (Telveren.Globals.SimulateCe)
                {
                    newUrl = "https://updates.example/softwareupdates/RENRIDOR_ST760/Updates/";
                }
                else
                {
                    newUrl = Core.Application.SetupObject.Instance.updateURL;
                }

                try
                {
                    // Only a leading "http:" triggers the rewrite to "https:". If newUrl is null,
                    // StartsWith throws, the exception is logged and null is returned.
                    if(newUrl.StartsWith("http:"))
                    {
                        newUrl = newUrl.Replace("http:", "https:");
                    }
                }
                catch(Exception ex)
                {
                    Telveren.Globals.Logger.LogException(ex);
                }

                return newUrl; 
            }
        }
        #endregion
        public WebUpdate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Creates UrlFinder. It is compiled once here and reused for every page scan.
        /// </summary>
        public override void Init()
        {            
            base.Init();
            UrlFinder = new Regex(@"<A\s+(?:[^>]*?\s+)?HREF=([""'])(.*?)\1>(.*?)<\/A>",
    RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }
         /// <summary>
         /// Downloads the directory page, reads the version file named by each link containing
         /// "UpdateJob.txt", and decides whether an update is available. UpdateAvailable keeps the
         /// outcome of the last such link, and updateURL keeps the last zip link in page order.
         /// Returns that zip link only when an update is available and its name differs from the
         /// stored "CurrentUpdateName". Otherwise it returns null. Any failure while comparing is
         /// logged and rethrown as a single wrapped exception.
         /// </summary>
         public UpdateURL PhoneHomeAndCheckForUpdates()
        {
            UpdateURL updateURL = null;
            UpdateURL lastUpdateURL = null;
            byte[] data = Request(URL);
            // The page is decoded as ASCII, so bytes outside ASCII do not survive, but the tag
            // syntax the regex needs does.
            String str = new ASCIIEncoding().GetString(data, 0, data.Length);
                bool UpdateAvailable = false;
           
                foreach (Match match in UrlFinder.Matches(str))
                {
                    String url = match.Groups[2].Value;
                    String name = match.Groups[3].Value;

                        // A link can match both this test and the ".zip" test below; the two are
                        // checked independently.
                        if (url.IndexOf("UpdateJob.txt", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            try
                            {
                                lastUpdateURL = new UpdateURL(url, name);

                                string fileSource = @"/Version/Version.txt";
                                // The job file is addressed by the link text appended to the base
                                // address, not by the HREF value.
                                string descriptionUrl = URL + lastUpdateURL.Name;

                                var descriptionContent = Request(descriptionUrl);

                                // The downloaded job file replaces any previous copy at
                                // /Version/Version.txt and is then read back from disk.
                                Directory.CreateDirectory("/Version");
                                if (System.IO.File.Exists(fileSource))
                                {
                                    System.IO.File.Delete(fileSource);
                                }
                                using (FileStream fileStreamFirmware = new FileStream(fileSource, FileMode.Create, FileAccess.Write))
                                {
                                    fileStreamFirmware.Write(descriptionContent, 0, descriptionContent.Length);
                                    fileStreamFirmware.Close();
                                }


                                Dictionary<string, string> values = null;
                                string GUIVersionString = null;
                                string BoardVersionString = null;
                                string STMVersion = null;
                                string GUIVersion = null;
                                double STMVersion_d = 0;
                                double GUIVersion_d = 0;
                                double BoardVersion_d = 0;
                                double GUIVersionString_d = 0;
                                Exception ex;
                                try
                                {
                                    using (System.IO.StreamReader reader = System.IO.File.OpenText(fileSource))
                                    {
                                        String[] lines = reader.ReadToEnd().Split('\n');
                                        // Only lines that contain '=' count. The key is the text
                                        // before the first '=' and the value is the text after it,
                                        // both trimmed, so "GUIVersion = 1.10" gives "GUIVersion"
                                        // → "1.10". A repeated key makes ToDictionary throw, which
                                        // is reported as a faulty description.
                                        values = lines.Where(k => k.IndexOf('=') != -1).Select(k => k.Split('=')).ToDictionary(key => key[0].Trim(), key => key[1].Trim());
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("Update Beschreibung ist fehlerhaft", ex);
                                }

                                try
                                {
                                    // A missing key throws KeyNotFoundException, which is wrapped
                                    // in a message naming the missing version.
                                    GUIVersionString = values["GUIVersion"];
                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("GUI-Version konnte nicht gefunden werden", ex);
                                }
                                try
                                {
                                    BoardVersionString = values["BoardVersion"];
                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("Board-Version konnte nicht gefunden werden", ex);
                                }

                                try
                                {
                                    // Nothing ever sets this event, so the call always blocks for
                                    // the full 10 seconds before the installed versions are read.
                                    ManualResetEvent reset = new ManualResetEvent(false);
                                    reset.WaitOne(10000);
                                    GUIVersion = Telveren.Globals.Version.ToString();
                                    STMVersion = Procedure.FirmwareVersion;
                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("Kopieren ist fehlgeschlagen", ex);
                                }

                                try
                                {
                                    // All four versions are brought into the same three-part
                                    // numeric form by VersionNumber. A part that is not a number
                                    // makes long.Parse throw, which is wrapped here.
                                    STMVersion = VersionNumber(STMVersion);
                                    GUIVersion = VersionNumber(GUIVersion);
                                    BoardVersionString = VersionNumber(BoardVersionString);
                                    GUIVersionString = VersionNumber(GUIVersionString);
                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("Entfernen vom Punkt ist fehlgeschlagen", ex);
                                }

                                try
                                {
                                    Telveren.Globals.Logger.Info("1Aktuelle FW: " + STMVersion);
                                    Telveren.Globals.Logger.Info("1Aktuelle GUI:" + GUIVersion);
                                    Telveren.Globals.Logger.Info("1Update   FW: " + BoardVersionString);
                                    Telveren.Globals.Logger.Info("1Update   GUI:" + GUIVersionString);

                                    // An empty installed version falls back to 199, and an empty
                                    // offered version falls back to 0. Conversion uses the current
                                    // culture.
                                    if (STMVersion != null && STMVersion.Length > 0)
                                        STMVersion_d = Convert.ToDouble(STMVersion);
                                    else
                                        STMVersion_d = 199;

                                    if (GUIVersion != null && GUIVersion.Length > 0)
                                        GUIVersion_d = Convert.ToDouble(GUIVersion);
                                    else
                                        GUIVersion_d = 199;


                                    if (BoardVersionString != null && BoardVersionString.Length > 0)
                                        BoardVersion_d = Convert.ToDouble(BoardVersionString);
                                    else
                                        BoardVersion_d = 0;

                                    if (GUIVersionString != null && GUIVersionString.Length > 0)
                                        GUIVersionString_d = Convert.ToDouble(GUIVersionString);
                                    else
                                        GUIVersionString_d = 0;

                                    Telveren.Globals.Logger.Info("Aktuelle FW: " + STMVersion_d);
                                    Telveren.Globals.Logger.Info("Aktuelle GUI:" + GUIVersion_d);
                                    Telveren.Globals.Logger.Info("Update   FW: " + BoardVersion_d);
                                    Telveren.Globals.Logger.Info("Update   GUI:" + GUIVersionString_d);

                                }
                                catch (Exception ex1)
                                {
                                    ex = ex1;
                                    Telveren.Globals.Logger.LogException(ex);
                                    throw new System.Exception("Konvertieren ist fehlgeschlagen", ex);
                                }

                                // Values up to 200 are multiplied by 100, and larger values are
                                // kept. Every VersionNumber result of "1.0" or above is already
                                // 10000 or more and stays unchanged. The installed fallback of 199
                                // becomes 19900, and the offered fallback of 0 stays 0.
                                STMVersion_d = STMVersion_d > 200 ? STMVersion_d : (STMVersion_d * 100);
                                GUIVersion_d = GUIVersion_d > 200 ? GUIVersion_d : (GUIVersion_d * 100);
                                BoardVersion_d = BoardVersion_d > 200 ? BoardVersion_d : (BoardVersion_d * 100);
                                GUIVersionString_d = GUIVersionString_d > 200 ? GUIVersionString_d : (GUIVersionString_d * 100);
                                // An update exists when the offered GUI is newer than the running
                                // one, or the offered board version is newer than the firmware.
                                // The firmware value must also be above zero. Example: firmware
                                // "1.9" gives 10900 and BoardVersion "1.10" gives 11000, so the
                                // result is true.
                                if ((GUIVersionString_d > GUIVersion_d || BoardVersion_d > STMVersion_d) && STMVersion_d > 0)
                                {
                                    UpdateAvailable = true;
                                }
                                else
                                {
                                    UpdateAvailable = false;
                                }


                            }
                            catch (Exception ex1)
                            {
                                Exception ex = ex1;
                                UpdateAvailable = false;
                                Telveren.Globals.Logger.Error("Update-Prozess: SW Vergleich ist fehlgeschlagen.");
                                Telveren.Globals.Logger.LogException(ex);
                                throw new System.Exception("Update-Prozess: SW Vergleich ist fehlgeschlagen.", ex);
                            }


                        }

                    // Each zip link overwrites the previous one, so the last zip on the page is
                    // the candidate.
                    if (url.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        updateURL = new UpdateURL(url, name);
                    }
                }

                // If the candidate's name equals the stored "CurrentUpdateName", which DoUpdate
                // writes when an install starts, no update is reported.
                UpdateURL result = UpdateAvailable ? (Config.GetSettingsValue("CurrentUpdateName") == updateURL.Name ? null : updateURL) : null;
                return result;
          
        }

        /// <summary>
        /// A dotted version as a number of three parts, two digits each after the first, so that
        /// versions compare part by part: "1.9" gives 10900, "1.10" 11000, "2.1.0" 20100. An empty
        /// version stays empty.
        /// </summary>
        private static string VersionNumber(string version)
        {
            // Only the first three dot-separated parts are used, and missing parts count as 0. A
            // null version throws here.
            if (version.Length == 0)
                return version;
            string[] parts = version.Split('.');
            long number = 0;
            for (int i = 0; i < 3; i++)
                number = number * 100 + (i < parts.Length ? long.Parse(parts[i]) : 0);
            return number.ToString();
        }
        #region Events

       
        /// <summary>
        /// Returns one screen back.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the package list each time the screen is shown. Current zips come from the base
        /// page. Older zips come from the last link containing "Old%20Versions", if there is one.
        /// Any failure closes the wait indicator and shows a message about the connection to the
        /// update server.
        /// </summary>
        public override void OnSwitchTo()
        {
            
            Telveren.Globals.ShowWait(Telveren.Globals.Translator._("Bitte warten"));
            base.OnSwitchTo();
            try
            {
                
                // Clears entries from the previous visit so packages do not appear twice.
                filesList.Clear();

                byte[] data = Request(URL);
                String str = new ASCIIEncoding().GetString(data, 0, data.Length);
                var urls = new List<UpdateURL>();
                var oldUrls = new List<UpdateURL>();
                string oldVersionDir = null;
                foreach (Match match in UrlFinder.Matches(str))
                {
                    String url = match.Groups[2].Value;
                    String name = match.Groups[3].Value;


                    // When several links match, the last one is used.
                    if (url.IndexOf("Old%20Versions", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        oldVersionDir = url;
                    }

                    if (url.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        urls.Add(new UpdateURL(url, name));
                    }
                }

                if (oldVersionDir != null)
                {
                    // The older-versions link may be relative, so it is joined to the base address
                    // before the request.
                    data = Request(GetFullUrl(URL, oldVersionDir));
                    str = new ASCIIEncoding().GetString(data, 0, data.Length);

                    foreach (Match match in UrlFinder.Matches(str))
                    {
                        String url = match.Groups[2].Value;
                        String name = match.Groups[3].Value;

                        if (url.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) != -1)
                        {

                            oldUrls.Add(new UpdateURL(url, name));
                        }
                    }
                }


                // Order of the list: spacer, header "Aktuelle Versionen", current packages, header
                // "Alte Versionen", older packages. Each entry is preceded by a spacer.
                filesList.AddTopSpacer(true);
               
                var label = filesList.AddLabel("Aktuelle Versionen:",true,16);
                label.BackColor = Color.Gray;

                foreach (var u in urls)
                {
                    
                    filesList.AddSpacer(true);
                    // Tapping a current package starts DoUpdate with its link as found on the base
                    // page.
                    filesList.AddObject(u, false, 16, true, (o, e)=>this.DoUpdate(u));
                    
                }
                filesList.AddSpacer(true);
                label = filesList.AddLabel("Alte Versionen:", true,16);
                label.BackColor = Color.Gray;

                foreach (var u in oldUrls)
                {
                    filesList.AddSpacer(true);
                    filesList.AddObject(u, false, 16, true, (o, e) =>
                        {
                            // Older entries react only when the tap lies at or beyond
                            // NonClickAreaPercent of the form width, measured from the form's left
                            // edge. Example: with 20 and a width of 800, taps at x offsets below
                            // 160 are ignored.
                            if (Control.MousePosition.X - this.Location.X >=
                                 (Telveren.Globals.NonClickAreaPercent * this.Width) / 100)
                            {
                                // These links were found inside the older-versions directory, so
                                // the folder is prefixed once to resolve them against the base
                                // address. The check stops a repeated tap from adding the prefix
                                // again, because the entry object itself is changed.
                                if (u.URL.IndexOf("Old%20Versions", StringComparison.OrdinalIgnoreCase) == -1)
                                    u.URL = @"Old%20Versions\" + u.URL;
                                this.DoUpdate(u);
                            }
                        });
                }

                filesList.AddSpacer(true);

                // Closed only on success here; the catch block closes the indicator on failure.
                Telveren.Globals.CloseWait();
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
                Telveren.Globals.CloseWait();
                Telveren.Gui.Forms.Popup.InformationPopup.Show(
                        Telveren.Globals.Translator._("Es kann keine Verbindung zum eingestellten Update-Server hergestellt werden. Bitte prüfen Sie die Firewall-Einstellungen Ihres Netzwerkes."));
            }
        }
        /// <summary>
        /// Fetches a URL and returns the complete response body. Any failure is logged and rethrown
        /// as "Download fehlgeschlagen." with the cause as inner exception.
        /// </summary>
        public byte[] Request(string url)
        {
            byte[] result  = new Byte[0];
            try
            {
                HttpRequestCreator hrc = new HttpRequestCreator();
                RENRIDOR_Cloud_Connection.Classes.MyRebexLogWriter Rebbox = new RENRIDOR_Cloud_Connection.Classes.MyRebexLogWriter();
                hrc.LogWriter = Rebbox;
                Rebbox.doLog = true;

                // A proxy is used only when registry settings exist, the proxy is enabled and the
                // address is non-empty. Otherwise the connection is direct.
                if (RENRIDOR.Core.Model.Registry.PROXY.Instance != null)
                {
                    if (RENRIDOR.Core.Model.Registry.PROXY.Instance.EnableProxy == true)
                    {
                        if (RENRIDOR.Core.Model.Registry.PROXY.Instance.ProxyAddress != "")
                        {
                            Telveren.Globals.Logger.Info("Create cloud acces with proxy");

                            Proxy proxy = new Rebex.Net.Proxy(ProxyType.HttpConnect, RENRIDOR.Core.Model.Registry.PROXY.Instance.ProxyAddress, RENRIDOR.Core.Model.Registry.PROXY.Instance.ProxyPort);

                            hrc.Proxy = proxy;
                        }
                        else
                            Telveren.Globals.Logger.Info("Create cloud acces without proxy");
                    }
                }
                // Register lets WebRequest.Create use the Rebex creator, whose settings allow TLS
                // 1.0 to 1.2 and do not accept every certificate.
                hrc.Register();
                hrc.Settings.SslAllowedVersions = TlsVersion.TLS12 | TlsVersion.TLS11 | TlsVersion.TLS10;
                hrc.Settings.SslAcceptAllCertificates = false;
                System.Net.WebRequest request = hrc.Create(url);

                // The request times out after 15 seconds.
                request.Timeout =  15000;
                // The User-Agent has the form DeviceName/GUI version(FW firmware).
                string userAgent = Core.Application.SetupObject.Instance.DeviceName + "/"+ Telveren.Globals.Version.ToString() + "(FW"+Procedure.FirmwareVersion.ToString()+ ")";
                request.Headers.Add("User-Agent", userAgent);
                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        // Reads in blocks of up to 1 MiB and copies each block into a chunk of
                        // exactly the bytes read. The final read returns 0 and adds an empty
                        // chunk, which adds nothing to size.
                        byte[] buffer = new byte[1024 * 1024];
                        List<byte[]> chunks = new List<byte[]>();
                        int read = 0;
                        int size = 0;
                        do
                        {
                            read = stream.Read(buffer, 0, buffer.Length);
                            byte[] chunk = new byte[read];
                            System.Buffer.BlockCopy(buffer, 0, chunk, 0, read);
                            chunks.Add(chunk);
                            size += read;

                        } while (read > 0);

                        // Joins the chunks into one array of the total size, using read as the
                        // write offset.
                        result = new byte[size];
                        read = 0;
                        foreach (byte[] chunk in chunks)
                        {
                            System.Buffer.BlockCopy(chunk, 0, result, read, chunk.Length);
                            read += chunk.Length;                        
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
                throw new Exception("Download fehlgeschlagen.", ex);
            }
            return result;
        }

        /// <summary>
        /// Installs a package after confirmation, unless force is set, and only on mains power. It
        /// stores the package name, downloads the zip and its description file into the update
        /// locations, and switches to the "Updater" screen. Errors, including the user declining to
        /// go on without a description, are shown as a popup.
        /// </summary>
        public void DoUpdate(UpdateURL update,bool force = false)
        {
            try
            {

                if (force || Telveren.Globals.Ask("Update", "Möchten Sie das Update '$1' starten?", update))
                {
                    // On battery power the user only sees an error, and nothing is stored or
                    // downloaded.
                    if (Battery.Instance.OnBattery)
                    {
                        string txt = Telveren.Globals.Translator._("Das Update kann nur im Netzbetrieb gestartet werden.");
                        InformationPopup.ShowError(txt);
                    }
                    else
                    {
                        // The name is stored before the download. PhoneHomeAndCheckForUpdates
                        // later treats this name as already handled.
                        Core.Config.SetSetting("CurrentUpdateName", update.Name);
                        Telveren.Globals.ShowWait(Telveren.Globals.Translator._("Update wird heruntergeladen. Bitte schalten Sie das Gerät nicht aus."));

                        byte[] content = Request(GetFullUrl(URL,update.URL));


                        // Any previous package file is deleted before the new one is written.
                        Directory.CreateDirectory("/Update");
                        if (System.IO.File.Exists(Updater.UpdateFileZip))
                        {
                            System.IO.File.Delete(Updater.UpdateFileZip);
                        }
                        using (FileStream fileStream = new FileStream(Updater.UpdateFileZip, FileMode.Create, FileAccess.Write))
                        {
                            fileStream.Write(content, 0, content.Length);
                            fileStream.Close();
                        }
                        // Releases the zip bytes before the description download.
                        content = null;


                        #region Download Description file
                        string filename = update.URL;
                        int zipIndex = filename.IndexOf(".zip", StringComparison.OrdinalIgnoreCase);
                        // The first ".zip" is replaced by ".txt" and the rest is kept, so
                        // "Old%20Versions\v2.zip" becomes "Old%20Versions\v2.txt".
                        filename = filename.Substring(0, zipIndex) + ".txt" + filename.Substring(zipIndex + 4);

                        bool DescriotnFileExists = false;

                        // Failure to fetch the description is logged, not thrown, so the user can
                        // choose below whether to install anyway.
                        try
                        {
                            content = Request(GetFullUrl(URL, filename));


                            Directory.CreateDirectory("/Update");
                            if (System.IO.File.Exists(Updater.UpdateFileHash))
                            {
                                System.IO.File.Delete(Updater.UpdateFileHash);
                            }

                            using (FileStream fileStream = new FileStream(Updater.UpdateFileHash, FileMode.Create, FileAccess.Write))
                            {
                                fileStream.Write(content, 0, content.Length);
                                fileStream.Close();
                            }
                            DescriotnFileExists = true;
                        }
                        catch (Exception ex)
                        {
                            Telveren.Globals.Logger.LogException(ex);
                        }
                        if (!DescriotnFileExists)
                        {
                            if (!Telveren.Globals.Ask("Achtung", "Die Beschreibungsdatei '$1' wurde nicht gefunden, möchten Sie das Update trotzdem installieren?", filename))
                            {
                                // Declining ends here. The catch block below shows this message,
                                // and the package already written stays on disk.
                                throw new Exception(Telveren.Globals.Translator._("Konnte Update Beschreibung nicht finden"));
                            }
                        }
                        #endregion


                        // After a half-second pause, control passes to the "Updater" screen with
                        // both files in place.
                        Telveren.Globals.CloseWait();
                        ManualResetEvent reset = new ManualResetEvent(false);
                        reset.WaitOne(500);

                        SwitchTo("Updater", true);
                    }
                }
            }
            catch(Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
                InformationPopup.Show(Telveren.Globals.Translator._("Fehler"), ex.Message);
                
            }
            finally
            {
                // Runs on every path so the wait indicator never stays open. This also covers the
                // case where the user declines at the first question.
                Telveren.Globals.CloseWait();
            }
        }


        /// <summary>
        /// Joins a link to a base address. An absolute link with a host is returned unchanged. For
        /// a relative link, the longest leading part that occurs anywhere in the base is dropped
        /// and the rest is appended. Example: base ".../u/" and link "/u/x.zip": "/u/" occurs in
        /// the base and "/u/x" does not, so "x.zip" is appended. A link with no matching first
        /// character is appended whole.
        /// </summary>
        private string GetFullUrl(string sourceURL,string targetUrl)
        {
           string result = "";
           Uri uriTarget;
           if(Uri.TryCreate(targetUrl,UriKind.Absolute,out uriTarget) && !String.IsNullOrEmpty(uriTarget.Host))
           {
               result = targetUrl;
           }
           else
           {
               result = sourceURL;
               string compare = "";
               int pos = 0;
               // pos grows until the first pos characters no longer occur in the base, or until
               // pos reaches the link length. The last matching prefix therefore has length pos -
               // 1.
               do
               {                 
                   pos++;
                   compare = targetUrl.Substring(0,pos);    
               
               }while(sourceURL.IndexOf(compare) != -1 && targetUrl.Length > pos);

               result += targetUrl.Substring(pos -1);
           }
            return result;
        }
        #endregion
        #region Dispose

        /// <summary>
        /// Disposes the designer components, then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {

                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Button in the footer that goes back one screen.
        /// </summary>
        private TelverenButton backButton;
        /// <summary>
        /// Scrollable list that OnSwitchTo fills with the update packages.
        /// </summary>
        private TelverenList filesList;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebUpdate));
            this.backButton = new Telveren.Gui.Controls.TelverenButton();
            this.filesList = new Telveren.Gui.Controls.TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.filesList);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.filesList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = ((float)(0));
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.White;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 19;
            this.backButton.Text = " Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // filesList
            // 
            this.filesList.Angle = 90;
            this.filesList.AutoTranslate = false;
            this.filesList.BackColor2 = null;
            this.filesList.BackgroundImage = null;
            this.filesList.Border = false;
            this.filesList.BorderColor = System.Drawing.Color.Black;
            this.filesList.BorderWidth = ((float)(0));
            this.filesList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.filesList.DisabledRefresh = false;
            this.filesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesList.DoubleBuffered = false;
            this.filesList.IgnoreClickEvent = false;
            this.filesList.ImagePath = null;
            this.filesList.IsVisible = true;
            this.filesList.Location = new System.Drawing.Point(0, 0);
            this.filesList.Maximum = null;
            this.filesList.Minimum = null;
            this.filesList.MinWidth = 0;
            this.filesList.Name = "filesList";
            this.filesList.PerformClickEvent = true;
            this.filesList.PersistentObject = null;
            this.filesList.ReadOnly = false;
            this.filesList.Scrollable = true;
            this.filesList.SelectableItems = false;
            this.filesList.SelectedItem = null;
            this.filesList.SelectedItemsValue = null;
            this.filesList.SelectedObject = null;
            this.filesList.SelectedObject2 = null;
            this.filesList.Size = new System.Drawing.Size(800, 339);
            this.filesList.SoftBorder = false;
            this.filesList.StyleClass = null;
            this.filesList.StyleId = null;
            this.filesList.TabIndex = 1;
            this.filesList.Text = "telverenList1";
            this.filesList.Transparent = false;
            // 
            // WebUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "WebUpdate";
            this.Name = "WebUpdate";
            this.Text = "Update über Netzwerk";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
