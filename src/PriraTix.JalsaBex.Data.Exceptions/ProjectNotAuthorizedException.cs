namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Keeps the three public constructors and the protected one needed for deserialization.
    /// </summary>
    [System.Serializable]
    public class ProjectNotAuthorizedException : System.Exception
    {
        public ProjectNotAuthorizedException() { }
        public ProjectNotAuthorizedException(string message) : base(message) { }
        public ProjectNotAuthorizedException(string message, System.Exception inner) : base(message, inner) { }
        protected ProjectNotAuthorizedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
