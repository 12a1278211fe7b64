/*
 * Groups the id and title of a set of customer properties with optional confidentiality and system
 * values and an array of customerPropertyEntry items. Each value sits behind a get/set property
 * over a private field.
 */
namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    class customerProperties
    {
        private int _id;
        private string _title;
        /// <summary>
        /// This is nullable, so an unset value reads as null rather than false.
        /// </summary>
        private bool? _confidentiality;
        private int? _system;
        /// <summary>
        /// The array reference is stored as given, so callers share it, and changes to its items
        /// show through here.
        /// </summary>
        private customerPropertyEntry[] _properties;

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

        public bool? confidentiality
        {
            get { return _confidentiality; }
            set { _confidentiality = value; }
        }

        public int? system
        {
            get { return _system; }
            set { _system = value; }
        }

        public customerPropertyEntry[] properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
