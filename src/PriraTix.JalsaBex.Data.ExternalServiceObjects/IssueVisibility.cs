namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Visibility filter of the issue list; the values match the Web API's IssueVisibilityFilter.
    /// </summary>
    public enum IssueVisibility
    {
        Public = 0,
        Private = 1,
        All = 2
    }
}
