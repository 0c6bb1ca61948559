/*
 * Bundles what a clash export needs in one object: the clash statuses and properties to export,
 * the selected tests, the clash-to-issue context and settings, a model information provider and a
 * version. The three collections are observable, so adding or removing items raises change
 * notifications.
 */
using System.Collections.ObjectModel;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos
{
    internal class ClashServicePropertiesDto
    {
        public ObservableCollection<ClashStatusModel> ClashStatusToExport { get; set; }

        public ClashToIssueContext Context { get; set; }

        public IModelInformationProvider ModelInformationProvider { get; set; }

        public ObservableCollection<ClashTestModel> SelectedTests { get; set; }

        public Version Version { get; set; }

        public ObservableCollection<ClashPropertyModel> ClashPropertiesToExport { get; set; }

        public ClashToIssueSettingsDto ClashToIssueSettings { get; set; }
    }
}
