/*
 * User settings stored through ApplicationSettingsBase and reached through one shared instance.
 * Each property reads and writes the indexer under its own name, so renaming a property changes
 * the stored key.
 */
using System.Configuration;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties
{
    /// <summary>
    /// The add-in's user settings, kept between sessions.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes can come from several threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ClashToIssueAlwaysCollapseNewFeatureBanner
        {
            get => (bool)this[nameof(ClashToIssueAlwaysCollapseNewFeatureBanner)];
            set => this[nameof(ClashToIssueAlwaysCollapseNewFeatureBanner)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowClashWindowWarning
        {
            get => (bool)this[nameof(ShowClashWindowWarning)];
            set => this[nameof(ShowClashWindowWarning)] = value;
        }

        /// <summary>
        /// The default string "Empty" is parsed as Size.Empty, which callers can detect with
        /// IsEmpty before using the size.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Empty")]
        public Size ClashToIssuesWindowSize
        {
            get => (Size)this[nameof(ClashToIssuesWindowSize)];
            set => this[nameof(ClashToIssuesWindowSize)] = value;
        }
    }
}
