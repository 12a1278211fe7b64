using System;

namespace Telveren.Core.Data
{
    /// <summary>
    /// A failure of the data layer or of the database below it.
    /// </summary>
    public class TelverenDatabaseException : Exception
    {
        public TelverenDatabaseException(string message)
            : base(message)
        {
        }

        public TelverenDatabaseException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
