namespace Telveren.Core.Data
{
    /// <summary>
    /// An SQL column type: name, optional length and whether NULL is allowed.
    /// </summary>
    public class SqlType
    {
        public SqlType(string name, int? length, bool nullable)
        {
            Name = name;
            Length = length;
            Nullable = nullable;
        }

        public string Name { get; private set; }
        public int? Length { get; private set; }
        public bool Nullable { get; private set; }

        public override string ToString()
        {
            return Name + (Length.HasValue && Length.Value > 0 ? "(" + Length.Value + ")" : "") + (Nullable ? " NULL" : " NOT NULL");
        }
    }
}
