using System;
using System.ComponentModel;
using System.Resources;

namespace PriraTix.JalsaBex.Common.SharedTypes.DescriptionAttributes
{
    /// <summary>
    /// Description attribute whose text is read from a resource class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly ResourceManager resourceManager;
        private readonly string resourceKey;

        /// <summary>
        /// Creates the attribute from a resource key and the resource class that holds it.
        /// </summary>
        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            this.resourceKey = resourceKey;
            // Reads the resources named after resourceType from that type's assembly.
            resourceManager = new ResourceManager(resourceType);
        }

        /// <inheritdoc />
        public override string Description => resourceManager.GetString(resourceKey) ?? resourceKey;
    }
}
