/*
 * Loads every row of the ViewQuestionAnswers table once from the "admin" data manager and keeps it
 * in a static list. Ok, Error and NotAvailble each look up a fixed id in that list.
 */
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "ViewQuestionAnswers")]
    public class ViewQuestionAnswer : PersistentObject
    {
        /// <summary>
        /// These ids must equal the Id values of existing rows, because the static lookups below
        /// search All for them.
        /// </summary>
        public const int OkId = 1;
        public const int ErrorId = 2;
        public const int NotAvailbleId = 3;

        #region All
        private static List<ViewQuestionAnswer> _all = null;
        public static List<ViewQuestionAnswer> All
        {
            get
            {
                // The list is fetched only on first access and is not reset anywhere in this
                // class, so later table changes are not seen.
                if (_all == null)
                {
                    _all = DataManager.GetInstance("admin").GetAll<ViewQuestionAnswer>();
                }
                return _all;
            }
        }
        #endregion

        #region Ok
        public static ViewQuestionAnswer Ok
        {
            // First throws InvalidOperationException if no loaded row has Id 1; the same holds for
            // the other two lookups.
            get { return All.First(v => v.Id == OkId); }
        }
        #endregion

        #region Error
        public static ViewQuestionAnswer Error
        {
            get { return All.First(v => v.Id == ErrorId); }
        }
        #endregion

        #region NotAvailble
        public static ViewQuestionAnswer NotAvailble
        {
            get { return All.First(v => v.Id == NotAvailbleId); }
        }
        #endregion

        #region Id
        private long _Id;
        [DbColumn(IsPrimaryKey = true, ReadOnly = true, IsGeneratedKey = true)]
        public long Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        #endregion

        #region Name
        private string _Name;
        [DbColumn]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion

        #region IsGood
        private bool _IsGood;
        [DbColumn]
        public bool IsGood
        {
            get { return _IsGood; }
            set { _IsGood = value; }
        }
        #endregion

        #region IsOk
        public bool IsOk
        {
            // Only the Id is compared, so IsGood has no effect here; a row with Id 2 gives false
            // even if IsGood is true.
            get { return Id == OkId; }
        }
        #endregion
    }
}
