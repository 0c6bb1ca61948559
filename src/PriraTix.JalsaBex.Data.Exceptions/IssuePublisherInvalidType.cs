namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// An issue publisher was given an issue it cannot publish.
    /// </summary>
    [System.Serializable]
    public class IssuePublisherInvalidType : System.Exception
    {
        /// <summary>
        /// The only public constructor takes a message; there is no parameterless or
        /// inner-exception form.
        /// </summary>
        public IssuePublisherInvalidType(string message) : base(message) { }
        protected IssuePublisherInvalidType(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
