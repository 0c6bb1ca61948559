namespace PriraTix.JalsaBex.Common.SharedTypes.Hubs
{
    /// <summary>
    /// Enumeration representing all possible role types for users in a hub.
    /// </summary>
    public enum HubRole
    {
        Guest = 0,
        /// <summary>
        /// Same value as HubProjectRole.Administrator.
        /// </summary>
        Admin = 255
    }
}
