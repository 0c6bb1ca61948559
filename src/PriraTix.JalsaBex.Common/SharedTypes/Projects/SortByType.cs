namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Sorting method list.
    /// </summary>
    public enum SortByType
    {
        /// <summary>
        /// Recent is 0, so it is the value of an unassigned SortByType.
        /// </summary>
        Recent = 0,
        Alphanumeric = 1
    }
}
