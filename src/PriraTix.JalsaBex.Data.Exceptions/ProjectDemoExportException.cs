/*
 * Declares an exception whose every constructor takes a message, with an optional inner exception
 * for the underlying cause.
 */
using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    public class ProjectDemoExportException : Exception
    {
        public ProjectDemoExportException(string message) : base(message)
        {
        }

        public ProjectDemoExportException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
