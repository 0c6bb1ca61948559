namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Filter on whether an issue is linked to no model element.
    /// </summary>
    public enum UnlinkedIssue
    {
        All = 0,
        Yes = 1,
        No = 2
    }
}
