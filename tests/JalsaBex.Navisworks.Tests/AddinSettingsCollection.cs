using Xunit;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>Tests that start the Web API replacement write the add-in's appSettings: they run one at a time.</summary>
    [CollectionDefinition(Name)]
    public class AddinSettingsCollection
    {
        /// <summary>
        /// Every [Collection] that names this constant joins it, so renaming it only moves the
        /// name, not the grouping.
        /// </summary>
        public const string Name = "Add-in settings";
    }
}
