namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Marked serializable so that its message and inner exception survive serialization.
    /// </summary>
    [System.Serializable]
    public class HubNotAuthorizedException : System.Exception
    {
        public HubNotAuthorizedException() { }
        public HubNotAuthorizedException(string message) : base(message) { }
        public HubNotAuthorizedException(string message, System.Exception inner) : base(message, inner) { }
        protected HubNotAuthorizedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
