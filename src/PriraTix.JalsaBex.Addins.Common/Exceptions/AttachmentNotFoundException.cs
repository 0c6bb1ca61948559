/*
 * An exception with no message or data of its own, so the exception type alone tells the caller an
 * attachment was not found.
 */
using System;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  [Serializable]
  public class AttachmentNotFoundException : Exception
  {
    public AttachmentNotFoundException() {}

    protected AttachmentNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
      base(serializationInfo, streamingContext) { }
  }
}
