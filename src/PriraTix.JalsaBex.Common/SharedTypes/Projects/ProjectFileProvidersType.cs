using System;

namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Enumeration that describes how the project uses file storages.
    /// </summary>
    [Flags]
    public enum ProjectFileProvidersType
    {
        /// <summary>
        /// Under [Flags], AvailableValues (3) equals None | FileManagement (1 | 2), so
        /// HasFlag(None) is true for it.
        /// </summary>
        None = 1,
        FileManagement = 2,
        AvailableValues = 3
    }
}
