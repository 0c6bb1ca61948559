/*
 * Declares an exception that can be built only with a message.
 */
using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    public class ProjectDemoImportException : Exception
    {
        public ProjectDemoImportException(string message) : base(message)
        {
        }
    }
}
