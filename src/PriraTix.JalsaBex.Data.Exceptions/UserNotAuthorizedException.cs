namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Standard exception; keep the protected constructor so deserialization still works.
    /// </summary>
    [System.Serializable]
    public class UserNotAuthorizedException : System.Exception
    {
        public UserNotAuthorizedException() { }
        public UserNotAuthorizedException(string message) : base(message) { }
        public UserNotAuthorizedException(string message, System.Exception inner) : base(message, inner) { }
        protected UserNotAuthorizedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
