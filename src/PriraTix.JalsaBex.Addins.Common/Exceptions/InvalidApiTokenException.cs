/*
 * Exception type carrying a message and, optionally, the inner exception that caused it.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class InvalidApiTokenException : Exception
  {
    public InvalidApiTokenException(string message) : base(message) {}
    public InvalidApiTokenException(string message, Exception innerException) : base(message, innerException) {}
  }
}
