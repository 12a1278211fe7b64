using System.Collections.Generic;
using System.Linq;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Model.UserDB
{
    /// <summary>
    /// A user of the device (table Users of the user database). His Role (admin database) gives
    /// his rights, his Language the texts.
    /// </summary>
    [DbTable(Name = "Users")]
    public class User : PersistentObject, IUser
    {
        /// <summary>
        /// The logged-in user; Program sets user 1 at start-up.
        /// </summary>
        public static User ActiveUser { get; set; }

        /// <summary>
        /// All users that are not deleted.
        /// </summary>
        public static List<User> AllValid
        {
            get { return Globals.UserManager.GetWhere<User>("IsDeleted = 0"); }
        }

        /// <summary>
        /// The users shown in the user management: not deleted, and of a visible role.
        /// </summary>
        public static IEnumerable<User> AllVisible
        {
            get { return AllValid.Where(u => u.Role != null && u.Role.Visible); }
        }

        [DbColumn(Name = "id", IsPrimaryKey = true, IsGeneratedKey = true)]
        public long Id { get; set; }

        [DbColumn(Name = "username")]
        public string Username { get; set; }

        [DbColumn]
        public string password { get; set; }

        [DbReference(MyField = "languageId", ToField = "Id", DataManager = "admin")]
        public Language Language { get; set; }

        [DbReference(MyField = "roleId", ToField = "Id", DataManager = "admin")]
        public Role Role { get; set; }

        [DbColumn]
        public string Company { get; set; }
        [DbColumn]
        public string City { get; set; }
        [DbColumn]
        public string Zipcode { get; set; }

        [DbColumn]
        public string CloudUserName { get; set; }
        [DbColumn]
        public string CloudToken { get; set; }
        [DbColumn]
        public string cloudPassword { get; set; }
        /// <summary>
        /// Content type of the files this user creates in the cloud.
        /// </summary>
        [DbColumn]
        public string contentType { get; set; }

        [DbColumn]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// A user who may manage users counts as administrator.
        /// </summary>
        public bool IsAdmin
        {
            get { return Role != null && Role.AccessUserManagement; }
        }

        public override string ToString()
        {
            return Username;
        }
    }
}
