namespace Telveren.Core.Data
{
    /// <summary>
    /// A named value passed with a statement instead of being written into its text.
    /// </summary>
    public class DbParameter
    {
        public DbParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }
}
