namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    public enum SortByDirection
    {
        Descending = 0,
        Ascending = 1
    }
}
