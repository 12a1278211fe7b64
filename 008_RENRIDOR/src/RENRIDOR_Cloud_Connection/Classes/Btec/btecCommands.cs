/*
 * Holds the relative paths of a web API's endpoints, two integer constants kept beside them, and
 * plain data holders for customers, files, projects, a login token and customer properties. The
 * page holders carry a count together with a results array or list, and btecFiles also keeps next
 * and prev links and a page number. Members keep their lower-case, underscore-separated names, and
 * most numbers and flags are nullable, so absent values stay null instead of zero or false.
 */
using System;
using System.Collections.Generic;

namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    static class btecCommands
    {
        /// <summary>
        /// The paths are relative, with no host and a trailing slash, so the caller appends them to
        /// a base address. readFileList and deleteFile share the same path.
        /// </summary>
        public readonly static string rdBtecUser = "api/v1/auth/user_session/";
        public readonly static string rdBtecProjects = "api/v1/project/viewset/";
        public readonly static string rdBtecProjectDict = "api/v1/project/get_map/";
        public readonly static string rdBtecToken = "api/v1/auth/token/login/";
        public readonly static string uploadFile = "api/v1/project/files_upload/";
        public readonly static string readFileList = "api/v1/project/files/";
        public readonly static int uploadedDB = 1;
        public readonly static int downloadedDB = 2;
        public readonly static string createFile = "api/v1/project/export/";
        public readonly static string deleteFile = "api/v1/project/files/";
        public readonly static string getAllCustomer = "api/v1/data/customers/all/";
        public readonly static string putFile2ImportQueue = "api/v1/project/import_queue/";
    }

    public class btecCustomer
    {
        public int count { get; set; }
        public btecCustomerEntry[] results { get; set; }
    }

    class btecDevices
    {
    }

    public class btecFilesEntry
    {
        public Nullable<int> id;
        public string project__name;
        public string created_by;
        public Nullable<int> file_type;
        public string file_name;
        public string created_date;
        public DateTime creationDate
        {
            get
            {
                DateTime ret;
                //2012-10-30 20:12:25
                try
                {
                    // Tries the day-first dotted format first and falls back to the year-first
                    // dashed format on any exception. If the second parse also fails, or
                    // created_date is null, the exception from the second parse reaches the
                    // caller.
                    ret = DateTime.ParseExact(created_date, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);                    
                }
                catch (Exception)
                {
                    ret = DateTime.ParseExact(created_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }

                return ret;
            }
            // The setter discards its value, so the date can only change through created_date.
            set
            {

            }
        }
        public string comments;
        public Nullable<int> status;
        public string file_ref;
        public Nullable<long> file_size;
        public string processing_start_time;
        public Nullable<int> project;
        public Nullable<int> created_by_user;
        public Nullable<int> company;
        public bool is_protected;
    }

    public class btecFiles
    {
        public Nullable<int> count;
        public Nullable<int> total_amount;
        public string next;
        public string prev;
        public Nullable<int> page_number;
        public btecFilesEntry[] results { get; set; }
    }

    public class btecProjects
    {
        public int count { get; set; }
        public List<btcProjectData> results;

    }

    public class btecProjectEntry
    {
        public int id;
        public int company;
        public string name;
        public int state;
        public int customers_amount;
        public int devices_amount;
        public int test_results_amount;
    }

    class btecToken
    {
        public string auth_token { get; set; }
    }

    class customerPropertyEntry
    {
        public Nullable<int> id { get; set; }
        public Nullable<int> system { get; set; }
        public Nullable<bool> required { get; set; }
        public Nullable<bool> unique { get; set; }
        public Nullable<bool> user_definable { get; set; }
        public string title { get; set; }
        public Nullable<bool> hidden { get; set; }
        public Nullable<int> type { get; set; }
        public Nullable<bool> enabled { get; set; }
    }
}
