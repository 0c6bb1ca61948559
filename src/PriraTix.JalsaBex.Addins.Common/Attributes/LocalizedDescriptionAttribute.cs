/*
 * Supplies a description looked up at read time from the project's resource strings, using the
 * resource key given to the constructor.
 */
using PriraTix.JalsaBex.Addins.Common.Properties;
using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Common.Attributes;

public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
{
    private readonly string resourceName;

    public LocalizedDescriptionAttribute(string resourceName)
    {
        this.resourceName = resourceName;
    }

    public override string Description => Resources.ResourceManager.GetString(resourceName);
}
