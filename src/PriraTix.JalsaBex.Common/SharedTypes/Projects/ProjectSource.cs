namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// The  source of a project.
    /// </summary>
    public enum ProjectSource
    {
        /// <summary>
        /// TelrevexKonekt is 0, so it is the value of an unassigned ProjectSource.
        /// </summary>
        TelrevexKonekt = 0,
        TelrevexProjectCenter = 1
    }
}
