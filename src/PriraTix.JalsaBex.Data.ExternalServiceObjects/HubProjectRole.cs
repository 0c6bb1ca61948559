namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Role of the user in the selected project; the values match ProjectRole.
    /// </summary>
    public enum HubProjectRole
    {
        /// <summary>
        /// Administrator 255 equals HubRole.Admin; Write sits at 128.
        /// </summary>
        Read = 0,
        Write = 128,
        Administrator = 255
    }
}
