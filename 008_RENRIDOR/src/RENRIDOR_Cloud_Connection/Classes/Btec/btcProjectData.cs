/*
 * Holds a project's integer id and name as plain get/set properties over private fields, with no
 * checks on assigned values.
 */
using BBL.Model;

namespace RENRIDOR_Cloud_Connection.Classes.Btec
{
    public class btcProjectData
    {
        private int _id;
        private string _name;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
