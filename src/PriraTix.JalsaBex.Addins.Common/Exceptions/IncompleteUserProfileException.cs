using System;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  /// <summary>
  /// The user has signed in but has not completed the profile on the website yet.
  /// </summary>
  [Serializable]
  public class IncompleteUserProfileException : Exception
  {
    public IncompleteUserProfileException() {}

    protected IncompleteUserProfileException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
      base(serializationInfo, streamingContext) { }

    /// <summary>
    /// Set after construction. The serialization constructor does not restore it, so it is lost
    /// across serialization.
    /// </summary>
    public string CompleteProfileUrl { get; set; }
  }
}
