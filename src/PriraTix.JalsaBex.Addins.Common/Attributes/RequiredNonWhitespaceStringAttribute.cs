/*
 * Validation rule that accepts only strings with at least one non-whitespace character, so null,
 * non-string values, "" and "  " all fail.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Addins.Common.Properties;

namespace PriraTix.JalsaBex.Addins.Common.Attributes;

public class RequiredNonWhitespaceStringAttribute : ValidationAttribute
{
    public override bool IsValid(object value)
    {
        return value is string text && !string.IsNullOrWhiteSpace(text);
    }

    /// <summary>
    /// An explicit ErrorMessage wins; otherwise the shared resource text is returned and the field
    /// name is ignored.
    /// </summary>
    public override string FormatErrorMessage(string name)
    {
        if (!string.IsNullOrEmpty(ErrorMessage))
        {
            return ErrorMessage;
        }

        return Resources.FieldIsRequired;
    }
}
