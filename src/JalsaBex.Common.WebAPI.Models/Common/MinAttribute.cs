using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace JalsaBex.Common.WebAPI.Models.Common
{
    /// <summary>
    /// Validates that a numeric value is not lower than a minimum. A null value is valid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class MinAttribute : ValidationAttribute
    {
        public MinAttribute(double min) : base("The field {0} must be at least {1}.")
        {
            Min = min;
        }

        public double Min { get; }

        public override bool IsValid(object value)
        {
            // Null passes, so pair this with Required where a value is needed. A value that cannot
            // convert to double throws instead of failing.
            return value == null || Convert.ToDouble(value, CultureInfo.InvariantCulture) >= Min;
        }

        public override string FormatErrorMessage(string name)
        {
            // Min fills the {1} placeholder of the message.
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, Min);
        }
    }
}
