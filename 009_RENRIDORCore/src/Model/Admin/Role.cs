/*
 * Persisted user role with a numeric level and permission flags loaded from the Roles table.
 * Static members hold a process-wide challenge key shared by every Role. GenerateKey replaces the
 * key with a random number below 10000 and makes the user wait so that keys are at least 30
 * seconds apart. KeyControl compares an entered activation code with a 13-bit value derived from
 * the current key and a user level. DebugKey returns that same expected value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Util;
using Telveren.Core.Threading;
using System.Threading;
using System.Security.Cryptography;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "Roles")]
    public class Role : PersistentObject
    {
        #region query functions

        public static List<Role> All
        {
            get
            {
                return Globals.DataManager.GetAll<Role>();
            }
        }

        public static List<Role> AllVisible
        {
            get
            {
                // Filters in SQL on the Visible column; the list is queried fresh on each access.
                return Globals.DataManager.GetWhere<Role>("Visible = 1");
            }
        }

        #endregion

        #region code generating/checking

        static Role()
        {
            Random = new System.Random();
            CurrentKey = null;
            Paperweight = null;
        }

        public static System.Random Random { get; set; }
        public static long? CurrentKey { get; set; }
        /// <summary>
        /// Runs from the moment a key is issued and measures how long ago the last key was
        /// generated. It stays null until the first GenerateKey call.
        /// </summary>
        public static System.Diagnostics.Stopwatch Paperweight { get; set; }

        /// <summary>
        /// Although it is an instance method, it only touches static state, so calling it on any
        /// Role replaces the key for all of them.
        /// </summary>
        public void GenerateKey()
        {

            long remaining = 0;

            if (Paperweight == null)
            {
                Paperweight = new System.Diagnostics.Stopwatch();
            }
            else
            {
                // If less than 30000 ms have passed since the previous key, the rest must be
                // waited out. For example, after 12000 ms the wait is 18000 ms, and after 40000 ms
                // it is 0.
                remaining = Math.Max(30000 - Paperweight.ElapsedMilliseconds, 0);

                Paperweight.Stop();
                Paperweight.Reset();
            }

            // Reguläres Erzeugen einer neuen Kennziffer

            Globals.ShowWait(Globals.Translator._("Erzeuge neue Kennziffer..."));
            EventWaitHandle handle = new ManualResetEvent(false);
            // The event is never signalled, so WaitOne simply blocks for the computed time while
            // the wait dialog is shown. A value of 0 returns at once.
            handle.WaitOne((int)remaining);
            Globals.CloseWait();

            Role.CurrentKey = NextKey(10000);

            // Started only after the new key is set, so the 30-second spacing counts from when the
            // key became available.
            Paperweight.Start();
        }

        /// <summary>
        /// Returns a uniformly distributed number from 0 to maxExclusive minus 1, using a
        /// cryptographic random source. Draws at or above limit are rejected so that every
        /// remainder is equally likely.
        /// </summary>
        private static long NextKey(uint maxExclusive)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[4];
            // For 10000, uint.MaxValue % 10000 is 7295, so limit is 4294960000. This is an exact
            // multiple of 10000, and only values below it are accepted.
            uint limit = uint.MaxValue - (uint.MaxValue % maxExclusive);
            uint value;
            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (long)(value % maxExclusive);
        }

        /// <summary>
        /// Returns false when no key has been generated yet. Otherwise it applies the same formula
        /// as DebugKey, so the two must stay identical.
        /// </summary>
        public static bool KeyControl(uint activationKey, long userLevel)
        {
            bool ok = false;

            if (CurrentKey != null)
            {
                // esp. uint!!!
                uint ck = (uint)CurrentKey.Value;

                // The final mask 8191 keeps the low 13 bits, so a valid activation code lies
                // between 0 and 8191. With CurrentKey 0, the shifts all yield 0 and the expected
                // code is userLevel & 8191; for level 5 that is 5.
                ok = activationKey == (uint)((((((ck << 8) ^ ck ^ (ck >> 8)) << 8) | (((ck ^ ck << 8 ^ ck >> 8) & 0xffff) >> 8)) ^ userLevel) & 8191);
            }

            return ok;
        }

        /// <summary>
        /// Returns the code that KeyControl would accept for this level, or 0 when no key exists. A
        /// returned 0 can also be a genuine code.
        /// </summary>
        public static uint DebugKey(long userLevel)
        {
            uint key = 0;

            if (CurrentKey != null)
            {
                uint ck = (uint)CurrentKey.Value;

                key = (uint)((((((ck << 8) ^ ck ^ (ck >> 8)) << 8) | (((ck ^ ck << 8 ^ ck >> 8) & 0xffff) >> 8)) ^ userLevel) & 8191);
            }

            return key;
        }

        #endregion

        private long id;
        [DbColumn(IsPrimaryKey=true, ReadOnly=true)]
        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        private long userLevel;
        [DbColumn]
        public long UserLevel
        {
            get { return userLevel; }
            set { userLevel = value; }
        }

        private string name;
        [DbColumn]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool visible = false;
        [DbColumn]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        private bool mayDelete = false;
        [DbColumn]
        public bool MayDelete
        {
            get { return mayDelete; }
            set { mayDelete = value; }
        }


        private bool accessThresholdSettings = false;
        [DbColumn]
        public bool AccessThresholdSettings
        {
            get { return accessThresholdSettings; }
            set { accessThresholdSettings = value; }
        }

        private bool accessExpertSettings = false;
        [DbColumn]
        public bool AccessExpertSettings
        {
            get { return accessExpertSettings; }
            set { accessExpertSettings = value; }
        }

        private bool accessUserManagement = false;
        [DbColumn]
        public bool AccessUserManagement
        {
            get { return accessUserManagement; }
            set { accessUserManagement = value; }
        }

        private bool lastManStanding = false;
        [DbColumn]
        public bool LastManStanding
        {
            get { return lastManStanding; }
            set { lastManStanding = value; }
        }

        private bool requireFax = false;
        [DbColumn]
        public bool RequireFax
        {
            get { return requireFax; }
            set { requireFax = value; }
        }

        private bool resetUsers = false;
        [DbColumn]
        public bool ResetUsers
        {
            get { return resetUsers; }
            set { resetUsers = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
