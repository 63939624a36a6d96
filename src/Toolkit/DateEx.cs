using System;

namespace Toolkit
{
    public static class DateEx
    {
        /// <summary>The wall clock in milliseconds.</summary>
        public static long nowMS
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }
    }
}
