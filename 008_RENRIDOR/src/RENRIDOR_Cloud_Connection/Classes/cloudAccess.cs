using User = RENRIDOR.Core.Model.UserDB.User;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using Telveren.Gui.Forms.Input;
using static Telveren.Globals;
using RENRIDOR_Cloud_Connection.Classes.Btec;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Application;
using RENRIDOR.App.Forms.Settings;
using static RENRIDOR.App.Program;
using System.Windows.Forms;
using System.Reflection;
using Rebex.Net;
using Ionic.Zip;
using Newtonsoft.Json;
using System.Globalization;
using RENRIDOR.Core.Model.UserDB;


namespace RENRIDOR_Cloud_Connection.Classes
{
    public class cloudAccess
    {
        #region privates

        btecToken btecToken;
        btecUser user;
        private int timeout = 15000;
        private string baseUri = "https://cloud-api.example/";
        private string btecUser = "";
        private string btecPassword = "";
        HttpRequestCreator creator;
        MyRebexLogWriter logger = new MyRebexLogWriter();
        public string lastCreatedBtecFile = "";
        static bool _cloudActive = false;
        readonly int MAXCOMMENTS = 10;
        bool uploadInProgress = false;
        public bool uploadResult = false;

        public static void handleCloudException(Exception ex)
        {
            if (ex.Message == "License expired" || ex.Message.IndexOf("424") > -1 || ex.Message.IndexOf("426") > -1)
            {
                InformationPopup.ShowError(Translator._("Zugriff verboten! Lizenz abgelaufen"));
            }
            else if (ex.Message.IndexOf("430") > -1)
            {
                InformationPopup.ShowError(Translator._("Zugriff verboten! Ihr Konto wurde gesperrt. Bitte loggen Sie sich über den Browser in BTEC ein"));
            }
            else if (ex.Message == "403 Forbidden" || ex.Message == "400 Bad Request")
            {
                InformationPopup.ShowError(Translator._("Zugriff verboten! Bitte überprüfen Sie Ihre Benutzerdaten"));
                
                if(User.ActiveUser != null)
                {
                    (TelverenForm.RegisteredForms["BtecSettings"].Form as BtecSettings).User = User.ActiveUser;
                    TelverenForm.Current.SwitchTo("BtecSettings", true, false);
                }

            }
            else if (ex.Message == "Connection attempt timed out.")
            {
                InformationPopup.ShowError(Translator._("Timeout! Bitte überprüfen Sie Ihre Netzwerkeinstellungen"));
            }
            else if (ex.Message.IndexOf("Local path is not a file path or") > -1)
            {
                InformationPopup.ShowError(Translator._("Kein Zugriff auf die Datei möglich. Ist die SD Karte richtig eingesteckt?"));
            }
            else if (ex.Message.IndexOf("500") > -1)
            {
                InformationPopup.ShowError(Translator._("Unerwarteter Serverfehler"));
            }
            else if (ex.Message.IndexOf("413") > -1)
            {
                InformationPopup.ShowError(Translator._("Zugriff auf gewünschte Funktion nicht erlaubt"));
            }
            else if (ex.Message.IndexOf("401") > -1)
            {
                InformationPopup.ShowError(Translator._("Authentifizierungstoken nicht gültig"));
            }
            else
            {
                Logger.LogException(ex);
                InformationPopup.ShowError(Translator._("Kein Zugriff moeglich. Die Fehlermeldung lautet:") + "\r\n" + ex.Message);
            }
        }

        public static bool cloudActive
        {
            get
            {
                return _cloudActive;
            }
            set
            {
                _cloudActive = value;
                TelverenForm.cloudActive = value;
            }
        }

        #endregion

        private void readBtecToken(string btecUser, string btecPassword, string proxy = "", int proxyPort = 8080)
        {
            try
            {
                Logger.Info("Starting readBtecToken");
                this.btecUser = btecUser;
                this.btecPassword = btecPassword;

                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("email", btecUser.ToLower());
                btecPassword = btecPassword.Replace("+", "%2B");
                btecPassword = btecPassword.Replace("&", "%26");
                dict.Add("password", btecPassword);

                string res = HttpPostRequest(btecCommands.rdBtecToken, dict);
                btecToken = JsonConvert.DeserializeObject<btecToken>(res);
                User.ActiveUser.CloudToken = btecToken.auth_token;
                User.ActiveUser.Save();
                Logger.Info("Finished readBtecToken");
            }
            catch (Exception)
            {
                Logger.Info("cloudAccess error 1: " + DateTime.Now.ToString());
                throw;
            }
            finally
            {
                Loading = false;
            }
        }

        public cloudAccess(string btecUser, string btecPassword, string btecToken = "", string proxy = "", int proxyPort = 8080)
        {
            Logger.Info("Starting: CloudAccess");
            if (!string.IsNullOrEmpty(SetupObject.Instance.cloudURL))
                baseUri = SetupObject.Instance.cloudURL;
            
            creator = new HttpRequestCreator();
            creator.LogWriter = logger;
            logger.doLog = true;
            if (proxy != "")
            {
                Logger.Info("Create cloud acces with proxy");
                Proxy p = new Proxy(Rebex.Net.ProxyType.HttpConnect, proxy, proxyPort);
                creator.Proxy = p;
            }
            else
                Logger.Info("Create cloud acces without proxy");

            creator.Register();
            creator.Settings.SslAllowedVersions = Rebex.Net.TlsVersion.TLS10 | Rebex.Net.TlsVersion.TLS11 | Rebex.Net.TlsVersion.TLS12;
            creator.Settings.SslAcceptAllCertificates = false;

            if (this.btecToken == null)
                this.btecToken = new Btec.btecToken();

            if (btecToken == "")
            {
                readBtecToken(btecUser, btecPassword, proxy, proxyPort);
            }
            else
            {
                this.btecToken.auth_token = btecToken;
            }
            
            try
            {
                string res;
                try
                {
                    res = getData(btecCommands.rdBtecUser);
                    user = JsonConvert.DeserializeObject<Btec.btecUser>(res);
                    if (user.license_is_expired)
                    {
                        throw new InvalidOperationException("License expired");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Info("cloudAccess error 2: " + DateTime.Now.ToString());
                    if (ex.Message.IndexOf("401") > -1)
                    {
                        readBtecToken(btecUser, btecPassword, proxy, proxyPort);

                        res = getData(btecCommands.rdBtecUser);
                        user = JsonConvert.DeserializeObject<Btec.btecUser>(res);
                        if (user.license_is_expired)
                        {
                            throw new InvalidOperationException("License expired");
                        }
                    }
                    else
                        throw;
                    
                }
            }
            finally
            {
                logger.doLog = false;
                Logger.Info("Finished: CloudAccess");
                Loading = false;
            }
        }

        public string getData(string uri)
        {
            string xml = getData(uri, new List<string>());
            return xml;
        }

        #region downloadFile
        TelverenLine progressBar;
        TelverenLine overlay;
        private void hideProgress()
        {
            progressBar.Visible = false;
            progressBar.Refresh();
            overlay.Visible = false;
            overlay.Refresh();
        }

        private void showProgress()
        {
            overlay.Visible = true;
            overlay.Refresh();
            progressBar.Width = 0;
            progressBar.Visible = true;
            progressBar.Refresh();
        }

        public void downloadFileFromInternet(string uri, string targetFile, TelverenLine progress, TelverenLine overlay)
        {
            this.overlay = overlay;
            progressBar = progress;

            showProgress();

            try
            {
                Rebex.Net.WebClient client = new Rebex.Net.WebClient();
                client.Proxy = creator.Proxy;
                client.DownloadProgressChanged += DownloadProgressCallback;
                client.DownloadFile(uri, targetFile);
                
            }
            finally
            {
                hideProgress();
            }
        }

        public byte[] FileToByteArray(string fileName)
        {
            byte[] buff = null;
            FileStream fs = new FileStream(fileName,
                                           FileMode.Open,
                                           FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            long numBytes = new FileInfo(fileName).Length;
            buff = br.ReadBytes((int)numBytes);

            return buff;
        }

        #endregion
        public string HttpPostRequest(string url, Dictionary<string, string> postParameters)
        {
            Logger.Info("Starting HttpPostRequest");
            string postData = "";
            foreach (string key in postParameters.Keys)
            {
                postData += key + "=" + postParameters[key] + "&";
            }
            if (postData.Length > 0)
                postData = postData.Substring(0, postData.Length - 1);

            WebRequest request = creator.Create(baseUri + url);

            request.Headers.Add("User-Agent", makeUserAgent());
            CredentialCache credentialCache = new CredentialCache();
            credentialCache.Add(new Uri(baseUri + url), "Basic", new NetworkCredential(btecUser, btecPassword));
            string responseData = "";

            request.Method = "POST";
            request.Timeout = timeout;
            request.Credentials = credentialCache;
            request.ContentType = "application/x-www-form-urlencoded";
            Logger.Info("Ready to send data in postrequest");
            using (var stream = request.GetRequestStream())
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);

                stream.Write(data, 0, data.Length);
            }
            Logger.Info("Data sent reading answer");
            var response = request.GetResponse();
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                responseData = reader.ReadToEnd();
            }
            Logger.Info("Finished HttpPostRequest");
            return responseData;
        }

        public string postData(string url, List<string> parameter)
        {
            Logger.Info("Starting: " + MethodInfo.GetCurrentMethod().Name);
            string responseData = "";
            WebRequest request = creator.Create(baseUri + url + makeParameter(parameter));
            if(btecToken.auth_token != "")
                request.Headers.Add("Authorization", "token " + btecToken.auth_token);
            request.Headers.Add("User-Agent", makeUserAgent());

            request.Method = "PUT";
            request.Timeout = timeout;
            request.ContentLength = 0;

            var response = request.GetResponse();
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                responseData = reader.ReadToEnd();
            }
            Logger.Info("Ending: " + MethodInfo.GetCurrentMethod().Name);
            return responseData;
        }

        public bool createFileFromCustomer(btecCustomerEntry customer, int nameId, string filename, TelverenLine progress, TelverenLine overlay)
        {
            Logger.Info("Starting: " + MethodInfo.GetCurrentMethod().Name);
            ShowWaitCancel(Translator._("Bitte warten"));
            int customerId = customer.id;
            bool res = true;
            string hash = Environment.TickCount.ToString();
            List<string> btecParameters = new List<string>();

            DateTime dt = DateTime.Now;
            string dt2 = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
            string btecFileName = Path.GetFileNameWithoutExtension(filename) + dt2 + ".db";
            btecParameters.Add("file_name=" + btecFileName);
            btecParameters.Add("file_type=1");
            btecParameters.Add("content_type=" + RENRIDOR.Core.Model.UserDB.User.ActiveUser.contentType);
            btecParameters.Add("enabled=[" + nameId.ToString() + "]");
            btecParameters.Add("hash=" + hash);

            WebRequest request = creator.Create(baseUri + btecCommands.createFile + "customers/" + makeParameter(btecParameters));
            CredentialCache credentialCache = new CredentialCache();
            credentialCache.Add(new Uri(baseUri + btecCommands.deleteFile), "Basic", new NetworkCredential(btecUser, btecPassword));
            if(btecToken.auth_token != "")
                request.Headers.Add("Authorization", "token " + btecToken.auth_token);

            request.Headers.Add("User-Agent", makeUserAgent());
            request.Method = "PUT";
            request.Timeout = timeout;
            request.Credentials = credentialCache;
            string data = "{\"ids_list\":[" + customerId + "],\"inverse\":false,\"comment\": null}";

            request.ContentType = "application/json";
            request.ContentLength = data.Length;

            var stream = request.GetRequestStream();
            byte[] value = Encoding.UTF8.GetBytes(data);
            stream.Write(value, 0, value.Length);
            stream.Flush();
            stream.Close();

            var response = request.GetResponse();
            res = ((HttpResponse)response).StatusCode == HttpStatusCode.Accepted;
            string responseData = "";

            if (res)
            {
                bool btecFileNotFound = false;
                List<string> parameter = new List<string>();
                parameter.Add("page=1");
                parameter.Add("limit=3");
                int retryCounter = 0;
                Logger.Info("Waiting for Btec finishing creation");
                while (!btecFileNotFound && !WaitPopupCancel.closed)
                {
                    for(int c = 0; c < 100; c ++)
                    {
                        Thread.Sleep(50);
                        if (WaitPopupCancel.closed)
                        {
                            break;
                        }
                    }
                    if (WaitPopupCancel.closed)
                    {
                        break;
                    }
                    responseData = getData(btecCommands.readFileList, parameter);
                    btecFiles files = JsonConvert.DeserializeObject<btecFiles>(responseData);
                    var results = files.results.Where(c => c.file_name == btecFileName).ToList<btecFilesEntry>();
                    if (results != null && results.Count > 0)
                    {
                        try
                        {
                            string btecFileId = results[0].id.ToString();
                            responseData = getData("api/v1/auth/generate_signed_urls/" + btecFileId + "/");
                            responseData = responseData.Trim(new char[] { '"' });
                            downloadFileFromInternet(responseData, RENRIDOR.Core.Config.APP_DB_DIR + "/" + btecFileName, progress, overlay);
                            deleteFile(btecFileId);
                            lastCreatedBtecFile = RENRIDOR.Core.Config.APP_DB_DIR + "/" + btecFileName;
                            btecFileNotFound = true;
                        }
                        catch (Exception ex)
                        {
                            if ((ex.Message.IndexOf("500") > -1 || ex.Message.IndexOf("404") > -1) && retryCounter < 10)
                            {
                                retryCounter++;
                                Thread.Sleep(5000);
                            }
                            else
                            {
                                CloseWaitCancel();
                                handleCloudException(ex);
                                return false;
                            }
                        }
                        if (WaitPopupCancel.closed)
                        {
                            string btecFileId = results[0].id.ToString();
                            try
                            {
                                deleteFile(btecFileId);
                            }
                            catch (Exception)
                            {
                                Logger.Info("cloudAccess error 3: " + DateTime.Now.ToString());
                            }
                        }
                    }
                    else
                    {
                        btecFileNotFound = false;
                    }
                }
                
            }
            else
            {
                res = false;
            }
            CloseWaitCancel();
            Logger.Info("Finished: " + MethodInfo.GetCurrentMethod().Name);
            return res;
        }

        public bool createFileFromProject(int id, string fileName, TelverenLine progress, TelverenLine overlay)
        {
            ShowWaitCancel(Translator._("Bitte warten"));
            try
            {
                bool res = true;
                lastCreatedBtecFile = "";
                string hash = Environment.TickCount.ToString();
                List<string> btecParameters = new List<string>();

                DateTime dt = DateTime.Now;
                string dt2 = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
                string btecFileName = Path.GetFileNameWithoutExtension(fileName) + " " + dt2 + ".db";
                btecParameters.Add("file_name=" + btecFileName);
                btecParameters.Add("file_type=1");
                btecParameters.Add("content_type=" + RENRIDOR.Core.Model.UserDB.User.ActiveUser.contentType);
                btecParameters.Add("project_ids=[" + id.ToString() + "]");
                btecParameters.Add("hash=" + hash);


                string data = postData(btecCommands.createFile, btecParameters);
                if (data.IndexOf("task_name") > 0)
                {
                    bool btecFileNotFound = false;
                    List<string> parameter = new List<string>();
                    parameter.Add("page=1");
                    parameter.Add("limit=3");
                    int retryCounter = 0;
                    string fileBtecId = "";
                    while (!btecFileNotFound && !WaitPopupCancel.closed)
                    {
                        for (int c = 0; c < 100; c++)
                        {
                            Thread.Sleep(50);
                            if (WaitPopupCancel.closed)
                            {
                                break;
                            }
                        }
                        if (WaitPopupCancel.closed)
                        {
                            break;
                        }

                        data = getData(btecCommands.readFileList, parameter);
                        btecFiles files = JsonConvert.DeserializeObject<btecFiles>(data);


                        var results = files.results.Where(c => c.file_name == btecFileName).ToList();
                        var importStatuses = new List<int>()
                                {2, 3, 4, 5, 8, 9, 10, 13, 14, 15};
                        if (fileBtecId != "" || (results != null && results.Count > 0 && importStatuses.Contains(Convert.ToInt16(results[0].status))))
                        {
                            try
                            {
                                if (fileBtecId == "")
                                {
                                    fileBtecId = results[0].id.ToString();
                                    btecFileName = RENRIDOR.Core.Config.APP_DB_DIR + "/" + btecFileName;
                                }
                                data = getData("api/v1/auth/generate_signed_urls/" + fileBtecId + "/");
                                data = data.Trim(new char[] { '"' });
                                if((data.IndexOf("500") > -1 || data.IndexOf("404") > -1) && retryCounter < 12)
                                {
                                    retryCounter++;
                                    Thread.Sleep(5000);
                                }
                                else
                                {
                                    
                                    downloadFileFromInternet(data, btecFileName, progress, overlay);
                                    lastCreatedBtecFile = btecFileName;

                                    btecFileNotFound = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                if ((ex.Message.IndexOf("500") > -1 || ex.Message.IndexOf("404") > -1) && retryCounter < 12)
                                {
                                    retryCounter++;
                                    Thread.Sleep(5000);
                                }
                                else
                                { 
                                    CloseWaitCancel();
                                    handleCloudException(ex);
                                    return false;
                                }
                            } 
                            if (WaitPopupCancel.closed)
                            {
                                string btecFileId = results[0].id.ToString();
                                try
                                {
                                    deleteFile(btecFileId);
                                }
                                catch (Exception)
                                {
                                    Logger.Info("cloudAccess error 4: " + DateTime.Now.ToString());
                                }
                            }
                        }
                        else
                        {
                            btecFileNotFound = false;
                        }
                    }
                    res = btecFileNotFound;
                }
                else
                {
                    res = false;
                }
                return res;
            }
            catch (Exception ex)
            {
                CloseWaitCancel();
                handleCloudException(ex);
                return false;
            }
            finally
            {
                CloseWaitCancel();
            }
        }

        public bool deleteFile(string id)
        {
            bool res = true;
            try
            {
                WebRequest request = creator.Create(baseUri + btecCommands.deleteFile);
                CredentialCache credentialCache = new CredentialCache();
                credentialCache.Add(new Uri(baseUri + btecCommands.deleteFile), "Basic", new NetworkCredential(btecUser, btecPassword));
                if(btecToken.auth_token != "")
                    request.Headers.Add("Authorization", "token " + btecToken.auth_token);

                request.Headers.Add("User-Agent", makeUserAgent());
                request.Method = "DELETE";
                request.Timeout = timeout;
                request.Credentials = credentialCache;
                request.ContentType = "application/json";

                string data = "{\"ids_list\":[" + id + "],\"inverse\":false}";

                var stream = request.GetRequestStream();
                byte[] value = Encoding.UTF8.GetBytes(data);
                stream.Write(value, 0, value.Length);
                stream.Close();


                var response = request.GetResponse();
                res = ((HttpResponse)response).StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                Logger.Info("cloudAccess error 5: " + DateTime.Now.ToString());
                res = false;
            }
            return res;
        }
        
        private void createBtecCommentTable()
        {
            string createBtecCommentTableSql = "CREATE TABLE IF NOT EXISTS \"UsersBtecComments\"" +
                "( \"id\" INTEGER PRIMARY KEY AUTOINCREMENT " + 
                ",\"CommentIndex\" INTEGER";
            for(int c = 1; c<= MAXCOMMENTS; c++)
            {
                createBtecCommentTableSql += ",  \"Comment" + c.ToString() + "\" TEXT ";
            }
            createBtecCommentTableSql += ");";

            try
            {
                UserManager.Db.ExecuteStatement(createBtecCommentTableSql);
            }
            catch(Exception )
            {
                Logger.Info("cloudAccess error 6: " + DateTime.Now.ToString());
            }
        }

        private List<string> readCommentDict()
        {
            List<string> dict = new List<string>();
            if(User.ActiveUser != null)
            {
                long user_id = User.ActiveUser.Id;
                DataTable dt = UserManager.Db.GetDataTable("Select * from \"UsersBtecComments\" where \"id\"='" + user_id + "'");
                if(dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];

                    for (int c = 1; c <= MAXCOMMENTS; c++)
                    {
                        string comment = dr["Comment" + c.ToString()].ToString();
                        if(comment != null && comment != "")
                        {
                            dict.Add(comment);
                        }
                    }
                }
                
            }
            return dict;
        }

        private void saveCommentDictionary(List<string> dict)
        {
            if(User.ActiveUser != null)
            {
                string sqlDelete = "Delete from \"UsersBtecComments\" where \"id\" =" + User.ActiveUser.Id;
                UserManager.Db.ExecuteStatement(sqlDelete);
                string sqlInsert = "Insert into \"UsersBtecComments\" Values(" + User.ActiveUser.Id + ",NULL";
                for (int c = 1; c <= MAXCOMMENTS; c++)
                {
                    if (c - 1 < dict.Count)
                    {
                        sqlInsert += ", '" + dict[c - 1].Replace("'", "''") + "'";
                    }
                    else
                        sqlInsert += ", NULL";
                }
                sqlInsert += ");";

                UserManager.Db.ExecuteStatement(sqlInsert);
            }

        }

        #region uploadBtecFile
        public void uploadBtecFile(TelverenForm form, string fileName, string isId, TelverenLine progress, TelverenLine overlay, Action<bool> Callback)
        {
            try
            {
                Logger.Info("Starting: " + MethodInfo.GetCurrentMethod().Name);
                createBtecCommentTable();
                List<string> dict = readCommentDict();
                KeyboardForm.GetValue<string>((comment) =>
                {
                    if (!uploadInProgress)
                    {
                        uploadInProgress = true;
                        if (form != null)
                        {
                            // Workaround, damit das Formular in den Vordergrund kommt
                            SystemEnvironment.BringWindowToFront(form.Handle);
                            form.BringToFront();
                            form.Focus();
                        }
                        if (comment != null)
                        {
                            dict.Insert(0, comment);
                            dict = dict.Distinct().ToList<string>();
                            saveCommentDictionary(dict);
                            Logger.Info("Comments saved");
                            Dictionary<string, string> values = new Dictionary<string, string>(1);
                            values.Add("comments", comment);
                            form.Refresh();
                            Thread.Sleep(250);
                            Loading = true;
                            bool fileInUse = helper.FileInUse(fileName);
                            if (fileInUse)
                            {
                                // Datei muss zum Versenden geschlossen und mit renew wieder geöffnet werden
                                Logger.Info("File is in use");
                                AppDb.closeHandle();
                                GC.WaitForPendingFinalizers();
                                GC.Collect();
                                Logger.Info("File closed");
                            }

                            uploadResult = uploadFile(fileName, values, isId, progress, overlay);
                            Logger.Info("File uploaded");
                            if (fileInUse)
                            {
                                try
                                {
                                    Logger.Info("Set appdb again");
                                    // falls aktuelle DB, DB wieder mit renew öffnen
                                    AppDb = new SqlLiteDb((AppDb as RENRIDOR.Core.Data.SqlLiteDb).FileName);
                                }
                                catch (Exception)
                                {
                                    Logger.Info("Problem while setting appdb");
                                }
                            }
                            Callback(uploadResult);

                            Loading = false;
                        }
                        Logger.Info("Finished: " + MethodInfo.GetCurrentMethod().Name);
                    }
                }
                , Translator._("Kommentar")
                , ""
                , null
                , null
                , dict
                , true
                , false
                , false
                , null
                , false
                , null
                , null
                , false
                , false
                , true);
            }
            finally
            {
                uploadInProgress = false;
            }
        }
        #endregion

        public string makeUserAgent()
        {
            string user_agent = "";
            if (SetupObject.Instance.isRENRIDOR)
            {
                user_agent = "PAT Tester / RENRIDOR / " + Constants.Version;
            }
            if (SetupObject.Instance.isST755PLUS)
            {
                user_agent = "PAT Tester / RENRIDOR+ / " + Constants.Version;
            }
            if(SetupObject.Instance.isST760)
            {
                user_agent = "PAT Tester / ST760 / " + Constants.Version;
            }
            if(SetupObject.Instance.isST760PLUS)
            {
                user_agent = "PAT Tester / ST760+ / " + Constants.Version;
            }
            return user_agent;
        }

        public bool uploadFile(string fileName, Dictionary<string, string> values, string projectId, TelverenLine progress, TelverenLine overlay)
        {
            Logger.Info("Starting: " + MethodInfo.GetCurrentMethod().Name);
            this.overlay = overlay;
            progressBar = progress;

            showProgress();
            WebResponse response = null;
            bool res = false;
            try
            {
                string uri = "";
                if(SetupObject.Instance.isRENRIDOR)
                {
                    uri = "upload_by_device=1";
                }
                if(SetupObject.Instance.isST755PLUS)
                {
                    uri = "upload_by_device=2";
                }
                if(SetupObject.Instance.isST760)
                {
                    uri = "upload_by_device=3";
                }
                if(SetupObject.Instance.isST760PLUS)
                {
                    uri = "upload_by_device=4";
                }
                uri += "&" + SetupObject.Instance.Seriennummer;
                string url = baseUri + btecCommands.uploadFile;
                if (projectId != "")
                    url += "?project_id=" + projectId + "&" + uri;
                else
                    url += "?" + uri;
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                WebRequest wr = WebRequest.Create(url);
                wr.ContentType = "multipart/form-data; boundary=" + boundary;
                wr.Method = "POST";
                wr.Headers.Add("Authorization", "token " + btecToken.auth_token);
                wr.Headers.Add("User-Agent", makeUserAgent());

                Stream requestStream = wr.GetRequestStream();

                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                foreach (string key in values.Keys)
                {
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formitem = string.Format(formdataTemplate, key, values[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    requestStream.Write(formitembytes, 0, formitembytes.Length);
                }
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(fileName);
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string header = string.Format(headerTemplate, "file", Path.GetFileName(fileName), Path.GetExtension(fileName));
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                requestStream.Write(headerbytes, 0, headerbytes.Length);

                int msiz = 65535; var buffer = new byte[msiz];
                var file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                int totalRead = 0; int c = 1;

                var info = new FileInfo(fileName);
                while ((totalRead = file.Read(buffer, 0, buffer.Length)) != 0)
                {

                    UploadedProgressCallback((c - 1) * msiz + totalRead, info.Length);
                    c++;

                    requestStream.Write(buffer, 0, totalRead);
                }
                file.Close();


                byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                requestStream.Write(trailer, 0, trailer.Length);
                requestStream.Close();

                response = wr.GetResponse();
                Stream stream2 = response.GetResponseStream();
                StreamReader reader2 = new StreamReader(stream2);
                string result = reader2.ReadToEnd();

                if (user.use_default_db_import_setting && user.run_db_import_after_upload)
                {
                    List<string> parameter = new List<string>();
                    parameter.Add("page=1");
                    parameter.Add("limit=1");
                    Logger.Info("Waiting for Btec finishing creation");
                    bool btecFileFound = false;
                    string fileBtecId = "";
                    while (!btecFileFound && !WaitPopupCancel.closed)
                    {
                        result = getData(btecCommands.readFileList, parameter);
                        btecFiles files = JsonConvert.DeserializeObject<btecFiles>(result);
                        var results = from r in files.results where r.file_name == Path.GetFileName(fileName) select r;
                        if (results != null && results.Count() > 0)
                        {
                            fileBtecId = results.ToList()[0].id.ToString();
                            btecFileFound = true;
                        }
                        if (!btecFileFound)
                        {

                            for (int c1 = 0; c1 < 100; c1++)
                            {
                                Thread.Sleep(50);
                                if (WaitPopupCancel.closed)
                                {
                                    break;
                                }
                            }
                            if (WaitPopupCancel.closed)
                            {
                                break;
                            }
                        }
                    }
                    if (btecFileFound)
                    {
                        if (response != null)
                            response.Close();
                        importFileWithID(fileBtecId);
                    }
                    res = true;
                }
                else
                    res = true;
            }
            catch (Exception ex)
            {
                handleCloudException(ex);
            }
            finally
            {
                hideProgress();

                if (response != null)
                    response.Close();
            }
            Logger.Info("Finished: " + MethodInfo.GetCurrentMethod().Name);
            return res;
        }

        private void importFileWithID(string newId)
        {
            string data = "{\"ids_list\":[" + newId + "]}";
            WebRequest request = creator.Create(baseUri + btecCommands.putFile2ImportQueue);
            if(btecToken.auth_token != "")
                request.Headers.Add("Authorization", "token " + btecToken.auth_token);
            request.Headers.Add("User-Agent", makeUserAgent());
            request.Headers.Add("Content-Type", "application/json");
            request.Method = "POST";
            request.Timeout = timeout;
            request.ContentType = "application/json";
            request.ContentLength = data.Length;
            string responseData = "";
            using (var stream = request.GetRequestStream())
            {
                byte[] dataToSend = Encoding.UTF8.GetBytes(data);

                stream.Write(dataToSend, 0, dataToSend.Length);
                stream.Flush();
                stream.Close();
            }

            Logger.Info("Data sent reading answer");
            var response = request.GetResponse();
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                responseData = reader.ReadToEnd();
                Logger.Info(responseData);
            }
        }

        private void UploadedProgressCallback(int bytesSend, long BytesTotal)
        {
            double d1 = Math.Round((double)(100L * bytesSend / BytesTotal));
            progressBar.Width = Convert.ToInt32((d1 * overlay.Width) / 100);
            progressBar.Refresh();
        }

        private void DownloadProgressCallback(object sender, Rebex.Net.WebClientProgressChangedEventArgs e)
        {
            progressBar.Width = Convert.ToInt32((e.ProgressPercentage * overlay.Width) / 100);
            progressBar.Refresh();
        }

        public string makeParameter(List<string> parameter)
        {
            string par = "";
            par += "?";
            foreach (string s in parameter)
            {
                par += s;
                if (s != parameter.Last())
                    par += "&";
            }
            return par;
        }

        public string getData(string url, List<string> parameter)
        {
            url = url.TrimStart(new char[] { '/' });
            Logger.Info("Starting: " + MethodInfo.GetCurrentMethod().Name);
            string data = "";
            WebRequest request = creator.Create(baseUri + url + makeParameter(parameter));
            if(btecToken.auth_token != "")
                request.Headers.Add("Authorization", "token " + btecToken.auth_token);
            request.Headers.Add("User-Agent", makeUserAgent());
            Logger.Info("getdata");
            request.Method = "GET";
            request.Timeout = timeout;

            var response = request.GetResponse();
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                data = reader.ReadToEnd();
            }
            Logger.Info("Finished: " + MethodInfo.GetCurrentMethod().Name);
            return data;
        }
    }
}
