/*
 * Serializable exception type offering the standard constructors: none, a message, or a message
 * with an inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  [Serializable]
  public class NoProjectSelectedException : Exception
  {
    public NoProjectSelectedException() {}
    public NoProjectSelectedException(string message) : base(message) {}
    public NoProjectSelectedException(string message, Exception inner) : base(message, inner) {}

    /// <summary>
    /// Deserialization constructor used when the exception is restored from serialized data.
    /// </summary>
    protected NoProjectSelectedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }
}
