// Stand-in for the two servers the program talks to over the network (it is neither of them):
//  - the cloud API ("BTEC", cloudAccess and its screens): plain http on 127.0.0.1, the endpoints the
//    code calls (api/v1/...), every answer computed from the stored state (accounts with password,
//    licence end date and lock flag; companies with their flags; projects; customer property
//    definitions and customers; files with their bytes; tokens; signed download links);
//  - the update web server (WebUpdate, the LAN/WLAN pages' reachability line): https on localhost,
//    the update folder as a classic directory-browsing listing with absolute hrefs, and its files.
// The licence stays in force: an account whose licence has ended gets license_is_expired = true from
// user_session and 426 from every other call; a locked account gets 430; an unknown token 401; a wrong
// login 400; project functions of a company without projects 413. Every account's licence counts as
// ended unless its license_until is a day not yet past: the shipped accounts have none (null in
// state.json), and the stand-in sets none itself; only a test's own setup writes one into its copy
// of state.json.
// State lives in a data folder (default /FFSDISK/stubs/cloud, laid out by stubs/cloud-sim/setup.sh):
//   state.json     the state (reloaded when changed on disk, rewritten after every change)
//   blobs/         the files' bytes, one file per cloud file
//   updates/       the update folder served at /updates/
//   requests.log   one line per request: time, method, path, query, user agent, whether a token was
//                  sent, status (never passwords, tokens or bodies)
// Usage: mono CloudSim.exe [--data DIR] [--http PORT] [--https PORT]   (defaults 18080 and 18443;
// https needs the certificate that setup.sh registers under its scratch HOME, so run it with that HOME)
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudSim
{
    class Company
    {
        public int id;
        public string name;
        public bool enable_projects;
        public bool use_default_db_import_setting;
        public bool run_db_import_after_upload;
    }

    class Account
    {
        public int id;
        public string email;
        public string password;
        public string first_name;
        public string last_name;
        public int company;
        public bool is_admin;
        public bool locked;
        /// <summary>Last day of the licence, yyyy-MM-dd; expired from the next day on, and when none is given.</summary>
        public string license_until;
        public int? last_project;
    }

    class Project
    {
        public int id;
        public int company;
        public string name;
        public int state;
    }

    class PropertyDef
    {
        public int? id;
        public int? system;
        public bool? required;
        public bool? unique;
        public bool? user_definable;
        public string title;
        public bool? hidden;
        public int? type;
        public bool? enabled;
    }

    class PropertyGroup
    {
        public int id;
        public string title;
        public bool? confidentiality;
        public int? system;
        public List<PropertyDef> properties = new List<PropertyDef>();
    }

    class Customer
    {
        public int id;
        public int company;
        public int? project;
        /// <summary>Values by property id.</summary>
        public Dictionary<string, string> values = new Dictionary<string, string>();
    }

    class CloudFile
    {
        public int id;
        public int company;
        public int? project;
        public int created_by_user;
        public string file_name;
        public int file_type;
        /// <summary>1 while an export is being made, 2 when ready, 4 when queued for import.</summary>
        public int status;
        /// <summary>"upload" or "export".</summary>
        public string source;
        public string created;
        public string ready_at;
        public string comments;
        public string content_type;
        public string hash;
        public int? upload_by_device;
        public string serial;
        public string blob;
    }

    class SignedUrl
    {
        public string token;
        public int file;
        public string expires;
    }

    class State
    {
        public int next_id = 1000;
        public double export_delay_seconds = 1;
        public List<Company> companies = new List<Company>();
        public List<Account> accounts = new List<Account>();
        public Dictionary<string, int> tokens = new Dictionary<string, int>();
        public List<Project> projects = new List<Project>();
        public List<PropertyGroup> customer_properties = new List<PropertyGroup>();
        public List<Customer> customers = new List<Customer>();
        public List<CloudFile> files = new List<CloudFile>();
        public List<SignedUrl> signed_urls = new List<SignedUrl>();
        public List<int> import_queue = new List<int>();
    }

    /// <summary>An answer: status, reason phrase and body.</summary>
    class Reply
    {
        public int Status = 200;
        public string Reason;
        public byte[] Body = new byte[0];
        public string ContentType = "application/json";

        public static Reply Json(int status, object value)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
        }

        public static Reply Error(int status, string reason, string detail)
        {
            Reply r = Json(status, new { detail = detail });
            r.Reason = reason;
            return r;
        }
    }

    class Program
    {
        const string Stamp = "yyyy-MM-dd HH:mm:ss";
        static readonly int[] ReadyStatuses = { 2, 3, 4, 5, 8, 9, 10, 13, 14, 15 };
        static string dataDir = "/FFSDISK/stubs/cloud";
        static State state;
        static DateTime stateTime;
        static readonly Random random = new Random();

        static int Main(string[] args)
        {
            int httpPort = 18080, httpsPort = 18443;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") dataDir = args[i + 1];
                else if (args[i] == "--http") httpPort = int.Parse(args[i + 1]);
                else if (args[i] == "--https") httpsPort = int.Parse(args[i + 1]);
            }
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(dataDir, "blobs"));
            Directory.CreateDirectory(Path.Combine(dataDir, "updates"));
            Load();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            if (httpsPort > 0)
                listener.Prefixes.Add("https://localhost:" + httpsPort + "/");
            listener.Start();
            Console.WriteLine("cloud-sim: cloud http://127.0.0.1:" + httpPort + "/, updates https://localhost:" + httpsPort + "/updates/, data " + dataDir);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("cloud-sim: " + ex);
                    try { context.Response.Abort(); } catch (Exception) { }
                }
            }
        }

        #region state

        static string StateFile { get { return Path.Combine(dataDir, "state.json"); } }

        /// <summary>Reads state.json when it is new or was changed on disk (tests may edit it).</summary>
        static void Load()
        {
            if (!File.Exists(StateFile))
            {
                if (state == null) state = new State();
                return;
            }
            DateTime written = File.GetLastWriteTimeUtc(StateFile);
            if (state != null && written == stateTime) return;
            state = JsonConvert.DeserializeObject<State>(File.ReadAllText(StateFile, Encoding.UTF8)) ?? new State();
            stateTime = written;
        }

        static void Save()
        {
            string temp = StateFile + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(state, Formatting.Indented), new UTF8Encoding(false));
            if (File.Exists(StateFile)) File.Delete(StateFile);
            File.Move(temp, StateFile);
            stateTime = File.GetLastWriteTimeUtc(StateFile);
        }

        static int NextId()
        {
            return state.next_id++;
        }

        static string Letters(int length)
        {
            const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(letters[random.Next(letters.Length)]);
            return sb.ToString();
        }

        static bool Expired(Account a)
        {
            DateTime until;
            if (!DateTime.TryParseExact(a.license_until, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out until))
                return true;
            return DateTime.Today > until;
        }

        /// <summary>Exports whose making time has passed become ready; stale download links go.</summary>
        static bool Settle()
        {
            bool changed = false;
            string now = DateTime.Now.ToString(Stamp, CultureInfo.InvariantCulture);
            foreach (CloudFile f in state.files.Where(f => f.status == 1 && f.ready_at != null && string.CompareOrdinal(f.ready_at, now) <= 0))
            {
                f.status = 2;
                changed = true;
            }
            changed |= state.signed_urls.RemoveAll(s => DateTime.Parse(s.expires, CultureInfo.InvariantCulture) < DateTime.Now) > 0;
            return changed;
        }

        #endregion

        #region http

        static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
            string query = q < 0 ? "" : raw.Substring(q + 1);
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                if (request.HasEntityBody) request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            Reply reply;
            Load();
            if (Settle()) Save();
            try
            {
                reply = Route(request, path, query, body);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cloud-sim: " + ex);
                reply = Reply.Error(500, "Internal Server Error", ex.Message);
            }

            File.AppendAllText(Path.Combine(dataDir, "requests.log"), string.Format("{0} {1} {2} ?{3} ua=\"{4}\" token={5} {6}\n",
                DateTime.Now.ToString(Stamp, CultureInfo.InvariantCulture), request.HttpMethod, path, query,
                request.UserAgent, request.Headers["Authorization"] != null ? "yes" : "no", reply.Status));

            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            if (reply.Reason != null) response.StatusDescription = reply.Reason;
            response.ContentType = reply.ContentType;
            response.ContentLength64 = reply.Body.Length;
            if (request.HttpMethod != "HEAD")
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }

        static Reply Route(HttpListenerRequest request, string path, string query, byte[] body)
        {
            string method = request.HttpMethod;
            if (path == "/updates" || path.StartsWith("/updates/"))
                return (method == "GET" || method == "HEAD") ? Updates(path) : Reply.Error(405, "Method Not Allowed", "read only");
            if (path.StartsWith("/dl/") && method == "GET")
                return Download(path.Substring(4));
            if (path == "/api/v1/auth/token/login/" && method == "POST")
                return Login(body);
            if (!path.StartsWith("/api/"))
                return Reply.Error(404, "Not Found", "no such path");

            // every other API call needs a known token
            string auth = request.Headers["Authorization"] ?? "";
            int accountId;
            if (!auth.StartsWith("token ") || !state.tokens.TryGetValue(auth.Substring(6).Trim(), out accountId))
                return Reply.Error(401, "Unauthorized", "Invalid token.");
            Account account = state.accounts.FirstOrDefault(a => a.id == accountId);
            if (account == null)
                return Reply.Error(401, "Unauthorized", "Invalid token.");
            if (account.locked)
                return Reply.Error(430, "Account Locked", "Account locked.");
            Company company = state.companies.FirstOrDefault(c => c.id == account.company) ?? new Company { id = account.company };
            Dictionary<string, string> args = Query(query);

            if (path == "/api/v1/auth/user_session/" && method == "GET")
                return Reply.Json(200, UserSession(account, company));
            if (Expired(account))
                return Reply.Error(426, "Upgrade Required", "License expired.");

            Match signed = Regex.Match(path, @"^/api/v1/auth/generate_signed_urls/(\d+)/?$");
            if (signed.Success && method == "GET")
                return SignUrl(request, company, int.Parse(signed.Groups[1].Value));
            switch (method + " " + path)
            {
                case "GET /api/v1/project/get_map/":
                    if (!company.enable_projects) return Reply.Error(413, "Request Entity Too Large", "Projects are not enabled.");
                    return Reply.Json(200, state.projects.Where(p => p.company == company.id).OrderBy(p => p.id)
                        .ToDictionary(p => p.id.ToString(CultureInfo.InvariantCulture), p => p.name));
                case "GET /api/v1/project/files/":
                    return FileList(company, args);
                case "DELETE /api/v1/project/files/":
                    return Delete(company, body);
                case "PUT /api/v1/project/export/":
                    if (!company.enable_projects) return Reply.Error(413, "Request Entity Too Large", "Projects are not enabled.");
                    return ExportProject(account, company, args);
                case "PUT /api/v1/project/export/customers/":
                    return ExportCustomers(account, company, args, body);
                case "POST /api/v1/project/files_upload/":
                    return Upload(request, account, company, args, body);
                case "POST /api/v1/project/import_queue/":
                    return ImportQueue(company, body);
                case "GET /api/v1/data/customers/all/":
                    return Customers(company, args);
            }
            return Reply.Error(404, "Not Found", "no such endpoint");
        }

        /// <summary>
        /// The query's pairs, decoded (System.Uri has percent-encoded what the client left raw). A bare
        /// key (the device's serial number in uploads) is kept with an empty value.
        /// </summary>
        static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in query.Split('&'))
            {
                if (pair == "") continue;
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }

        static int Int(Dictionary<string, string> args, string key, int fallback)
        {
            string value;
            int result;
            return args.TryGetValue(key, out value) && int.TryParse(value, out result) && result > 0 ? result : fallback;
        }

        /// <summary>The numbers of a list such as "[12]" or "[1,2]".</summary>
        static List<int> Ids(string list)
        {
            return Regex.Matches(list ?? "", @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToList();
        }

        #endregion

        #region account

        static Reply Login(byte[] body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                form[FormDecode(pair.Substring(0, eq))] = FormDecode(pair.Substring(eq + 1));
            }
            string email, password;
            form.TryGetValue("email", out email);
            form.TryGetValue("password", out password);
            Account account = state.accounts.FirstOrDefault(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
            if (account == null || password == null || account.password != password)
                return Reply.Error(400, "Bad Request", "Unable to log in with provided credentials.");
            if (account.locked)
                return Reply.Error(430, "Account Locked", "Account locked.");
            string token = Letters(40);
            state.tokens[token] = account.id;
            Save();
            return Reply.Json(200, new { auth_token = token });
        }

        static string FormDecode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static object ProjectEntry(Project p)
        {
            if (p == null) return null;
            List<Customer> customers = state.customers.Where(c => c.project == p.id).ToList();
            return new
            {
                id = p.id,
                company = p.company,
                name = p.name,
                state = p.state,
                customers_amount = customers.Count,
                devices_amount = customers.Sum(c => DeviceCount(c)),
                test_results_amount = state.files.Count(f => f.project == p.id && f.source == "upload")
            };
        }

        /// <summary>The customer's device count: the value of its property with system key 3.</summary>
        static int DeviceCount(Customer c)
        {
            PropertyDef def = state.customer_properties.SelectMany(g => g.properties).FirstOrDefault(d => d.system == 3 && d.id != null);
            string value;
            int count;
            return def != null && c.values.TryGetValue(def.id.ToString(), out value) && int.TryParse(value, out count) ? count : 0;
        }

        static object UserSession(Account a, Company c)
        {
            Project last = state.projects.FirstOrDefault(p => p.id == a.last_project && p.company == c.id);
            return new
            {
                id = a.id,
                first_name = a.first_name,
                last_name = a.last_name,
                email = a.email,
                birth_date = (string)null,
                job_title = (string)null,
                phone_number = (string)null,
                fax_number = (string)null,
                image_url = (string)null,
                notes = (string)null,
                company = c.id,
                date_time_format = 0,
                signature_url = (string)null,
                company_name = c.name,
                company_id = c.id,
                is_admin = a.is_admin,
                company_enable_projects = c.enable_projects,
                license_is_expired = Expired(a),
                use_default_db_import_setting = c.use_default_db_import_setting,
                run_db_import_after_upload = c.run_db_import_after_upload,
                customer_properties = state.customer_properties,
                devices_properties = new object[0],
                last_project = ProjectEntry(last)
            };
        }

        #endregion

        #region files

        static object Entry(CloudFile f)
        {
            Project p = state.projects.FirstOrDefault(x => x.id == f.project);
            Account by = state.accounts.FirstOrDefault(x => x.id == f.created_by_user);
            string blob = f.blob != null ? Path.Combine(dataDir, f.blob) : null;
            return new
            {
                id = f.id,
                project__name = p != null ? p.name : null,
                created_by = by != null ? (by.first_name + " " + by.last_name).Trim() : null,
                file_type = f.file_type,
                file_name = f.file_name,
                created_date = f.created,
                comments = f.comments,
                status = f.status,
                file_ref = "files/" + f.id,
                file_size = blob != null && File.Exists(blob) ? new FileInfo(blob).Length : (long?)null,
                processing_start_time = f.created,
                project = f.project,
                created_by_user = f.created_by_user,
                company = f.company,
                is_protected = false
            };
        }

        static IEnumerable<CloudFile> Newest(IEnumerable<CloudFile> files)
        {
            return files.OrderByDescending(f => f.created, StringComparer.Ordinal).ThenByDescending(f => f.id);
        }

        /// <summary>
        /// The company's files, newest first, filtered by project__name (quotes stripped) and
        /// file_type (every quoted number counts, so "1"\"2"25 means 1 or 2), paged by page/limit.
        /// </summary>
        static Reply FileList(Company c, Dictionary<string, string> args)
        {
            IEnumerable<CloudFile> files = state.files.Where(f => f.company == c.id);
            string value;
            if (args.TryGetValue("project__name", out value))
            {
                string name = value.Trim('"');
                files = files.Where(f => state.projects.Any(p => p.id == f.project && p.name == name));
            }
            if (args.TryGetValue("file_type", out value))
            {
                List<int> types = Regex.Matches(value, "\"(\\d+)\"").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                if (types.Count == 0) types = Ids(value);
                files = files.Where(f => types.Contains(f.file_type));
            }
            List<CloudFile> all = Newest(files).ToList();
            int page = Int(args, "page", 1), limit = Int(args, "limit", 10);
            return Reply.Json(200, new
            {
                count = all.Count,
                total_amount = state.files.Count(f => f.company == c.id),
                next = page * limit < all.Count ? "page=" + (page + 1) : null,
                prev = page > 1 ? "page=" + (page - 1) : null,
                page_number = page,
                results = all.Skip((page - 1) * limit).Take(limit).Select(Entry).ToArray()
            });
        }

        static Reply Delete(Company c, byte[] body)
        {
            JObject json = JObject.Parse(Encoding.UTF8.GetString(body));
            List<int> ids = json["ids_list"] != null ? json["ids_list"].Select(t => (int)t).ToList() : new List<int>();
            bool inverse = json["inverse"] != null && (bool)json["inverse"];
            List<CloudFile> gone = state.files.Where(f => f.company == c.id && ids.Contains(f.id) != inverse).ToList();
            if (gone.Count == 0)
                return Reply.Error(404, "Not Found", "No such file.");
            foreach (CloudFile f in gone)
            {
                state.files.Remove(f);
                if (f.blob != null && !state.files.Any(o => o.blob == f.blob))
                    File.Delete(Path.Combine(dataDir, f.blob));
            }
            Save();
            return Reply.Json(200, new { deleted = gone.Select(f => f.id).ToArray() });
        }

        /// <summary>A new file entry that becomes ready after the export delay, with a copy of source's bytes.</summary>
        static CloudFile NewExport(Account a, Company c, int? project, CloudFile source, Dictionary<string, string> args)
        {
            string value;
            CloudFile f = new CloudFile
            {
                id = NextId(),
                company = c.id,
                project = project,
                created_by_user = a.id,
                file_name = args.TryGetValue("file_name", out value) ? value : "export.db",
                file_type = Int(args, "file_type", 1),
                status = 1,
                source = "export",
                created = DateTime.Now.ToString(Stamp, CultureInfo.InvariantCulture),
                ready_at = DateTime.Now.AddSeconds(state.export_delay_seconds).ToString(Stamp, CultureInfo.InvariantCulture),
                content_type = args.TryGetValue("content_type", out value) ? value : null,
                hash = args.TryGetValue("hash", out value) ? value : null
            };
            f.blob = "blobs/" + f.id + ".db";
            File.Copy(Path.Combine(dataDir, source.blob), Path.Combine(dataDir, f.blob), true);
            state.files.Add(f);
            Save();
            return f;
        }

        /// <summary>The newest uploaded database among files (the data a new export is made from).</summary>
        static CloudFile Source(IEnumerable<CloudFile> files)
        {
            return Newest(files.Where(f => f.source == "upload" && f.blob != null && File.Exists(Path.Combine(dataDir, f.blob)))).FirstOrDefault();
        }

        static Reply ExportProject(Account a, Company c, Dictionary<string, string> args)
        {
            string value;
            List<int> ids = Ids(args.TryGetValue("project_ids", out value) ? value : "");
            Project p = state.projects.FirstOrDefault(x => ids.Contains(x.id) && x.company == c.id);
            if (p == null)
                return Reply.Error(404, "Not Found", "No such project.");
            CloudFile source = Source(state.files.Where(x => x.company == c.id && x.project == p.id));
            if (source == null)
                return Reply.Error(404, "Not Found", "The project holds no data yet.");
            CloudFile f = NewExport(a, c, p.id, source, args);
            return Reply.Json(200, new { task_name = "export_project", task_id = f.id });
        }

        /// <summary>Customers' export: answered with 202 Accepted; made from the company's newest upload.</summary>
        static Reply ExportCustomers(Account a, Company c, Dictionary<string, string> args, byte[] body)
        {
            JObject json = JObject.Parse(Encoding.UTF8.GetString(body));
            List<int> ids = json["ids_list"] != null ? json["ids_list"].Select(t => (int)t).ToList() : new List<int>();
            bool inverse = json["inverse"] != null && json["inverse"].Type == JTokenType.Boolean && (bool)json["inverse"];
            List<Customer> chosen = state.customers.Where(x => x.company == c.id && ids.Contains(x.id) != inverse).ToList();
            if (chosen.Count == 0)
                return Reply.Error(404, "Not Found", "No such customer.");
            CloudFile source = Source(state.files.Where(x => x.company == c.id));
            if (source == null)
                return Reply.Error(404, "Not Found", "The company holds no data yet.");
            CloudFile f = NewExport(a, c, null, source, args);
            KeepCustomers(Path.Combine(dataDir, f.blob), chosen);
            return Reply.Json(202, new { task_name = "export_customers", task_id = f.id });
        }

        /// <summary>
        /// The export holds the chosen customers: the source's other customers go with their
        /// departments and devices, and a chosen one the source doesn't hold is added from the
        /// cloud's values (name, street, postcode, town, customer number).
        /// </summary>
        static void KeepCustomers(string file, List<Customer> chosen)
        {
            using (SQLiteConnection db = new SQLiteConnection("Data Source=\"" + file + "\";Version=3;"))
            {
                db.Open();
                List<long[]> held = new List<long[]>();
                using (SQLiteCommand query = new SQLiteCommand("SELECT Kunden_Index, ifnull(Kunden_cloud_id, 0) FROM Kunden", db))
                using (SQLiteDataReader row = query.ExecuteReader())
                    while (row.Read())
                        held.Add(new long[] { row.GetInt64(0), row.GetInt64(1) });
                foreach (long[] k in held.Where(k => !chosen.Any(x => x.id == k[1])))
                    foreach (string sql in new[] { "DELETE FROM Geraete WHERE Geraete_Kunden_Index = @p0", "DELETE FROM Departments WHERE customerId = @p0", "DELETE FROM Kunden WHERE Kunden_Index = @p0" })
                        Execute(db, sql, k[0]);
                foreach (Customer x in chosen.Where(x => !held.Any(k => k[1] == x.id)))
                {
                    Func<string, string> v = key => { string value; return x.values.TryGetValue(key, out value) ? value : null; };
                    Execute(db, "INSERT INTO Kunden (Kunden_Name, Kunden_Strasse, Kunden_PLZ, Kunden_Wohnort, Kunden_Nummer, Kunden_cloud_id) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                        v("202"), v("221"), v("222"), v("223"), v("228"), x.id);
                }
            }
        }

        static void Execute(SQLiteConnection db, string sql, params object[] values)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, db))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        static Reply SignUrl(HttpListenerRequest request, Company c, int id)
        {
            CloudFile f = state.files.FirstOrDefault(x => x.id == id && x.company == c.id);
            if (f == null || !ReadyStatuses.Contains(f.status) || f.blob == null || !File.Exists(Path.Combine(dataDir, f.blob)))
                return Reply.Error(404, "Not Found", "File not ready.");
            SignedUrl s = new SignedUrl
            {
                token = Letters(32),
                file = f.id,
                expires = DateTime.Now.AddMinutes(5).ToString("o", CultureInfo.InvariantCulture)
            };
            state.signed_urls.Add(s);
            Save();
            return Reply.Json(200, "http://" + request.Url.Authority + "/dl/" + s.token);
        }

        static Reply Download(string token)
        {
            SignedUrl s = state.signed_urls.FirstOrDefault(x => x.token == token);
            CloudFile f = s != null ? state.files.FirstOrDefault(x => x.id == s.file) : null;
            if (f == null || f.blob == null || !File.Exists(Path.Combine(dataDir, f.blob)))
                return Reply.Error(404, "Not Found", "No such link.");
            return new Reply { Body = File.ReadAllBytes(Path.Combine(dataDir, f.blob)), ContentType = "application/octet-stream" };
        }

        /// <summary>
        /// A multipart upload, parsed leniently: parts without a header block (the client sends the
        /// local path as one) are skipped; "comments" and the "file" part are kept.
        /// </summary>
        static Reply Upload(HttpListenerRequest request, Account a, Company c, Dictionary<string, string> args, byte[] body)
        {
            Match m = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!m.Success)
                return Reply.Error(400, "Bad Request", "multipart boundary missing");
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            List<int> marks = new List<int>();
            for (int i = Find(body, delimiter, 0); i >= 0; i = Find(body, delimiter, i + delimiter.Length))
                marks.Add(i);
            string comments = null, fileName = null;
            byte[] content = null;
            for (int k = 0; k + 1 < marks.Count; k++)
            {
                int start = marks[k] + delimiter.Length + 2;
                int end = marks[k + 1];
                if (end >= 2 && body[end - 2] == '\r' && body[end - 1] == '\n') end -= 2;
                int split = Find(body, headEnd, start);
                if (split < 0 || split > end) continue;
                string headers = Encoding.UTF8.GetString(body, start, split - start);
                byte[] data = new byte[end - split - 4];
                Array.Copy(body, split + 4, data, 0, data.Length);
                Match name = Regex.Match(headers, "name=\"([^\"]*)\"");
                Match file = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (file.Success)
                {
                    fileName = file.Groups[1].Value;
                    content = data;
                }
                else if (name.Success && name.Groups[1].Value == "comments")
                    comments = Encoding.UTF8.GetString(data);
            }
            if (content == null || string.IsNullOrEmpty(fileName))
                return Reply.Error(400, "Bad Request", "No file was submitted.");

            int projectId = Int(args, "project_id", 0);
            string serial = args.Where(p => p.Value == "" && p.Key != "").Select(p => p.Key).FirstOrDefault();
            CloudFile f = new CloudFile
            {
                id = NextId(),
                company = c.id,
                project = state.projects.Any(p => p.id == projectId && p.company == c.id) ? projectId : (int?)null,
                created_by_user = a.id,
                file_name = fileName,
                file_type = 1,
                status = 2,
                source = "upload",
                created = DateTime.Now.ToString(Stamp, CultureInfo.InvariantCulture),
                comments = comments,
                upload_by_device = args.ContainsKey("upload_by_device") ? Int(args, "upload_by_device", 0) : (int?)null,
                serial = serial
            };
            f.blob = "blobs/" + f.id + ".db";
            File.WriteAllBytes(Path.Combine(dataDir, f.blob), content);
            state.files.Add(f);
            Save();
            return Reply.Json(201, Entry(f));
        }

        static int Find(byte[] data, byte[] what, int from)
        {
            for (int i = Math.Max(from, 0); i <= data.Length - what.Length; i++)
            {
                int j = 0;
                while (j < what.Length && data[i + j] == what[j]) j++;
                if (j == what.Length) return i;
            }
            return -1;
        }

        static Reply ImportQueue(Company c, byte[] body)
        {
            JObject json = JObject.Parse(Encoding.UTF8.GetString(body));
            List<int> ids = json["ids_list"] != null ? json["ids_list"].Select(t => (int)t).ToList() : new List<int>();
            List<CloudFile> files = state.files.Where(f => f.company == c.id && ids.Contains(f.id)).ToList();
            if (files.Count == 0)
                return Reply.Error(404, "Not Found", "No such file.");
            foreach (CloudFile f in files)
            {
                f.status = 4;
                if (!state.import_queue.Contains(f.id)) state.import_queue.Add(f.id);
            }
            Save();
            return Reply.Json(200, new { queued = files.Select(f => f.id).ToArray() });
        }

        #endregion

        #region customers

        /// <summary>
        /// The company's customers by id, paged; fields = the values of the enabled=[...] property ids in
        /// that order; a parameter "&lt;property id&gt;=&gt;"text"" keeps those whose value begins with text.
        /// </summary>
        static Reply Customers(Company c, Dictionary<string, string> args)
        {
            string value;
            List<int> enabled = Ids(args.TryGetValue("enabled", out value) ? value : "");
            IEnumerable<Customer> customers = state.customers.Where(x => x.company == c.id);
            foreach (KeyValuePair<string, string> filter in args.Where(p => Regex.IsMatch(p.Key, @"^\d+$") && p.Value.StartsWith(">")))
            {
                string prefix = filter.Value.Substring(1).Trim('"');
                string key = filter.Key;
                customers = customers.Where(x => x.values.TryGetValue(key, out value) && value != null
                    && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            }
            List<Customer> all = customers.OrderBy(x => x.id).ToList();
            int page = Int(args, "page", 1), limit = Int(args, "limit", 25);
            return Reply.Json(200, new
            {
                count = all.Count,
                results = all.Skip((page - 1) * limit).Take(limit).Select(x => new
                {
                    id = x.id,
                    fields = enabled.Select(id => x.values.TryGetValue(id.ToString(CultureInfo.InvariantCulture), out value) ? value ?? "" : "").ToArray(),
                    deleted = (string)null
                }).ToArray()
            });
        }

        #endregion

        #region updates

        /// <summary>
        /// The update folder: a folder as a classic directory-browsing listing (absolute hrefs, one
        /// &lt;A HREF="..."&gt;name&lt;/A&gt; per entry), a file as its bytes.
        /// </summary>
        static Reply Updates(string path)
        {
            string rel = path.Substring("/updates".Length).TrimStart('/');
            string root = Path.Combine(dataDir, "updates");
            string full = Path.GetFullPath(Path.Combine(root, rel));
            if (!full.StartsWith(root))
                return Reply.Error(404, "Not Found", "outside the update folder");
            if (File.Exists(full))
                return new Reply { Body = File.ReadAllBytes(full), ContentType = full.EndsWith(".txt") ? "text/plain" : "application/octet-stream" };
            if (!Directory.Exists(full))
                return Reply.Error(404, "Not Found", "no such file");

            string folder = "/updates/" + string.Join("/", rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString).ToArray());
            if (!folder.EndsWith("/")) folder += "/";
            string parent = folder == "/updates/" ? "/" : folder.Substring(0, folder.TrimEnd('/').LastIndexOf('/') + 1);
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>localhost - " + folder + "</title></head><body><H1>localhost - " + folder + "</H1><hr>\r\n\r\n<pre>");
            html.Append("<A HREF=\"" + parent + "\">[To Parent Directory]</A><br><br>");
            foreach (string dir in Directory.GetDirectories(full).OrderBy(d => d, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(dir);
                html.AppendFormat(CultureInfo.InvariantCulture, "{0,38}        &lt;dir&gt; <A HREF=\"{1}{2}/\">{3}</A><br>",
                    Directory.GetLastWriteTime(dir).ToString("dddd, MMMM d, yyyy h:mm tt", CultureInfo.InvariantCulture), folder, Uri.EscapeDataString(name), name);
            }
            foreach (string file in Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file);
                html.AppendFormat(CultureInfo.InvariantCulture, "{0,38} {1,12} <A HREF=\"{2}{3}\">{4}</A><br>",
                    File.GetLastWriteTime(file).ToString("dddd, MMMM d, yyyy h:mm tt", CultureInfo.InvariantCulture), new FileInfo(file).Length, folder, Uri.EscapeDataString(name), name);
            }
            html.Append("</pre><hr></body></html>");
            return new Reply { Body = Encoding.UTF8.GetBytes(html.ToString()), ContentType = "text/html" };
        }

        #endregion
    }
}
