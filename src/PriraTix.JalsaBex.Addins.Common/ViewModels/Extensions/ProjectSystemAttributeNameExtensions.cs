/*
 * Looks up a display label for a project system attribute. A list is searched for the first entry
 * whose Type matches, and a sort field is first mapped to such a type. A single entry yields the
 * Name of its first translation. Each step returns null instead of throwing when the list, the
 * match, the mapped type or the translations are missing.
 */
using System.Collections.Generic;
using System.Linq;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JetBrains.Annotations;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Extensions
{
    public static class ProjectSystemAttributeNameExtensions
    {
        [CanBeNull]
        public static string GetLabel(this IList<ProjectSystemAttributeName> projectSystemAttributeNames, ProjectSystemAttributeType type)
        {
            if (projectSystemAttributeNames == null)
            {
                return null;
            }
            var attributeName = projectSystemAttributeNames.FirstOrDefault(a => a.Type == type);

            if (attributeName == null)
            {
                return null;
            }
            
            return attributeName.GetLabel();
        }

        [CanBeNull]
        public static string GetLabel(this IList<ProjectSystemAttributeName> projectSystemAttributeNames, SortByField field)
        {
            var columnType = field.ToProjectSystemAttributeType();
            if (columnType.HasValue)
            {
                return projectSystemAttributeNames.GetLabel(columnType.Value);
            }

            return null;
        }
        
        [CanBeNull]
        public static string GetLabel(this ProjectSystemAttributeName projectSystemAttributeName)
        {
            if (projectSystemAttributeName == null)
            {
                return null;
            }
            var translations = projectSystemAttributeName.Translations;

            // Only the first translation is used, with no choice of language, and an empty
            // translation list gives null.
            return translations?.FirstOrDefault()?.Name;
        }
    }
}
