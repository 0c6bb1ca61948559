/*
 * Declares an exception raised either bare or with a message; it has no inner-exception
 * constructor.
 */
using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    public class ProjectDemoExportInProgressException : Exception
    {
        public ProjectDemoExportInProgressException()
        {
        }
        public ProjectDemoExportInProgressException(string message) : base(message)
        {
        }
    }
}
