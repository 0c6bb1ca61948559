namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Sign-in failed.
    /// </summary>
    [System.Serializable]
    public class LoginException : System.Exception
    {
        /// <summary>
        /// There is no parameterless constructor, so every sign-in failure carries a message.
        /// </summary>
        public LoginException(string message) : base(message) { }
        public LoginException(string message, System.Exception inner) : base(message, inner) { }
        protected LoginException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
