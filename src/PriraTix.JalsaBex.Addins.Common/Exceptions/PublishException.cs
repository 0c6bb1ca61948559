/*
 * Exception type carrying a message and, where available, the inner exception that caused it.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class PublishException : Exception
  {
    public PublishException(string message, Exception innerException) : base(message, innerException)
    {
      
    }

    public PublishException(string message) : base(message)
    {
      
    }
  }
}
