/*
 * Stores known WLAN networks in the WlanInfos table of the "user" data manager and joins each
 * saved entry with live data: the scanned WLANNetwork in Network, the runtime IsReachable flag,
 * and the connection state from the ConnectionManager singleton. Passwords are kept DES-encrypted
 * as Base64 in PasswordEncrypted. The private Password column holds only plaintext still waiting
 * to be encrypted, and the password property converts such an entry on its first read. State,
 * StateText and IsConnectable compare SSID with the manager's current SSID, so only the entry of
 * the active network reports a real connection state.
 */
using Telveren;
using System;
using Telveren.Core.Data;
using System.Collections.Generic;
using RENRIDOR.Core.Application.Hardware.WLAN;
using System.IO;
using System.Security.Cryptography;

namespace RENRIDOR.Core.Model.UserDB
{
    [DbTable(Name = "WlanInfos")]
    public class WlanInfo : PersistentObject
    {
        /// <summary>
        /// New objects start with empty credentials and no scanned network; Network and IsReachable
        /// are not columns and must be filled in at runtime.
        /// </summary>
        public WlanInfo()
            : base()
        {
            SSID = "";
            Password = "";
            WasConnected = false;
            IsReachable = false;
            Network = null;
        }

        public static WlanInfo Create()
        {
            return DataManager.GetInstance("user").Create<WlanInfo>();
        }
        public static List<WlanInfo> All
        {
            get { return DataManager.GetInstance("user").GetAll<WlanInfo>(); }
        }

        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public Int64 Id { get; set; }

        [DbColumn]
        public String SSID { get; set; }

        /// <summary>
        /// Plaintext column; the password setter and Reset both leave it empty.
        /// </summary>
        [DbColumn]
        private String Password { get; set; }

        [DbColumn]
        public String PasswordEncrypted { get; set; }

        [DbColumn(Name = "WasConnected")]
        private Boolean? _WasConnected { get; set; }
        public Boolean WasConnected
        {
            get
            {
                // A null column reads as false, and the false is kept in the backing property.
                if (!_WasConnected.HasValue)
                    _WasConnected = false;
                return _WasConnected.Value;
            }
            set
            {
                _WasConnected = value;
            }
        }
        public Boolean IsReachable { get; set; }

        public String password
        {
            get
            {
              // Für Unverschlüsselte Passwörter aus Migration
              if (String.IsNullOrEmpty(PasswordEncrypted)) 
              { 
                // No encrypted value and no plaintext means no password is stored, so an empty
                // string comes back.
                if (String.IsNullOrEmpty(Password)) return ""; 

                string ret = "";
                try
                {
                  // The plaintext is returned as read; writing it through the setter encrypts it
                  // and clears this column, and Save persists that. If encrypting or saving
                  // throws, the error is logged and the plaintext is still returned.
                  ret = Password;
                  password = ret;
                  Save();
                }
                catch (Exception e)
                {
                  Globals.Logger.LogException(e);
                }
                return ret;
              }
              else
              {
                string pwd = "";
                try
                {
                  // A value that fails Base64 decoding or decryption is logged and yields an empty
                  // string rather than an exception.
                  pwd = pwd_decrypt(PasswordEncrypted);

                }
                catch (Exception e)
                {
                  Globals.Logger.LogException(e);
                }

                return pwd;
              }
            }
            set
            {
              // Null or empty clears both columns; any other value is encrypted and the plaintext
              // column emptied. The setter does not save, so the caller must call Save, and an
              // encryption error propagates to the caller here.
              if (value == null || value.Length == 0)
              {
                PasswordEncrypted = "";
                Password = "";
              }
              else
              {
                PasswordEncrypted = pwd_encrypt(value);
                Password = "";
              }
            }
        }

        public int SignalQuality
        {
            // Reports 0 when no scan result is attached.
            get { return Network == null ? 0 : Network.SignalQuality; }
        }

        public bool IsConnectable
        {
            get
            {
                // An entry is connectable only while its network is scanned, supported and
                // reachable, and the entry is neither connected nor in any connecting step.
                return Network != null
                    && Network.IsSupported
                    && IsReachable
                    && State != ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING
                    && State != ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_ASSOCIATING
                    && State != ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_AUTHENTICATING
                    && State != ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_WAITING_FOR_IP
                    && State != ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTED;
            }
        }

        public bool IsConnected
        {
            get { return State == ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTED; }
        }

        public WLANNetwork Network { get; set; }
        public ConnectionManager.CM_CONNECTION_STATE State
        {
            // Entries whose SSID is not the manager's current SSID report the state whose numeric
            // value is 0.
            get { return (ConnectionManager.CM_CONNECTION_STATE)(uint)((ConnectionManager.Instance.CurrentSSID == SSID) ? (uint)ConnectionManager.Instance.CurrentState : 0); }
        }

        public String StateText
        {
            get
            {
                String str = "";
                // Only the active entry shows a connection state; the others show a label built
                // from the scan result. For example, SignalQuality 73 with WasConnected true gives
                // "Gespeichert - 73%" before translation.
                if (ConnectionManager.Instance.CurrentSSID == SSID)
                    str = GetStateString(ConnectionManager.Instance.CurrentState);
                else
                {
                    if (Network != null)
                    {
                        if (Network.IsSupported)
                        {
                            if (WasConnected) str = Globals.Translator._("Gespeichert - ${percent}%",new Dictionary<string,object>() {{"percent",SignalQuality}});
                            else str = Globals.Translator._("${percent}%",new Dictionary<string,object>() {{"percent",SignalQuality}});
                        }
                        else str = Globals.Translator._("Nicht unterstützt");
                    }
                    else str = Globals.Translator._("Nicht sichtbar");
                }
                return str;
            }
        }

        /// <summary>
        /// Maps each listed state to a translated label; any other value gets "Unbekannt".
        /// </summary>
        public String GetStateString(ConnectionManager.CM_CONNECTION_STATE state)
        {
            String str = "";
            switch (state)
            {
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_DISCONNECTED:
                    str = Globals.Translator._("Nicht verbunden");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_DISCONNECTED_UNAVAILABLE:
                    str = Globals.Translator._("Nicht verfügbar");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_DISCONNECTED_DISABLED:
                    str = Globals.Translator._("Ausgeschaltet");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING:
                    str = Globals.Translator._("Verbinde");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_ASSOCIATING:
                    str = Globals.Translator._("Verbunden - Assoziieren");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_AUTHENTICATING:
                    str = Globals.Translator._("Verbunden - Authentifizieren");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTING_WAITING_FOR_IP:
                    str = Globals.Translator._("Verbunden - Warte auf IP");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_CONNECTED:
                    str = Globals.Translator._("Verbunden");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_SUSPENDED:
                    str = Globals.Translator._("Angehalten");
                    break;
                case ConnectionManager.CM_CONNECTION_STATE.CMCS_DISCONNECTING:
                    str = Globals.Translator._("Trenne");
                    break;
                default:
                    str = Globals.Translator._("Unbekannt");
                    break;
            }
            return str;
        }

        /// <summary>
        /// Forgets the credentials and the connected flag and saves at once; SSID is kept, so the
        /// entry remains in All.
        /// </summary>
        public void Reset()
        {
            Password = "";
            PasswordEncrypted = "";
            WasConnected = false;
            Save();
        }

        public bool Deleteable
        {
            // Only entries that have connected before and are not the network stored under
            // Config.LastWLANConnection may be deleted.
            get { return WasConnected && SSID != Config.GetSettingsValue(Config.LastWLANConnection); }
        }

        /// <summary>
        /// Reverses pwd_encrypt. Spaces are turned back into '+' before Base64 decoding, so a value
        /// whose plus signs became spaces still decodes. Any failure is rethrown as a plain
        /// Exception carrying the original message and inner exception.
        /// </summary>
        private String pwd_decrypt(String pw_encrypted)
        {
          try
          {
            String sSecretKey;
            String sIn = pw_encrypted;
            String sOutString;

            sSecretKey = "IV__HERE";

            //read the bytes into a byte array
            byte[] Key;
            Key = new byte[0];
            Key = System.Text.Encoding.UTF8.GetBytes(sSecretKey);

            byte[] IV;
            IV = new byte[0];
            IV = System.Text.Encoding.UTF8.GetBytes("KEY_HERE");

            MemoryStream mStream = null;
            CryptoStream cStream = null;

            byte[] inData = new byte[sIn.Replace(" ", "+").Length];
            inData = System.Convert.FromBase64String(sIn.Replace(" ", "+"));

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {

              mStream = new MemoryStream();
              // CreateDecryptor takes the key first and the IV second, so the bytes named IV act
              // as the DES key and those named Key as the IV. DES needs both to be 8 bytes, and
              // pwd_encrypt must use the same pair.
              cStream = new CryptoStream(mStream, des.CreateDecryptor(IV, Key), CryptoStreamMode.Write);

              //Wrtie the bytes to the Crytpo Stream that has transformed the IO Stream   
              cStream.Write(inData, 0, inData.Length);

              try
              {
                // FlushFinalBlock checks and removes the padding, so data encrypted with another
                // key, or damaged data, fails here.
                cStream.FlushFinalBlock();

                System.Text.Encoding encode = System.Text.Encoding.UTF8;
                sOutString = encode.GetString(mStream.ToArray(), 0, (int)mStream.Length);
              }
              catch (Exception ex)
              {
                throw new Exception(ex.Message, ex.InnerException);
              }
            }
            return sOutString;
          }
          catch (Exception ex)
          {
            throw new Exception(ex.Message, ex.InnerException);
          }
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of pw with DES under the same key pair as pwd_decrypt and
        /// returns Base64, so the result fits a text column; failures are rethrown the same way.
        /// </summary>
        private String pwd_encrypt(String pw)
        {
          try
          {
            String sSecretKey;
            String sIn = pw;

            String sOutString;

            sSecretKey = "IV__HERE";

            //read the bytes into a byte array
            byte[] Key;
            Key = new byte[0];
            Key = System.Text.Encoding.UTF8.GetBytes(sSecretKey);

            byte[] IV;
            IV = new byte[0];
            IV = System.Text.Encoding.UTF8.GetBytes("KEY_HERE");

            MemoryStream mStream = null;
            CryptoStream cStream = null;


            byte[] inData = System.Text.Encoding.UTF8.GetBytes(sIn);

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {

              mStream = new MemoryStream();
              cStream = new CryptoStream(mStream, des.CreateEncryptor(IV, Key), CryptoStreamMode.Write);

              //Wrtie the bytes to the Crytpo Stream that has transformed the IO Stream   
              cStream.Write(inData, 0, inData.Length);

              try
              {
                // FlushFinalBlock pads and writes the last block; without it the output would lack
                // its final bytes and could not be decrypted.
                cStream.FlushFinalBlock();

                sOutString = Convert.ToBase64String(mStream.ToArray());
              }
              catch (Exception ex)
              {
                throw new Exception(ex.Message, ex.InnerException);
              }
            }
            return sOutString;
          }
          catch (Exception ex)
          {
            throw new Exception(ex.Message, ex.InnerException);
          }
        }
    }
}
