namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Enumeration representing project's migration status.
    /// </summary>
    public enum ProjectMigrationStatus
    {
        /// <summary>
        /// None is 0, the value of an unassigned migration status.
        /// </summary>
        None = 0,
        Migrating = 1,
        Failed = 2,
        Imported = 3,
    }
}
