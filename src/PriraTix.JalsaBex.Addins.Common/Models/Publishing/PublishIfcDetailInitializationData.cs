using System.Collections.ObjectModel;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

/// <summary>
/// Data shared by the publish master view model with each of its model mapping view models
/// </summary>
public class PublishIfcDetailInitializationData
{
    public PublishIfcSourceModel SourceModel { get; set; }

    /// <summary>
    /// Read-only wrappers around the master's collections, so changes made by the master reach
    /// every detail view model.
    /// </summary>
    public ReadOnlyObservableCollection<ProjectIssueDiscipline> ProjectDisciplines { get; set; }

    public ReadOnlyObservableCollection<Project3DModelSummaryExtended> Project3dModels { get; set; }

    public ReadOnlyObservableCollection<Project3DModelFolderSummary> Project3dModelFolders { get; set; }
}
