using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Common
{
    /// <summary>
    /// Validates that a list is set and holds at least one element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class ListCannotBeNullOrEmptyAttribute : ValidationAttribute
    {
        public ListCannotBeNullOrEmptyAttribute() : base("The list {0} cannot be null or empty.")
        {
        }

        public override bool IsValid(object value)
        {
            // Null is not IEnumerable, so it is invalid. A string is IEnumerable, so an empty
            // string fails and a non-empty one passes.
            return value is IEnumerable list && list.GetEnumerator().MoveNext();
        }
    }
}
