/*
 * Refresh failure that keeps the server's error text separate from the user-facing message.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public class RefreshTokenException : Exception
{
    public string ResponseErrorMessage { get; }

    public RefreshTokenException(string message, string responseErrorMessage) : base(message)
    {
        ResponseErrorMessage = responseErrorMessage;
    }
}
