namespace PriraTix.JalsaBex.Data.Exceptions
{
    [System.Serializable]
    public class HubLockedException : System.Exception
    {
        public HubLockedException() { }
        public HubLockedException(string message) : base(message) { }
        public HubLockedException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Called when the exception is deserialized; removing it breaks the [Serializable] round
        /// trip.
        /// </summary>
        protected HubLockedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
