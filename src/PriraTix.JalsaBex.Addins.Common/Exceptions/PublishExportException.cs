/*
 * Exception type carrying a message and, optionally, an inner exception; it derives directly from
 * Exception, not from PublishException.
 */
using System;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class PublishExportException :  Exception
  {
    public PublishExportException(string message, Exception innerException) : base(message, innerException)
    {
      
    }

    public PublishExportException(string message) : base(message)
    {
      
    }
  }
}
