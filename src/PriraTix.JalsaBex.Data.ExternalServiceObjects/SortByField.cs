namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Field the issue list is sorted by; the name is sent to the Web API as the sort key.
    /// </summary>
    public enum SortByField
    {
        Number = 0,
        Priority = 1,
        Status = 2,
        Type = 3,
        Title = 4,
        CreationDate = 5,
        DueDate = 6,
        Zone = 7,
        Phase = 8,
        AssignedTo = 9,
        ArchiveDate = 10,
        LastChanged = 11,
        CustomAttribute = 12
    }
}
