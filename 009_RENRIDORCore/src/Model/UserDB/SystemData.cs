using System;
using System.Text.RegularExpressions;
using Telveren;
using Telveren.Core.Data;

namespace RENRIDOR.Core.Model.UserDB
{
    /// <summary>
    /// The device's system settings: the single row of the user database's SystemData table.
    /// </summary>
    [DbTable(Name = "SystemData")]
    public class SystemData : PersistentObject
    {
        static SystemData _Active;

        /// <summary>
        /// The row of the user database; created with the defaults if the table is empty.
        /// </summary>
        public static SystemData Active
        {
            get
            {
                if (_Active == null)
                {
                    DataManager manager = Globals.UserManager;
                    _Active = manager.GetEntityWhere<SystemData>("Id = 1");
                    if (_Active == null)
                    {
                        _Active = manager.Create<SystemData>();
                        _Active.Id = 1;
                        _Active.Save();
                    }
                }
                return _Active;
            }
            set { _Active = value; }
        }

        [DbColumn(IsPrimaryKey = true)]
        public long Id { get; set; }

        /// <summary>
        /// Where application databases are looked for: "FFSDISK", "SD-Karte" or "USB-Stick".
        /// </summary>
        [DbColumn]
        public string DBStandardFolder { get; set; } = "FFSDISK";

        /// <summary>
        /// The next automatic device id: any text that ends in digits, e.g. "A-0001".
        /// </summary>
        [DbColumn]
        public string AutoID { get; set; } = "0001";
        [DbColumn]
        public string AutoIDDefault { get; set; } = "0001";
        [DbColumn]
        public bool AutoIDEnable { get; set; }

        [DbColumn]
        public bool AllowPolarityChanges { get; set; } = true;
        [DbColumn]
        public bool ReRunTest { get; set; } = true;
        [DbColumn]
        public bool RepeatRPE { get; set; }
        [DbColumn]
        public bool ShortCircuitTest { get; set; } = true;
        [DbColumn]
        public bool ShowElectricityParts { get; set; }
        [DbColumn]
        public bool ShowDefaultSequences { get; set; } = true;
        [DbColumn]
        public bool ShowCustomerSequences { get; set; } = true;
        [DbColumn]
        public bool MA4HelpDefaultPicture { get; set; }
        [DbColumn]
        public int MA4RPEOffset { get; set; }

        [DbColumn]
        public bool ActiveBluetooth { get; set; }
        [DbColumn]
        public bool AutoBluetooth { get; set; }
        [DbColumn]
        public bool Beep { get; set; } = true;

        static readonly Regex AutoIdPattern = new Regex(@"^(.*?)(\d+)$");

        /// <summary>
        /// Checks the active AutoID (it must end in digits) and stores it; throws FormatException
        /// otherwise.
        /// </summary>
        public static void CalculateAutoID()
        {
            string id = Active.AutoID ?? "";
            if (!AutoIdPattern.IsMatch(id))
                throw new FormatException("Auto-ID hat kein gültiges Format: " + id);
            Active.Save();
        }

        /// <summary>
        /// Counts the number at the end of the active AutoID up by one, keeping its width, stores
        /// and returns it. Throws when the number would need another digit (no free id left).
        /// </summary>
        public static string CalculateNextAutoID()
        {
            Match match = AutoIdPattern.Match(Active.AutoID ?? "");
            if (!match.Success)
                throw new FormatException("Auto-ID hat kein gültiges Format: " + Active.AutoID);
            string digits = match.Groups[2].Value;
            string next = (decimal.Parse(digits) + 1).ToString().PadLeft(digits.Length, '0');
            if (next.Length > digits.Length)
                throw new OverflowException("Keine freie Auto-ID");
            Active.AutoID = match.Groups[1].Value + next;
            Active.Save();
            return Active.AutoID;
        }
    }
}
