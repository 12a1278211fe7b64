/*
 * Shows the LAN IPv4 state as a list of label pairs, rebuilt by reallyRefresh each time the form
 * is switched to, from the Network and LAN registry instances. EnableDHCP decides whether the
 * DHCP-assigned or the static address fields are shown. Two reachability checks follow:
 * CheckInternet runs synchronously against the local host entry. CheckUpdateServer sends an
 * asynchronous HEAD request whose callback stores the outcome in a static flag and writes Ja or
 * Nein into the row kept in the static UpdateServerAvailable field, through Invoke on that row's
 * control.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;

using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Rebex.Net;
using static RENRIDOR.Core.Model.Registry;

namespace RENRIDOR.App.Forms.Settings.Sys.Network
{
    public partial class LanIPv4Info : TelverenMenuForm
    {
        /// <summary>
        /// Row created by the latest reallyRefresh; it is static so the static request callback can
        /// reach it, and each new refresh replaces it with a fresh placeholder row.
        /// </summary>
        private static TelverenListGridLabels UpdateServerAvailable;
        /// <summary>
        /// Last update-server result, written by the request callback or by the synchronous failure
        /// path just before showUpdateServerAvailable reads it.
        /// </summary>
        private static Boolean updateServerAvailable = false;

        public LanIPv4Info()
        {
            InitializeComponent();
        }

        #region Form functions

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();

            reallyRefresh();
        }

        public void reallyRefresh()
        {
            // Clearing first stops repeated switches to this form from appending a second copy of
            // every row.
            itemList.Clear();

            itemList.AddGridLabels(Globals.Translator._("Hostname"), Core.Model.Registry.Network.Instance.Hostname);
            itemList.AddSpacer(true);

            itemList.AddGridLabels(Globals.Translator._("DHCP"), LAN.Instance.EnableDHCP ? Globals.Translator._("Ein") : Globals.Translator._("Aus"));
            itemList.AddSpacer(true);

            // DHCP on shows the Dhcp-prefixed fields, off shows the configured static ones;
            // CheckInternet makes the same choice for the address it looks for.
            if (LAN.Instance.EnableDHCP)
            {
                itemList.AddGridLabels(Globals.Translator._("IP-Adresse"), LAN.Instance.IPv4DhcpAddress);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("Subnetzmaske"), LAN.Instance.IPv4DhcpSubnetMask);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("Standardgateway"), LAN.Instance.IPv4DhcpDefaultGateway);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("DNS"), LAN.Instance.IPv4DhcpDNS);
                itemList.AddSpacer(true);
            }
            else
            {
                itemList.AddGridLabels(Globals.Translator._("IP-Adresse"), LAN.Instance.IPv4Address);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("Subnetzmaske"), LAN.Instance.IPv4SubnetMask);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("Standardgateway"), LAN.Instance.IPv4DefaultGateway);
                itemList.AddSpacer(true);
                itemList.AddGridLabels(Globals.Translator._("DNS"), LAN.Instance.IPv4DNS);
                itemList.AddSpacer(true);
            }

            itemList.AddGridLabels(Globals.Translator._("MAC-Adresse"), LAN.Instance.IPv4MACAddress);
            itemList.AddSpacer(true);

            // Runs on the calling thread, so the host-name lookup inside CheckInternet delays the
            // rest of the list until it returns.
            itemList.AddGridLabels(Globals.Translator._("DNS erreichbar"), CheckInternet() ? Globals.Translator._("Ja") : Globals.Translator._("Nein"));
            itemList.AddSpacer(true);

            // Must be assigned before CheckUpdateServer, because that method's failure path calls
            // showUpdateServerAvailable at once, which writes into this row.
            UpdateServerAvailable = itemList.AddGridLabels(Globals.Translator._("Update-Server erreichbar"), Globals.Translator._("Bitte warten"));

            CheckUpdateServer();

            itemList.AddSpacer(true);
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        #endregion

        #region Hardware functions

        public static Boolean CheckInternet()
        {
            Boolean result = true;

            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                // Parsing and formatting again makes the stored text match the form
                // IPAddress.ToString produces for the host-entry addresses compared below.
                String lanIP = IPAddress.Parse(LAN.Instance.EnableDHCP ? LAN.Instance.IPv4DhcpAddress : LAN.Instance.IPv4Address).ToString();

                result &= hostEntry.AddressList.FirstOrDefault(a => a.ToString() == lanIP) != null;
                result &= hostEntry.AddressList.FirstOrDefault(a => a.ToString() == "127.0.0.1") == null;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                result = false;
            }

            return result;
        }

        private static void showUpdateServerAvailable()
        {
            try
            {
                // Invoke runs the label update on the thread that owns the row's control, since
                // the request callback may arrive on another thread; both catch blocks discard
                // errors, leaving the old text in place.
                UpdateServerAvailable.Invoke((Action)(() =>
                {
                    try
                    {
                        UpdateServerAvailable.Labels[1].Text = updateServerAvailable ? Globals.Translator._("Ja") : Globals.Translator._("Nein");
                        UpdateServerAvailable.Refresh();
                    }
                    catch (Exception) { }
                }));
            }
            catch (Exception) { }
        }


        public static void CheckUpdateServer()
        {
            try
            {
                HttpRequestCreator creator = new HttpRequestCreator();

                // Register Rebex HTTP(S) implementation to WebRequest
                creator.Register();

                // Allows TLS 1.0 through 1.3 for the handshake when the update URL is HTTPS.
                creator.Settings.SslAllowedVersions = TlsVersion.TLS10 | TlsVersion.TLS11 | TlsVersion.TLS12 | TlsVersion.TLS13;

                // An invalid or empty URL makes Create throw, which the catch below turns into a
                // Nein row.
                string uri = RENRIDOR.Core.Application.SetupObject.Instance.updateURL;

                // Request to a server, following settings will apply
                HttpRequest req = creator.Create(uri);
                // Timeout in milliseconds for the request.
                req.Timeout = 2000;

                // Don't follow redirections
                req.AllowAutoRedirect = false;

                // Send HEAD request
                req.Method = "HEAD";

                // Pass default credentials
                req.Credentials = CredentialCache.DefaultCredentials;

                // Responses will be asynchronous
                req.BeginGetResponse(new AsyncCallback(GetRequestStreamCallback), req);
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                updateServerAvailable = false;
                showUpdateServerAvailable();
            }
        }

        /// <summary>
        /// Called on completion of BeginGetResponse whether the server answered or failed
        /// (including timeout); only a response, returned by EndGetResponse or carried by its
        /// WebException, marks the server reachable.
        /// </summary>
        static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpRequest req = (HttpRequest)asynchronousResult.AsyncState;
                // Closing releases the response; reaching the next line at all is what counts as
                // reachable.
                req.EndGetResponse(asynchronousResult).Close();
                updateServerAvailable = true;
            }
            catch (WebException ex)
            {
                // A WebException that carries a response means the server answered.
                updateServerAvailable = ex.Response != null;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                updateServerAvailable = false;
            }
            showUpdateServerAvailable();
        }

        #endregion

        #region Event handling

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        #endregion
    }
}
