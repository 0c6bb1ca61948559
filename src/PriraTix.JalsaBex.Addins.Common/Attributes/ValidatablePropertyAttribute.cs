/*
 * Data-free marker attribute that can be placed only on properties.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ValidatablePropertyAttribute : Attribute
{
    public ValidatablePropertyAttribute()
    {
    }
}
