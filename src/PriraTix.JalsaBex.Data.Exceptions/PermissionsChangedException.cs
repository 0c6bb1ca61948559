namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Serializable like the other exceptions here; the protected constructor is used only when it
    /// is deserialized.
    /// </summary>
    [System.Serializable]
    public class PermissionsChangedException : System.Exception
    {
        public PermissionsChangedException() { }
        public PermissionsChangedException(string message) : base(message) { }
        public PermissionsChangedException(string message, System.Exception inner) : base(message, inner) { }
        protected PermissionsChangedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
