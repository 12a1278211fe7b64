/*
 * Maps rows of the TestTypes table and keeps every row in a static list that is loaded once and
 * then shared. It also remembers, for each ruleset, which test type was chosen last, stored as an
 * Id string in config settings. GetLastTestType reads that setting through
 * GetTestTypeFromDatabase, which writes a default Id when the setting is missing, and
 * SetLastTestType writes it back. GetAllDependingOnNorm and GetLastTestType rename objects in
 * place rather than copies, so the names shown depend on which ruleset was handled before.
 */
using System;
using System.Collections.Generic;
using Telveren.Core.Data;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using System.Linq;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "TestTypes")]
    public class TestType : PersistentObject
    {
        #region Properties

        [DbColumn(IsPrimaryKey = true)]
        public long Id { get; set; }

        [DbColumn()]
        public string Name { get; set; }

        public static List<TestType> All
        {
            get
            {
                // Loaded lazily on the first read and reused afterwards; nothing in this class
                // reloads it, so rows added to the database later do not appear here.
                if (_all == null)
                {
                    _all = Telveren.Globals.DataManager.GetAll<TestType>();
                }
                return _all;
            }
        }

        public long BitMask
        {
            get
            {
                // Ids 1 to 4 each get their own bit (for example Id 3 gives 0x04), so masks of
                // several types can be OR-ed together; any other Id gives 0.
                if (this.Id == 1)
                {
                    return 0x01;
                }
                if (this.Id == 2)
                {
                    return 0x02;
                }
                if (this.Id == 3)
                {
                    return 0x04;
                }
                if (this.Id == 4)
                {
                    return 0x08;
                }
                return 0;
            }
        }

        #endregion

        #region DefaultLastTestType

        /// <summary>
        /// Looks up the Id stored under the setting name; when there is none, it saves
        /// defaultNumber there first, so later reads find it. For example, with a missing
        /// "Last_VDE_0702_TestType" and default 1, the setting becomes "1" and Get("1") is
        /// returned.
        /// </summary>
        private static TestType GetTestTypeFromDatabase(String name, int defaultNumber)
        {
            // Fetched before the try so that a failing config read or lookup still returns this
            // default, after the exception is logged.
            TestType defaultTestType = Telveren.Globals.DataManager.Get<TestType>(defaultNumber);
            try
            {
                String settingValue = Config.GetSettingsValue(name);
                if (settingValue == null)
                {
                    settingValue = defaultNumber.ToString();
                    Config.SetSetting(name, settingValue);
                }
                defaultTestType = Telveren.Globals.DataManager.Get<TestType>(settingValue);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return defaultTestType;
        }

        public static void SetLastTestType(RuleSet ruleset, TestType testType)
        {
            try
            {
                // Only the first flag that is set, in this order, decides the key; a null ruleset
                // or one with no matching flag writes nothing. A null testType throws inside the
                // try and is only logged.
                if (ruleset != null)
                {
                    if (ruleset.IsVDE_0701)
                    {
                        Config.SetSetting("Last_VDE_0701_TestType", testType.Id.ToString());
                    }
                    else if (ruleset.IsVDE_0702)
                    {
                        Config.SetSetting("Last_VDE_0702_TestType", testType.Id.ToString());
                    }
                    else if (ruleset.IsVDE_0701_0702)
                    {
                        // This key has no underscore before "TestType"; it has to stay identical
                        // to the key read in GetLastTestType.
                        Config.SetSetting("Last_VDE_0701_0702TestType", testType.Id.ToString());
                    }
                    else if(ruleset.IsVDE_0751)
                    {
                        Config.SetSetting("Last_VDE_0751_TestType", testType.Id.ToString());
                    }
                    else if (ruleset.IsVDE_0544)
                    {
                        Config.SetSetting("Last_VDE_0544_TestType", testType.Id.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static TestType GetLastTestType(RuleSet ruleset)
        {
            // Id 1 is the result for a null ruleset or one whose flags match none of the branches.
            TestType lastTestType = Telveren.Globals.DataManager.Get<TestType>(1);

            if (ruleset != null)
            {
                if (ruleset.IsVDE_0701)
                {
                    // Unlike the other rulesets, VDE 0701 falls back to Id 2 when nothing has been
                    // saved.
                    lastTestType = TestType.GetTestTypeFromDatabase("Last_VDE_0701_TestType", 2);
                }
                else if (ruleset.IsVDE_0702)
                {
                    lastTestType = TestType.GetTestTypeFromDatabase("Last_VDE_0702_TestType", 1);
                }
                else if (ruleset.IsVDE_0701_0702)
                {
                    lastTestType = TestType.GetTestTypeFromDatabase("Last_VDE_0701_0702TestType", 1);
                }
                else if (ruleset.IsVDE_0751)
                {
                    lastTestType = TestType.GetTestTypeFromDatabase("Last_VDE_0751_TestType", 1);

                    // Strips the bracketed norm from the displayed name, for example
                    // "Wiederholungsprüfung (VDE 0702)" becomes "Wiederholungsprüfung".
                    lastTestType.Name = removeNorm(lastTestType.Name);
                }

                else if (ruleset.IsVDE_0544)
                {
                    lastTestType = TestType.GetTestTypeFromDatabase("Last_VDE_0544_TestType", 1);
                    lastTestType.Name = removeNorm(lastTestType.Name);
                }
              
                else lastTestType = Telveren.Globals.DataManager.Get<TestType>(1);
        }
        return lastTestType;
        }

        /// <summary>
        /// A name without '(' comes back unchanged. Otherwise it is split on '(' and spaces and
        /// only the first piece is kept, so "Eingangsprüfung (VDE 0702)" gives "Eingangsprüfung",
        /// but a name with several words before the bracket keeps only its first word. A null name
        /// throws.
        /// </summary>
        private static string removeNorm(string name)
        {
            string newRulesetName = name;
            if (name.Contains('('))
            {
                char[] delimiterChars = { '(', ' ' };
                string[] words = name.Split(delimiterChars);
                newRulesetName = words[0];

            }
            return newRulesetName;
        }

        /// <summary>
        /// Always returns the shared All list itself, not a copy. For the 0701/0702 rulesets it
        /// adds the matching norm to each name, for other rulesets it strips any norm, and for a
        /// null ruleset it leaves the names as they are.
        /// </summary>
        public static List<TestType> GetAllDependingOnNorm(RuleSet ruleset)
        {
            List<TestType> resultList = new List<TestType>();
            if (ruleset != null)
            {
                if(ruleset.IsVDE_0701_0702||ruleset.IsVDE_0701||ruleset.IsVDE_0702)
                {
                resultList = TestType.All;
                TestType testType;
                foreach (var item in resultList)
                {
                    testType = item;
                    // Contains also matches a name that already carries a suffix, so repeated
                    // calls replace the whole name instead of appending the norm twice.
                    if (testType.Name.Contains("Wiederholungsprüfung")) testType.Name = "Wiederholungsprüfung" + " " + "(VDE 0702)";
                    if (testType.Name.Contains("Eingangsprüfung")) testType.Name = "Eingangsprüfung" + " " + "(VDE 0702)";
                    if (testType.Name.Contains("Änderungsprüfung")) testType.Name = "Änderungsprüfung" + " " + "(VDE 0701)";
                    if (testType.Name.Contains("Instandsetzungsprüfung")) testType.Name = "Instandsetzungsprüfung" + " " + "(VDE 0701)";
                }
                }
                else
                {
                    resultList = TestType.All;
                    TestType testType;
                    foreach (var item in resultList)
                    {
                        testType = item;
                        testType.Name =  removeNorm(testType.Name); ;
                    }
                }
                }
                else
                {
                    resultList = TestType.All;
                }
                return resultList;
            }
        #endregion

        public override string ToString()
        {
            // The current Name, which may have been renamed above, is the key passed to the
            // translator.
            return Translator._(this.Name);
        }

        /// <summary>
        /// Stays null until All is first read.
        /// </summary>
        private static List<TestType> _all = null;
    }
}
