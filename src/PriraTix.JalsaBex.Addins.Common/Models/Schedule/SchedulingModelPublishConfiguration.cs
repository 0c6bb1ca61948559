namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// How a scheduled task publishes one source model; serialized in the task's general configuration.
/// </summary>
public class SchedulingModelPublishConfiguration
{
    /// <summary>
    /// Virtual path of the source model in the document; null in tasks migrated from the first schema.
    /// </summary>
    public string SourceModelPath { get; set; }

    public string TargetModelName { get; set; }

    /// <summary>
    /// True to add a revision to <see cref="Parent3DModelId"/>, false to create a new model.
    /// </summary>
    public bool AddAsRevision { get; set; }

    /// <summary>
    /// Read only when AddAsRevision is true.
    /// </summary>
    public int? Parent3DModelId { get; set; }

    /// <summary>
    /// Discipline and folder of the model created when AddAsRevision is false.
    /// </summary>
    public List<int> NewModelDisciplineIds { get; set; }

    public int? NewModelFolderId { get; set; }

    public int ViewId { get; set; }

    public string ViewUniqueId { get; set; }
}
