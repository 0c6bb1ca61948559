/*
 * Serializable exception type carrying a message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  [Serializable]
  public class ConnectivityFailureException : Exception
  {
    public ConnectivityFailureException(string message) : base(message) {}
    public ConnectivityFailureException(string message, Exception inner) : base(message, inner) {}

    /// <summary>
    /// Serialization constructor that lets the exception be rebuilt from stored data.
    /// </summary>
    protected ConnectivityFailureException(
      SerializationInfo serializationInfo, 
      StreamingContext streamingContext) : base(serializationInfo, streamingContext){}
  }
}
