/*
 * An exception for a failed Web API call that carries the REST response and the API's errors by
 * key. The two-argument constructor passes an empty error map to the three-argument one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RestSharp;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  /// <summary>
  /// A Web API call failed; holds the response and the errors the API returned.
  /// </summary>
  [Serializable]
  public class ApiException : Exception
  {
    public ApiException(RestResponseBase response, string message) :
      this(response, message, new Dictionary<string, string[]>()) {}

    public ApiException(RestResponseBase response, string message, Dictionary<string, string[]> errors) :
      base(message)
    {
      Response = response;
      // A null map is replaced by an empty one, so Errors is never null after construction.
      Errors = errors ?? new Dictionary<string, string[]>();
    }

    protected ApiException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
      base(serializationInfo, streamingContext) { }

    /// <summary>
    /// Neither property is serialized, so after the protected constructor deserializes an instance,
    /// Response and Errors are both null.
    /// </summary>
    [field: NonSerialized]
    public RestResponseBase Response { get; }

    [field: NonSerialized]
    public Dictionary<string, string[]> Errors { get; }
  }
}
