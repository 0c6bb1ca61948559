namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Follows the standard exception pattern, including the protected constructor that the runtime
    /// calls when the exception is deserialized.
    /// </summary>
    [System.Serializable]
    public class SubscriptionPlanIssuesLimitReachedException : System.Exception
    {
        public SubscriptionPlanIssuesLimitReachedException() { }
        public SubscriptionPlanIssuesLimitReachedException(string message) : base(message) { }
        public SubscriptionPlanIssuesLimitReachedException(string message, System.Exception inner) : base(message, inner) { }
        protected SubscriptionPlanIssuesLimitReachedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
