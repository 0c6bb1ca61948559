namespace PriraTix.JalsaBex.Data.Exceptions
{
    [System.Serializable]
    public class IssueNotFoundException : System.Exception
    {
        /// <summary>
        /// Parameterless form; the others add a message and an inner exception.
        /// </summary>
        public IssueNotFoundException() { }
        public IssueNotFoundException(string message) : base(message) { }
        public IssueNotFoundException(string message, System.Exception inner) : base(message, inner) { }
        protected IssueNotFoundException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
