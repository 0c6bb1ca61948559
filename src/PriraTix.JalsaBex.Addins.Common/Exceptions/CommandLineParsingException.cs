/*
 * Exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class CommandLineParsingException : Exception
  {
    public CommandLineParsingException(string message) : base(message) {}

    public CommandLineParsingException(string message, Exception innerException) : base(message, innerException) {}
  }
}
