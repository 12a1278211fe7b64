/*
 * Represents one language row from the Languages table and serves as the application's translator.
 * Activate installs the instance as the global translator and copies its keyboard layout and
 * language codes into the registry language singleton. GetEntry loads all of this language's
 * translations from the database on first use and keeps them in memory. The Translate overloads
 * and the underscore aliases build on GetEntry. They fill either named ${...} placeholders,
 * resolving any that remain as further translation keys, or positional $1, $2 markers. The Format
 * methods render dates and amounts as display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Util;
using Telveren.Core.Language;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "Languages")]
    public class Language : PersistentObject, ITranslator
    {
        private long id;
        [DbColumn(IsPrimaryKey = true)]
        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        private string shortname;
        [DbColumn]
        public string Shortname
        {
            get { return shortname; }
            set { shortname = value; }
        }

        private string name;
        [DbColumn]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string dateFormat;
        [DbColumn]
        public string DateFormat
        {
            get { return dateFormat; }
            set { dateFormat = value; }
        }

        private string dateTimeFormat;
        [DbColumn]
        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set { dateTimeFormat = value; }
        }

        private string curHKL;
        [DbColumn]
        public string CurHKL
        {
            get { return curHKL; }
            set { curHKL = value; }
        }

        private string curLang;
        [DbColumn]
        public string CurLang
        {
            get { return curLang; }
            set { curLang = value; }
        }

        /// <summary>
        /// Runs a query on every access and returns the language whose id is 1; the result is not
        /// kept.
        /// </summary>
        public static Language German
        {
            get
            {
                return Globals.DataManager.GetEntityWhere<Language>("id = 1");
            }
        }

        /// <summary>
        /// GetEntry appends this to a key, and an entry stored under the suffixed key takes
        /// precedence over the plain key. Setting it to null turns that lookup off.
        /// </summary>
        public static string OEM_Suffix = "#TELVEREN#";
        public static bool _AddMissingEntries = true;

        /// <summary>
        /// Makes this instance Telveren.Globals.Translator and pushes CurHKL and CurLang into the
        /// registry language. Later lookups through the global translator therefore use this
        /// language's table.
        /// </summary>
        public void Activate()
        {
            // While the simulate flag is set, nothing is changed and the previous translator stays
            // active.
            if (!Telveren.Globals.SimulateCeNotWorkingAtPC)
            {
                Telveren.Globals.Translator = this;
                RENRIDOR.Core.Model.Registry.Language.Instance.CurHKL = this.CurHKL;
                RENRIDOR.Core.Model.Registry.Language.Instance.CurLang = this.CurLang;
            }
        }

        public String DefaultKeyboardLayout
        {
            // Gibt Layout der Sprache zurück. Default=QWERTZ.
            get { return "QWERTZ"; }
        }

        /// <summary>
        /// Null until the first GetEntry call fills it from the database. Assigning null through
        /// Translations makes the next lookup reload the table.
        /// </summary>
        private Dictionary<string,string> translations;
        public Dictionary<string,string> Translations
        {
            get { return translations;  }
            set { translations = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public String LanguageIso2
        {
            get { return Shortname; }
        }

        public void InitLanguage()
        {
            Activate();
        }

        /// <summary>
        /// Null gives "-". Otherwise the pattern is fixed in code, and the DateFormat column is not
        /// read here; for example, 5 March 2024 becomes "05.03.2024".
        /// </summary>
        public virtual string FormatDate(DateTime? date)
        {
            if (date == null)
            {
                return "-";
            }
            else
            {
                return date.Value.ToString("dd.MM.yyyy");
            }
        }

        /// <summary>
        /// Same as FormatDate but adds a 24-hour time with seconds, for example "05.03.2024
        /// 14:07:09"; the DateTimeFormat column is not read.
        /// </summary>
        public virtual string FormatDateTime(DateTime? date)
        {
            if (date == null)
            {
                return "-";
            }
            else
            {
                return date.Value.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        /// <summary>
        /// Null is shown as zero. The pattern gives thousand grouping, two decimals and a trailing
        /// euro sign, with separators taken from the current culture; 1234.5 becomes "1,234.50 €"
        /// under an English culture.
        /// </summary>
        public virtual string FormatCurrency(decimal? value)
        {
            return string.Format("{0:#,##0.00 €}", value == null ? 0M : value.Value);
        }

        /// <summary>
        /// With only a key, this resolves to the params overload with an empty array, so the result
        /// is the plain GetEntry text.
        /// </summary>
        public string _(string key)
        {
            return Translate(key);
        }

        public string _(string key, Dictionary<string,object> parameters)
        {
            return Translate(key, parameters);
        }

        public string _(string key, params object[] substitutions)
        {
            return Translate(key, substitutions);
        }

        /// <summary>
        /// Looks up the text for a key, loading the whole table on first call. When neither the
        /// suffixed nor the plain key is present, the key itself is returned.
        /// </summary>
        public string GetEntry(string key)
        {

            if (translations == null)
            {
                translations = new Dictionary<string, string>();
                // Loads every row for this language's Id in one query, keyed by the Shortname
                // column. A repeated Shortname overwrites the earlier value.
                DataTable table = Globals.DataManager.Db.Query("Select Shortname,value from Translations where languageId = " + Id);
                foreach (DataRow row in table.Rows)
                {
                    translations[""+row[0]] = ""+row[1];
                }                
            }

            string result;

            // The suffixed entry is checked first so that it overrides the plain entry for the
            // same key.
            if (OEM_Suffix != null && translations.ContainsKey(key + OEM_Suffix))
            {
                result = translations[key + OEM_Suffix];
            }
            else if(translations.ContainsKey(key)) 
            {
                result = translations[key];
            }
            else
            {
                result = key;
            }

            // When Constants.ShowTranslatorHint is on, every result, including a fallback to the
            // key itself, starts with "#".
            return (Constants.ShowTranslatorHint ? "#" : "") + result;

        }

        /// <summary>
        /// First replaces each ${name} with the matching parameter, writing "NULL" for a null
        /// value. For example, the entry "Count: ${n}" with n = 5 gives "Count: 5". Any
        /// placeholders still left are then treated as translation keys.
        /// </summary>
        public String Translate(String key, Dictionary<string, object> parameters)
        {
            string result = this.GetEntry(key);

            if (result != null)
            {
                foreach (var entity in parameters)
                {
                    if (entity.Value == null)
                    {
                        result = result.Replace("${" + entity.Key + "}", "NULL");
                    }
                    else
                    {
                        result = result.Replace("${" + entity.Key + "}", entity.Value.ToString());
                    }
                }

                // Scans for each remaining ${key} and replaces it with GetEntry(key). The loop
                // stops when no "${" follows pos or a placeholder has no closing brace.
                int start;
                int end = 0;

                int  pos = 0;
                do
                {

                    start = result.IndexOf("${", pos);
                    if (start != -1)
                    {
                        end = result.IndexOf("}", start);
                        if (end != -1)
                        {
                            string newkey = result.Substring(start + 2, end - (start + 2));

                            string repl = GetEntry(newkey);
                            if (repl == null)
                            {
                                repl = "NULL";
                            }

                            // Replace substitutes every occurrence of the same placeholder, not
                            // just the one found at start.
                            result = result.Replace("${" + newkey + "}", repl);
                            // Resumes the scan after the inserted text, so a replacement that
                            // itself contains "${" is not expanded again from its start.
                            pos = start + repl.Length;
                        }
                    }

                } while (start != -1 && end != -1);

            }
            else
            {
                result = key;
            }

            return result;

        }

        /// <summary>
        /// Replaces $1, $2 and so on with the substitutions in order, writing an empty string for
        /// null. For example, "File $1 of $2" with (3, 7) gives "File 3 of 7".
        /// </summary>
        public String Translate(String key, params object[] substitutions)
        {

            string result = this.GetEntry(key);
            int counter = 1;

            if (result != null)
            {
                foreach (var entity in substitutions)
                {
                    result = result.Replace("$" + counter++, entity == null ? "" : entity.ToString());
                }
            }
            else
            {
                result = key;
            }

            return result;
        }

    }
}
