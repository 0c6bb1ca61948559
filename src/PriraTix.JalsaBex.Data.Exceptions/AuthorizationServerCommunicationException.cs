namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// The usual exception shape: three public constructors, plus the protected one that lets the
    /// exception be deserialized.
    /// </summary>
    [System.Serializable]
    public class AuthorizationServerCommunicationException : System.Exception
    {
        public AuthorizationServerCommunicationException() { }
        public AuthorizationServerCommunicationException(string message) : base(message) { }
        public AuthorizationServerCommunicationException(string message, System.Exception inner) : base(message, inner) { }
        protected AuthorizationServerCommunicationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
