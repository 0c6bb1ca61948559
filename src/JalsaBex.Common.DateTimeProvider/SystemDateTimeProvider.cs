/*
 * Returns live system clock readings; each property access reads the clock anew.
 */
using System;

namespace JalsaBex.Common.DateTimeProvider
{
    public class SystemDateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.Now;

        public DateTime UtcNow => DateTime.UtcNow;
    }
}
