namespace JalsaBex.Common.WebAPI.Models.Model.v3.Enums.Project
{
    /// <summary>
    /// Include option for project sheets.
    /// </summary>
    public enum ProjectSheetAdditionalInclude
    {
        /// <summary>
        /// Will include the filesets linked to each sheet.
        /// </summary>
        FileSets,
    }
}
