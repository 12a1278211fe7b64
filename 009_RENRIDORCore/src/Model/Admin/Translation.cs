/*
 * Maps one row of the Translations table to a static text's translation in one language,
 * identified by the language reference together with Shortname. The Revision, IsDeleted and
 * DontTranslate columns are held in nullable fields behind private column-mapped properties. Their
 * public properties turn a null value into a default.
 */
using Telveren.Core.Data;

namespace RENRIDOR.Core.Model.Admin
{
    /// <summary>
    /// This class represents a translation for a static text.
    /// </summary>
    [DbTable(Name = "Translations")]
    public class Translation : PersistentObject
    {
        private Language _Language;
        /// <summary>
        /// Language and Shortname are both marked as primary key, so a row is identified by the
        /// pair: one value per short name per language.
        /// </summary>
        [DbReference(MyField = "languageId", ToField = "id", IsPrimaryKey = true)]
        public Language Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        private string _Shortname;
        [DbColumn(IsPrimaryKey = true)]
        public string Shortname
        {
            get { return _Shortname; }
            set { _Shortname = value; }
        }

        private string _Value;
        [DbColumn()]
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #region Revision
        private long? _Revision;
        /// <summary>
        /// The column attribute sits on this private nullable property, so the stored value may be
        /// null, while the public Revision below never returns null.
        /// </summary>
        [DbColumn(Name = "Revision")]
        private long? _Revision_
        {
            get { return _Revision; }
            set { _Revision = value; }
        }
        public long Revision
        {
            get
            {
                // On first read a null revision is written back as 0, so after any read of
                // Revision the field is no longer null.
                if (_Revision == null)
                    _Revision = 0;
                return _Revision.Value;
            }
            set
            {
                _Revision = value;
            }
        }
        #endregion

        #region IsDeleted
        private bool? _IsDeleted;
        [DbColumn(Name = "IsDeleted")]
        private bool? _IsDeleted_
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }
        public bool IsDeleted
        {
            get
            {
                // A null flag becomes false and is stored, so an unset row counts as not deleted.
                if (_IsDeleted == null)
                    _IsDeleted = false;
                return _IsDeleted.Value;
            }
            set
            {
                _IsDeleted = value;
            }
        }
        #endregion

        #region DontTranslate
        private bool? _DontTranslate;
        [DbColumn(Name = "DontTranslate")]
        private bool? _DontTranslate_
        {
            get { return _DontTranslate; }
            set { _DontTranslate = value; }
        }
        public bool DontTranslate
        {
            get
            {
                // Same defaulting as IsDeleted: a null value is stored as false, so the text is
                // treated as translatable.
                if (_DontTranslate == null)
                    _DontTranslate = false;
                return _DontTranslate.Value;
            }
            set
            {
                _DontTranslate = value;
            }
        }
        #endregion
    }
}
