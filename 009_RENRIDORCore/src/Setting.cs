using Telveren.Core.Data;

namespace RENRIDOR.Core
{
    /// <summary>
    /// One row of the user database's Settings table (see Config).
    /// </summary>
    [DbTable(Name = "Settings")]
    public class Setting : PersistentObject
    {
        [DbColumn(IsPrimaryKey = true)]
        public string Name { get; set; }

        [DbColumn]
        public string Value { get; set; }
    }
}
