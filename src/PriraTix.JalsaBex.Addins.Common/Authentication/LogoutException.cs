/*
 * Exception for logout failures, carrying either a given message or a generic resource message
 * around the underlying cause.
 */
using System;

using PriraTix.JalsaBex.Addins.Common.Properties;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public class LogoutException : Exception
{
    public LogoutException(Exception innerException) :
        base(Resources.LogoutException_GenericMessage, innerException)
    { }

    public LogoutException(string message) : base(message)
    { }
}
