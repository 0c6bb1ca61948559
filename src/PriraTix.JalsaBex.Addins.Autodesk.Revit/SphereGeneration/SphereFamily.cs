using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.FamilyModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration;

/// <summary>
/// The clash point family of a document, and its instances.
/// </summary>
public class SphereFamily
{
    private readonly Document document;
    private readonly PointFamily pointFamily;

    public SphereFamily(Document document)
    {
        this.document = document;
        pointFamily = new PointFamily(document);
    }

    public FamilySymbol Symbol { get; private set; }

    /// <summary>
    /// Loads the family into the document if it is not there yet, and activates its type.
    /// </summary>
    public void Load()
    {
        pointFamily.Load();
        // Takes the family's first type. Family is expected to be set once pointFamily.Load has
        // run.
        Symbol = (FamilySymbol)document.GetElement(pointFamily.Family!.GetFamilySymbolIds().First());
        // A type must be active before instances of it can be placed.
        if (!Symbol.IsActive)
        {
            Symbol.Activate();
        }
    }

    /// <summary>
    /// Instances are matched by family name, not by id, so any family loaded under the same name
    /// counts too.
    /// </summary>
    public List<FamilyInstance> FindAllFamilyInstances() =>
        new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(instance => instance.Symbol?.Family?.Name == pointFamily.Family?.Name)
            .ToList();

    public ICollection<ElementId> FindAllInstances() => FindAllFamilyInstances().Select(instance => instance.Id).ToList();
}
