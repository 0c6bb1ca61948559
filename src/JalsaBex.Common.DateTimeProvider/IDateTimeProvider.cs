/*
 * Supplies current local and UTC time through a replaceable interface.
 */
using System;

namespace JalsaBex.Common.DateTimeProvider
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }
    }
}
