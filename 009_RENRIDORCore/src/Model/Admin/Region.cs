/*
 * Plain persisted row from the Regions table, carrying a numeric code, language name and code,
 * area, a visibility flag and a polarity-check flag. Every property is a direct field mapping with
 * no derived values.
 */
using Telveren.Core.Data;
using Telveren.Core.Util;
using Telveren.Core.Language;
using static RENRIDOR.Core.Model.Registry;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "Regions")]
    public class Region : PersistentObject
    {
        private long id;
        [DbColumn(IsPrimaryKey=true)]
        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        private long code;
        [DbColumn]
        public long Code
        {
            get { return code; }
            set { code = value; }
        }

        private string languageName;
        [DbColumn]
        public string LanguageName
        {
            get { return languageName; }
            set { languageName = value; }
        }

        private string languageCode;
        [DbColumn]
        public string LanguageCode
        {
            get { return languageCode; }
            set { languageCode = value; }
        }

        private string area;
        [DbColumn]
        public string Area
        {
            get { return area; }
            set { area = value; }
        }

        private bool visible;
        [DbColumn]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Stored per region; nothing in this class reads it.
        /// </summary>
        private bool checkPolarity;
        [DbColumn]
        public bool CheckPolarity
        {
            get { return checkPolarity;  }
            set { checkPolarity = value; }
        }

        /// <summary>
        /// Has an empty body, so calling it has no effect on this object or any other state.
        /// </summary>
        public void Apply()
        {
        }

    }
}
