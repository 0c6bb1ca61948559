namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration;

/// <summary>
/// Read on every placement, so a change applies to later spheres only.
/// </summary>
public class SphereCreatorSettings
{
    /// <summary>
    /// Whether sphere positions are in shared coordinates (relative to the survey point) rather than in the model's internal coordinates.
    /// </summary>
    public bool UseSurveyPoint { get; set; }
}
