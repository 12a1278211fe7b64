/*
 * Maps a row of HelpCategories to a node in a tree of help categories, with the parent loaded as a
 * reference and the children loaded on demand.
 */
using System.Collections.Generic;
using Telveren.Core.Data;
using System.Data.SqlTypes;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "HelpCategories")]
    public class HelpCategory : PersistentObject
    {
        [DbColumn(IsPrimaryKey = true, ReadOnly = true)]
        public long Id { get; set; }

        [DbColumn]
        public string Name { get; set; }

        [DbColumn]
        public string FallbackKey { get; set; }

        [DbColumn]
        public string DefaultPicture { get; set; }

        [DbColumn]
        public long Pos { get; set; }

        [DbReference(MyField = "parentId", ToField = "id")]
        public HelpCategory Parent { get; set; }

        /// <summary>
        /// AutoResolve is off, so the list stays empty until Children's getter calls
        /// ResolveRelations.
        /// </summary>
        [DbList(MyField = "id", ToField = "parentId", AutoResolve = false)]
        public List<HelpCategory> _Children { get; set; }

        public List<HelpCategory> Children
        {
            get
            {
                // Resolution is skipped for unsaved objects and once relations are resolved, so
                // Children can still return null.
                if (_Children == null && !Resolved && IsPersistent)
                    ResolveRelations();

                return _Children;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
