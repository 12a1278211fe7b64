/*
 * Builds a settings page that lists the WLAN IPv4 values from the registry model, the adapter's
 * MAC address, a local address check and whether the update server answers. Each time the page is
 * switched to, reallyRefresh rebuilds the list. It then starts a HEAD request that finishes
 * asynchronously. The callback stores the result in a static flag and marshals the text change
 * onto the GUI thread through the static row reference. Because both fields are static, whichever
 * row the latest refresh created is the one any later answer writes into.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using RENRIDOR.Core.Model;
using static RENRIDOR.Core.Model.Registry;
using static Telveren.Globals;
using System.Linq;
using System.Net;
using Rebex.Net;

namespace RENRIDOR.App.Forms.Settings.Sys.Network
{
    public class WlanIPv4Info : Telveren.Gui.Forms.TelverenMenuForm
    {
        /// <summary>
        /// Result of the last update-server check, written by the callback thread or by the
        /// synchronous catch just before showUpdateServerAvailable reads it.
        /// </summary>
        private static bool updateServerAvailable = false;
        /// <summary>
        /// Row holding the "Bitte warten" placeholder; it stays null until the first refresh and is
        /// shared by every instance of the page.
        /// </summary>
        private static TelverenListGridLabels UpdateServerAvailable;

        private IContainer components = null;
        private TelverenButtonSmallDark backButton;
        private TelverenList itemList;

        public WlanIPv4Info()
        {
            InitializeComponent();
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            // Values are reloaded on every switch to the page, so registry changes made elsewhere
            // show up without recreating the form.
            reallyRefresh();
        }

        /// <summary>
        /// Variante des Refresh, die die Werte immer neu lädt.
        /// </summary>
        public void reallyRefresh()
        {
            // Clearing first keeps repeated refreshes from appending a second copy of every row.
            itemList.Clear();

            itemList.AddGridLabels(
                Translator._("Hostname"),
                Registry.Network.Instance.Hostname);
            itemList.AddSpacer(true);

            itemList.AddGridLabels(
                Translator._("DHCP"),
                Registry.WLAN.Instance.EnableDHCP ? Translator._("Ein") : Translator._("Aus"));
            itemList.AddSpacer(true);

            // With DHCP on, the IPv4Dhcp* properties are shown; otherwise the configured IPv4*
            // ones are, so exactly one of the two sets appears.
            if (Registry.WLAN.Instance.EnableDHCP)
            {
                itemList.AddGridLabels(
                    Translator._("IP-Adresse"),
                    Registry.WLAN.Instance.IPv4DhcpAddress);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("Subnetzmaske"),
                    Registry.WLAN.Instance.IPv4DhcpSubnetMask);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("Standardgateway"),
                    Registry.WLAN.Instance.IPv4DhcpDefaultGateway);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("DNS"),
                    Registry.WLAN.Instance.IPv4DhcpDNS);
                itemList.AddSpacer(true);
            }
            else
            {
                itemList.AddGridLabels(
                    Translator._("IP-Adresse"),
                    Registry.WLAN.Instance.IPv4Address);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("Subnetzmaske"),
                    Registry.WLAN.Instance.IPv4SubnetMask);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("Standardgateway"),
                    Registry.WLAN.Instance.IPv4DefaultGateway);
                itemList.AddSpacer(true);

                itemList.AddGridLabels(
                    Translator._("DNS"),
                    Registry.WLAN.Instance.IPv4DNS);
                itemList.AddSpacer(true);
            }

            // MAC-Adresse einlesen
            try
            {
                // If the helper or its MACAdresse throws, the MAC row is left out and only logged,
                // but the spacer below is still added.
                var hw = new WlanMacHelper();
                string mac = hw.MACAdresse.ToString();
                itemList.AddGridLabels(
                    Translator._("MAC-Adresse"),
                    mac );
            }
            catch ( Exception ex )
            {
                Logger.LogException( ex );
            }
            itemList.AddSpacer(true);
            // CheckInternet runs synchronously on the GUI thread, including a host-name lookup, so
            // the page waits for it before the rows appear.
            itemList.AddGridLabels(
                Translator._("DNS erreichbar"),
                CheckInternet() ? Translator._("Ja") : Translator._("Nein"));
            itemList.AddSpacer(true);
            // The returned row is kept before CheckUpdateServer starts, because its error path
            // calls showUpdateServerAvailable at once and needs the row to exist.
            UpdateServerAvailable = itemList.AddGridLabels(
                Translator._("Update-Server erreichbar"),
                Translator._("Bitte warten"));
            // seperat starten
            CheckUpdateServer();

            itemList.Refresh();
        }

        /// <summary>
        /// Only delegates to the base; reloading the values is done by reallyRefresh.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop( 1 );
        }

        public static bool CheckInternet()
        {
            bool isConnectedToInternet = true;

            try
            {
                // Frage die Netzwerkinformationen ab
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                // Parsing and printing normalizes the registry text so it compares equal to the
                // AddressList strings. A missing or malformed address throws here, and the catch
                // turns that into false.
                string wlanIP = IPAddress.Parse(Registry.WLAN.Instance.EnableDHCP
                    ? Registry.WLAN.Instance.IPv4DhcpAddress
                    : Registry.WLAN.Instance.IPv4Address).ToString();

                // mindestens ein IP-Eintrag muss mit der angegebenen WLan-IP übereinstimmen
                isConnectedToInternet &= host.AddressList.FirstOrDefault(a => a.ToString() == wlanIP) != null;

                // gibt es z.B. Stand-Alone keine "externe" IP?
                // Wenn hier die Lo-IP (127.0.0.1) auftaucht haben wir ein Problem
                isConnectedToInternet &= host.AddressList.FirstOrDefault(a => a.ToString() == "127.0.0.1") == null;
            }
            catch ( Exception e )
            {
                Logger.LogException( e );
                isConnectedToInternet = false;
            }

            return isConnectedToInternet;            
        }

        public static void CheckUpdateServer()
        {
            try
            {
                var creator = new Rebex.Net.HttpRequestCreator();
                Rebex.Net.HttpRequest request;

                creator.Register();

                // allow TLS 1.0 up to TLS 1.3
                creator.Settings.SslAllowedVersions = Rebex.Net.TlsVersion.TLS10 | Rebex.Net.TlsVersion.TLS11 |
                    Rebex.Net.TlsVersion.TLS12 | Rebex.Net.TlsVersion.TLS13;
                // Certificates are still validated, so a TLS failure ends up reported as
                // unreachable through the callback.
                creator.Settings.SslAcceptAllCertificates = false;

                // Fetch download URL from setup parameters
                string updateServerUrl = Core.Application.SetupObject.Instance.updateURL;

                // The URL comes from the setup object; an invalid or empty value throws here and
                // is reported as "Nein" by the catch below.
                request = creator.Create(updateServerUrl);
                // start asynchronuously
                request.Timeout = 2000;
                request.AllowAutoRedirect = false;
                // HEAD transfers only headers, and with redirects off, the answer from the
                // configured URL itself decides the result.
                request.Method = "HEAD";
                request.Credentials = CredentialCache.DefaultCredentials;
                // Returns immediately; GetRequestStreamCallback runs later on another thread with
                // the request as its state.
                request.BeginGetResponse(new AsyncCallback(GetRequestStreamCallback), request);
            }
            catch (Exception e)
            {
                // There could be an exception: if host is unavailable - this is not an error so just log it
                Logger.LogException( e );
                // Failures before the request is sent are shown right away instead of leaving
                // "Bitte warten".
                updateServerAvailable = false;
                showUpdateServerAvailable();
            }
        }

        private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                // The cast relies on the request passed as state to BeginGetResponse; a failed
                // cast falls into the general catch and counts as unreachable.
                var request = (WebRequest)asynchronousResult.AsyncState;
                // The response is disposed at once, since only its arrival matters.
                using (request.EndGetResponse(asynchronousResult))
                {
                }
                updateServerAvailable = true;
            }
            catch (WebException ex)
            {
                // A WebException that carries a response means the server answered with an error
                // status such as 404, which still counts as reachable. A timeout or a name failure
                // has no response and counts as not reachable.
                updateServerAvailable = ex.Response != null;
            }
            catch (Exception)
            {
                updateServerAvailable = false;
            }
            showUpdateServerAvailable();
        }

        private static void showUpdateServerAvailable()
        {
            // Update-Server erreichbar ist in einem anderen Thread unterwegs
            // Datenzuweisung muss im GUI-Main Interrupt erfolgen!!!
            try
            {
                // Invoke runs the update on the row's GUI thread. If the row is null or its page
                // is already disposed, the exception is caught by the outer handler.
                UpdateServerAvailable.Invoke( new Action( () => {
                    try
                    {
                        // Replaces the text of the row's second label, the one that showed "Bitte
                        // warten".
                        UpdateServerAvailable.Labels[1].Text = updateServerAvailable ? Translator._( "Ja" ) :
                            Translator._( "Nein" );
                        UpdateServerAvailable.Refresh();
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
            }
            catch ( Exception )
            {
                // The page may be gone when the answer comes.
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            // The base class releases its own panels after the local container.
            base.Dispose( disposing );
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WlanIPv4Info));
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.itemList = new Telveren.Gui.Controls.TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.itemList);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.itemList, 0);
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
            this.backButton.BackgroundImage = ( (System.Drawing.Image)( resources.GetObject( "backButton.BackgroundImage" ) ) );
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Image;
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
            this.backButton.TabIndex = 13;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // itemList
            // 
            this.itemList.Angle = 90;
            this.itemList.AutoTranslate = false;
            this.itemList.BackColor2 = null;
            this.itemList.BackgroundImage = null;
            this.itemList.Border = false;
            this.itemList.BorderColor = System.Drawing.Color.Black;
            this.itemList.BorderWidth = 0;
            this.itemList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.itemList.DisabledRefresh = false;
            this.itemList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemList.DoubleBuffered = false;
            this.itemList.IgnoreClickEvent = false;
            this.itemList.ImagePath = null;
            this.itemList.IsVisible = true;
            this.itemList.Location = new System.Drawing.Point(0, 0);
            this.itemList.Maximum = null;
            this.itemList.Minimum = null;
            this.itemList.MinWidth = 0;
            this.itemList.Name = "itemList";
            this.itemList.PerformClickEvent = true;
            this.itemList.PersistentObject = null;
            this.itemList.ReadOnly = false;
            this.itemList.Scrollable = true;
            this.itemList.SelectableItems = false;
            this.itemList.SelectedItem = null;
            this.itemList.SelectedItemsValue = null;
            this.itemList.SelectedObject = null;
            this.itemList.SelectedObject2 = null;
            this.itemList.Size = new System.Drawing.Size(800, 339);
            this.itemList.SoftBorder = false;
            this.itemList.StyleClass = null;
            this.itemList.StyleId = null;
            this.itemList.TabIndex = 2;
            this.itemList.Text = "telverenList1";
            this.itemList.Transparent = false;
            // 
            // WlanIPv4Info
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "WlanIPv4Info";
            this.Name = "WlanIPv4Info";
            this.Text = "WLAN IPv4 Informationen";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
