/*
 * An exception that carries only a message; the parameterless constructor leaves the message to
 * the base Exception default.
 */
using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    public class SameSiteOriginModeException : Exception
    {
        public SameSiteOriginModeException() { }

        public SameSiteOriginModeException(string message) : base(message) { }
    }
}
