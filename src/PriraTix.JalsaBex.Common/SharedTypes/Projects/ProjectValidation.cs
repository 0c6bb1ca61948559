/*
 * Holds length limits for project names (100) and numbers (75) as compile-time constants.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Project validation restrictions.
    /// </summary>
    public static class ProjectValidation
    {
        public const int PROJECT_NAME_MAX_LENGTH = 100;

        public const int PROJECT_NUMBER_MAX_LENGTH = 75;
    }
}
