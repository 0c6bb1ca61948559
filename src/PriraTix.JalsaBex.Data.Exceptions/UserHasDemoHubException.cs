/*
 * Declares a serializable exception with the standard constructors: bare, message, or message plus
 * inner cause.
 */
namespace PriraTix.JalsaBex.Data.Exceptions
{
    [System.Serializable]
    public class UserHasDemoHubException : System.Exception
    {
        public UserHasDemoHubException() { }
        public UserHasDemoHubException(string message) : base(message) { }
        public UserHasDemoHubException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Used when deserializing, restoring the state that base Exception saved.
        /// </summary>
        protected UserHasDemoHubException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
