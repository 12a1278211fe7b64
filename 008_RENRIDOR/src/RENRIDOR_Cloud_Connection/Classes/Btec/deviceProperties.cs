/*
 * Mirrors customerProperties for devices without the confidentiality flag: id, title, optional
 * system and an array of devicePropertyEntry items, all behind get/set properties.
 */
namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    class deviceProperties
    {
        private int _id;
        private string _title;
        /// <summary>
        /// This stays null when unset, and the int? type does not default it to 0.
        /// </summary>
        private int? _system;
        private devicePropertyEntry[] _properties;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public int? system
        {
            get { return _system; }
            set { _system = value; }
        }

        public devicePropertyEntry[] properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
