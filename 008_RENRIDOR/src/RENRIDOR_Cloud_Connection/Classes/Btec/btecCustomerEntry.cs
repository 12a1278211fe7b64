/*
 * Pairs an integer id and a string deleted value with a public fields array, each readable and
 * writable without validation.
 */
using BBL.Model;

namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    public class btecCustomerEntry
    {
        /// <summary>
        /// This is a public field, not a property, and stays null until a caller assigns an array.
        /// </summary>
        public string[] fields;
        private int _id;
        private string _deleted;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }
    }
}
