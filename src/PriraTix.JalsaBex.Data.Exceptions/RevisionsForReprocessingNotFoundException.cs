/*
 * An exception with no state beyond an optional message, so callers can catch this failure apart
 * from other exceptions.
 */
using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    public class RevisionsForReprocessingNotFoundException : Exception
    {
        public RevisionsForReprocessingNotFoundException() { }

        public RevisionsForReprocessingNotFoundException(string message) : base(message) { }
    }
}
