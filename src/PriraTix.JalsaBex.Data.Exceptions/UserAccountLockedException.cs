namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Serializable exception; the protected constructor rebuilds it from SerializationInfo.
    /// </summary>
    [System.Serializable]
    public class UserAccountLockedException : System.Exception
    {
        public UserAccountLockedException() { }
        public UserAccountLockedException(string message) : base(message) { }
        public UserAccountLockedException(string message, System.Exception inner) : base(message, inner) { }
        protected UserAccountLockedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
