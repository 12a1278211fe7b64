using System;

namespace Telveren.Tools
{
    public static class DateTools
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long UnixTimestampMillis
        {
            get { return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds; }
        }
    }
}
