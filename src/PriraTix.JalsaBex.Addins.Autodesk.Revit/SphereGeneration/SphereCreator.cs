/*
 * Shows clash spheres as family instances in the active Revit document. Prepare must run first: it
 * loads the family in its own transaction and sets SphereFamily, whose Symbol every new sphere is
 * placed with. Each definition's key is looked up among the spheres already created, so a known
 * key moves its sphere instead of placing a second one. Complete refreshes the view so the changes
 * show.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration;

/// <summary>
/// Places clash point family instances in the active document: <see cref="Prepare"/> loads the family, then
/// <see cref="CreateOrUpdateSphere(ClashSphereDefinition, Transaction)"/> places or moves one sphere per definition.
/// </summary>
public class SphereCreator
{
    private const string CLASH_GUID_PARAMETER_NAME = "Telrevex Konekt Clash Guid";

    private readonly UIApplication uiApplication;
    private readonly SphereCreatorSettings settings;

    public SphereCreator(UIApplication uiApplication, SphereCreatorSettings settings)
    {
        this.uiApplication = uiApplication;
        this.settings = settings;
    }

    public Document TargetDocument => uiApplication.ActiveUIDocument.Document;

    public SphereFamily SphereFamily { get; private set; }

    public void Prepare()
    {
        SphereFamily = new SphereFamily(TargetDocument);
        using var transaction = new Transaction(TargetDocument, "Load the clash point family");
        transaction.Start();
        SphereFamily.Load();
        CommitTransaction(transaction);
    }

    public void Complete()
    {
        uiApplication.ActiveUIDocument.RefreshActiveView();
    }

    /// <summary>
    /// Uses one transaction per sphere; a caller placing many spheres can start a single
    /// transaction and use the overload below.
    /// </summary>
    public FamilyInstance CreateOrUpdateSphere(ClashSphereDefinition definition)
    {
        using var transaction = new Transaction(TargetDocument, "Show a clash sphere");
        transaction.Start();
        var sphere = CreateOrUpdateSphere(definition, transaction);
        CommitTransaction(transaction);
        return sphere;
    }

    /// <summary>
    /// Moves the sphere already shown for the definition's key, or places a new one, in the started transaction.
    /// </summary>
    public FamilyInstance CreateOrUpdateSphere(ClashSphereDefinition definition, Transaction transaction)
    {
        var location = RevitUtils.GetRevitXYZ(definition.Position);
        // No Revit point could be made from the position, so nothing is placed and null is
        // returned.
        if (location is null)
        {
            return null;
        }

        if (settings.UseSurveyPoint)
        {
            // Converts positions given in shared coordinates to the document's internal ones; the
            // point picker passes false for the other direction.
            location = RevitUtils.ConvertBaseCoordinate(TargetDocument, location, true);
        }

        var sphere = CreatedClashSpheres.Instance.FindByKey(definition.Key);
        // A sphere whose element was deleted is no longer valid, so a new one is placed instead.
        if (sphere is { IsValidObject: true })
        {
            ((LocationPoint)sphere.Location).Point = location;
            return sphere;
        }

        sphere = TargetDocument.Create.NewFamilyInstance(location, SphereFamily.Symbol, StructuralType.NonStructural);
        // The key is stored on the instance only if the family has this parameter.
        sphere.GetParameters(CLASH_GUID_PARAMETER_NAME).FirstOrDefault()?.Set(definition.Key);
        return sphere;
    }

    /// <summary>
    /// Commits only an open transaction, so it does nothing once the transaction was committed or
    /// rolled back.
    /// </summary>
    public static void CommitTransaction(Transaction transaction)
    {
        if (transaction.HasStarted() && !transaction.HasEnded())
        {
            transaction.Commit();
        }
    }
}
