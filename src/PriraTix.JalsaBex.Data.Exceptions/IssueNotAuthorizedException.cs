namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Standard serializable exception; the protected constructor serves deserialization only.
    /// </summary>
    [System.Serializable]
    public class IssueNotAuthorizedException : System.Exception
    {
        public IssueNotAuthorizedException() { }
        public IssueNotAuthorizedException(string message) : base(message) { }
        public IssueNotAuthorizedException(string message, System.Exception inner) : base(message, inner) { }
        protected IssueNotAuthorizedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
