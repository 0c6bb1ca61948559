namespace PriraTix.JalsaBex.Data.Exceptions
{
    [System.Serializable]
    public class ImageTooBigException : System.Exception
    {
        public ImageTooBigException() { }
        public ImageTooBigException(string message) : base(message) { }
        public ImageTooBigException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Restores the message and inner exception from SerializationInfo during deserialization.
        /// </summary>
        protected ImageTooBigException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
