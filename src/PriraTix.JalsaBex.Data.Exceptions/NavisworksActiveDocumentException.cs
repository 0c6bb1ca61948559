namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Navisworks has no active document where the operation needs one.
    /// </summary>
    [System.Serializable]
    public class NavisworksActiveDocumentException : System.Exception
    {
        /// <summary>
        /// Message only: no parameterless constructor and no inner exception.
        /// </summary>
        public NavisworksActiveDocumentException(string message) : base(message) { }
        protected NavisworksActiveDocumentException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
