/*
 * Exception type derived from ApiException that carries the failed REST response, a message and,
 * optionally, a map of error messages keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RestSharp;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  [Serializable]
  public class ApiExpiredSubscriptionException : ApiException
  {
    public ApiExpiredSubscriptionException(RestResponseBase response, string message) :
      base(response, message) {}

    public ApiExpiredSubscriptionException(RestResponseBase response, string message, Dictionary<string, string[]> errors) :
      base(response, message, errors)
    { }

    /// <summary>
    /// Restores the exception from serialized data, as the Serializable attribute expects.
    /// </summary>
    protected ApiExpiredSubscriptionException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
      base(serializationInfo, streamingContext) { }
  }
}
