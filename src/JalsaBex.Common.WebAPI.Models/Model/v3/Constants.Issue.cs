namespace JalsaBex.Common.WebAPI.Models.Model.v3
{
    /// <summary>
    /// Model Constants.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// Constants Issues.
        /// </summary>
        public static class Issues
        {
            /// <summary>
            /// For elasticsearch.
            /// </summary>
            public static class HighlightableAttributes
            {
                /// <summary>
                /// Number attribute to search in elasticsearch query string.
                /// </summary>
                public const string Number = "Number";

                /// <summary>
                /// Title attribute to search in elasticsearch query string.
                /// </summary>
                public const string Title = "Title";

                /// <summary>
                /// Description attribute to search in elasticsearch query string.
                /// </summary>
                public const string Description = "Description";

                /// <summary>
                /// Comments attribute to search in elasticsearch query string.
                /// </summary>
                public const string Comments = "Comments";

                /// <summary>
                /// Attachments attribute to search in elasticsearch query string.
                /// </summary>
                public const string Attachments = "Attachments";
            }
        }
    }
}
