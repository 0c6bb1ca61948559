using System.Collections.Generic;

using PriraTix.JalsaBex.Addins.Common.Models.Publishing;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

/// <summary>
/// Provides all publish source models that can be selected in the UI (e.g. collaboration publish window)
/// </summary>
public interface IPublishIfcSourceModelsProvider
{
    /// <summary>
    /// Gets all source models that can be published
    /// </summary>
    IReadOnlyCollection<PublishIfcSourceModel> GetAllSourceModels();
}
