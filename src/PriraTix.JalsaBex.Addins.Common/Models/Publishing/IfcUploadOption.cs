namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

public enum IfcUploadOption
{
    /// <summary>
    /// CreateModel is 0 and AddRevision is 1. The aliases below share these values.
    /// </summary>
    CreateModel,
    AddRevision,

    // Names the uploader, the scheduler and the Revit add-in use for the same two options
    NewModel = CreateModel,
    ExistingModel = AddRevision,
    NewRevision = AddRevision
}
