/*
 * Maps rows of the ViewQuestions table to objects and serves them as cached, filtered lists. All
 * merges questions from the "admin" data manager with those of either the "app" data manager or,
 * when the static isUserDB flag is set, the "user" data manager. Visible drops soft-deleted rows,
 * and Standard, Advanced and Custom split the rest by ViewLevel 1, 2 and 3. Nullable backing
 * columns give ViewLevel a default of 0 and IsDeleted a default of false. The ITemplateable
 * members let a level-3 question be matched against, or copied into, another data manager; copying
 * clears the cache so the next All read reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Telveren.Core.Language;
using RENRIDOR.Core.Data.UserDB;

namespace RENRIDOR.Core.Model.UserDB
{
    [DbTable(Name = "ViewQuestions")]
    public class ViewQuestion : PersistentObject, ITemplateable
    {
        /// <summary>
        /// Cached result of All in app mode; null forces a reload on the next read.
        /// </summary>
        private static List<ViewQuestion> _all = null;
        /// <summary>
        /// String form of the app database the cache was filled from, compared on each read to
        /// detect a switch.
        /// </summary>
        private static String dbName = null;
        
        /// <summary>
        /// When true, All reads admin plus user questions and does not cache them; ViewTestMode
        /// sets it around a single read.
        /// </summary>
        public static Boolean isUserDB = false;
        
        /// <summary>
        /// Hides the base ClearCache and resets only this class's list, so the next All call
        /// reloads from the databases.
        /// </summary>
        public new static void ClearCache()
        {
            _all = null;
        }


        public static List<ViewQuestion> Standard
        {
            // Distinct runs after sorting, so the order by Name is kept; a question whose
            // ViewLevel column is null counts as 0 and lands in none of the three lists.
            get { return Visible.Where(key => key.ViewLevel == 1).OrderBy(p => p.Name).Distinct().ToList(); }
        }

        public static List<ViewQuestion> Advanced
        {
            get { return Visible.Where(key => key.ViewLevel == 2).OrderBy(p => p.Name).Distinct().ToList(); }
        }

        public static List<ViewQuestion> Custom
        {
            get
            {
                List<ViewQuestion> custom = Visible.Where(key => key.ViewLevel == 3).OrderBy(p => p.Name).Distinct().ToList();
                return custom;
            }
        }
        public static List<ViewQuestion> Visible
        {
            get { 
                List<ViewQuestion> visible = All.Where(v => !v.IsDeleted).ToList(); 
                return visible; }
        }

        public static List<ViewQuestion> All
        {
            get {
              DataManager appDB = DataManager.GetInstance("app");
              string newDBName = (appDB == null ? null : (appDB.Db == null ? null : appDB.Db.ToString()));

              // Reloads when nothing is cached, when the app database has changed since the last
              // fill, or in user mode, which is not cached.
              if (_all == null || dbName != newDBName || isUserDB)
              {
                _all = DataManager.GetInstance("admin").GetAll<ViewQuestion>();
                if (isUserDB)
                {
                  _all.AddRange(DataManager.GetInstance("user").GetAll<ViewQuestion>());
                  List<ViewQuestion> userAll = _all;
                  // The merged admin and user list is returned but the cache is set to null, so a
                  // later app-mode read starts fresh instead of reusing user rows.
                  _all = null;
                  return userAll;
                }
                else
                {
                  // Records which app database the cache now belongs to; user mode skips this, so
                  // a user-mode list is not marked as current.
                  dbName = newDBName; 
                  if (appDB != null)
                    _all.AddRange(DataManager.GetInstance("app").GetAll<ViewQuestion>());
                }
              }
              return _all; 
            }
        }

        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public Int64 Id { get; set; }

        [DbColumn()]
        public String Question { get; set; }

        [DbColumn(Name = "ViewLevel")]
        private Int64? _ViewLevel { get; set; }
        public Int64 ViewLevel
        {
            get
            {
                // A null column reads as 0, and the 0 is kept in the backing property from then
                // on.
                if (!_ViewLevel.HasValue)
                    _ViewLevel = 0;
                return _ViewLevel.Value;
            }
            set
            {
                _ViewLevel = value;
            }
        }

        [DbColumn(Name = "IsDeleted")]
        private Boolean? _IsDeleted { get; set; }
        public Boolean IsDeleted
        {
            get
            {
                if (!_IsDeleted.HasValue)
                    _IsDeleted = false;
                return _IsDeleted.Value;
            }
            set
            {
                _IsDeleted = value;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IsDeleted set, so Visible and the level
        /// lists filter it out.
        /// </summary>
        public override void Delete()
        {
            IsDeleted = true;
            Save();
        }
        public Boolean MayDelete
        {
          get
          {
            // Only level-3 questions, the ones Custom returns, may be deleted.
            return  ViewLevel == 3; 
          }
        }

        public override string ToString()
        {
            return Question;
        }

#region ITemplateable Members

        public string Name
        {
            get { return Question; }
            set { Question = value; }
        }

        public bool IsTemplate
        {
            get { return DataManager == UserManager; }
        }

        public bool Display
        {
            get 
            {  
              return !IsDeleted && ViewLevel == 3; 
            }
        }

        /// <summary>
        /// Casts other without a check, so passing a different ITemplateable type throws; two
        /// questions match when both text and level are equal.
        /// </summary>
        public bool IsEqual(ITemplateable other)
        {
            return ((ViewQuestion)other).Question == Question
              && ((ViewQuestion)other).ViewLevel == ViewLevel;
        }

        /// <summary>
        /// Only non-deleted level-3 rows of target are considered; returns the first match, or null
        /// when there is none.
        /// </summary>
        public ITemplateable GetEqual(DataManager target)
        {
            ViewQuestion result = null;
            foreach (ViewQuestion v in target.GetAll<ViewQuestion>().Where(v => v.Display))
            {
                if (this.IsEqual(v))
                {
                    result = v;
                    break;
                }
            }
            return result;
        }

        public ITemplateable CopyTo(DataManager target)
        {
            // The new row copies text and level only, so it starts with IsDeleted false; clearing
            // the cache makes the copy appear in the next All read.
            ViewQuestion result = target.Create<ViewQuestion>();
            result.Question = Question;
            result.ViewLevel = ViewLevel;
            result.Save();
            ClearCache();
            return result;
        }
#endregion
    }
}
