/*
 * Declares a serializable exception type with the standard constructor set, carrying only a
 * message and an optional inner exception.
 */
namespace PriraTix.JalsaBex.Data.Exceptions
{
    [System.Serializable]
    public class DemoHubAvailableCreationException : System.Exception
    {
        public DemoHubAvailableCreationException() { }
        public DemoHubAvailableCreationException(string message) : base(message) { }
        public DemoHubAvailableCreationException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds the exception from serialized data, pairing with the Serializable attribute.
        /// </summary>
        protected DemoHubAvailableCreationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
