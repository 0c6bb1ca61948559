namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

/// <summary>
/// A model of the host document that can be exported to IFC and published
/// </summary>
public class PublishIfcSourceModel
{
    /// <summary>
    /// Display name of the model
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The host's model object (e.g. the Revit document, a Navisworks model)
    /// </summary>
    public object Model { get; }

    /// <summary>
    /// Path of the model in the host's model tree; identifies the model in a scheduled publish job.
    /// Null when the host publishes its single active document.
    /// </summary>
    public string VirtualPath { get; }

    /// <summary>
    /// Model is never read by this class. The host casts it back to its own type.
    /// </summary>
    public PublishIfcSourceModel(string name, object model, string virtualPath = null)
    {
        Name = name;
        Model = model;
        VirtualPath = virtualPath;
    }
}
