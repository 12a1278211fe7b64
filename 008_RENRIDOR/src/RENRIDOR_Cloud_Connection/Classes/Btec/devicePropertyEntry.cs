/*
 * Describes one device property entry through get/set properties over private fields. Only id and
 * data_type are non-nullable and read 0 when unset. Every other flag and number is nullable, so
 * null can be told apart from false or 0.
 */
namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    class devicePropertyEntry
    {
        private int _id;
        private bool? _deleted;
        private bool? _user_definable;
        /// <summary>
        /// This is a plain int, and the setter accepts any value without a range check.
        /// </summary>
        private int _data_type;
        /// <summary>
        /// Order and precision stay null when unset, so callers must test HasValue first, because
        /// reading .Value on null throws InvalidOperationException.
        /// </summary>
        private int? _order;
        private int? _precision;
        /// <summary>
        /// For unique, enabled and required, a test such as `unique == true` treats null the same
        /// as false.
        /// </summary>
        private bool? _unique;
        /// <summary>
        /// Title and unit are strings that default to null until assigned.
        /// </summary>
        private string _title;
        private bool? _enabled;
        private int? _system;
        private bool? _required;
        private string _unit;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool? deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        public bool? user_definable
        {
            get { return _user_definable; }
            set { _user_definable = value; }
        }

        public int data_type
        {
            get { return _data_type; }
            set { _data_type = value; }
        }

        public int? order
        {
            get { return _order; }
            set { _order = value; }
        }

        public int? precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public bool? unique
        {
            get { return _unique; }
            set { _unique = value; }
        }

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public bool? enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public int? system
        {
            get { return _system; }
            set { _system = value; }
        }

        public bool? required
        {
            get { return _required; }
            set { _required = value; }
        }

        public string unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
    }
}
