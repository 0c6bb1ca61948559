/*
 * Checks how IfcExportConfiguration fills Revit's IFCExportOptions. When it is limited to visible
 * elements of the current view, UpdateOptions copies the IFC version, filters on the given view
 * and takes the phase from the view's VIEW_PHASE parameter. The default configuration exports the
 * whole model. A JSON round trip through Newtonsoft keeps the phase id, the file format and the
 * property-set file name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Newtonsoft.Json;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using Xunit;

namespace JalsaBex.Revit.Tests;

public class IfcExportConfigurationTests
{
    [Fact]
    public void UpdateOptions_FiltersOnTheViewAndFallsBackToTheViewPhase()
    {
        var document = new Document();
        var phase = document.Add(new Phase { Name = "New Construction" });
        var view = document.Add(new View3D());
        // The view parameter is the only phase given; the configuration's own ActivePhaseId is
        // left at its default, so the view phase is the fallback.
        view.SetParameter(BuiltInParameter.VIEW_PHASE, phase.Id);
        var configuration = IfcExportConfiguration.CreateDefaultConfiguration();
        configuration.IFCVersion = IFCVersion.IFC4;
        configuration.VisibleElementsOfCurrentView = true;
        var options = new IFCExportOptions();

        configuration.UpdateOptions(options, view.Id, document);

        Assert.Equal(IFCVersion.IFC4, options.FileVersion);
        Assert.Equal(view.Id, options.FilterViewId);
        // The phase is passed as a string option keyed "ActivePhase" holding the element id's
        // number in decimal.
        Assert.Equal(phase.Id.Value.ToString(), options.Options["ActivePhase"]);
    }

    [Fact]
    public void UpdateOptions_ExportsTheWholeModelWhenNotLimitedToTheView()
    {
        var document = new Document();
        var view = document.Add(new View3D());
        var options = new IFCExportOptions();

        IfcExportConfiguration.CreateDefaultConfiguration().UpdateOptions(options, view.Id, document);

        // InvalidElementId means no view filter, even though a view id was passed to
        // UpdateOptions.
        Assert.Equal(ElementId.InvalidElementId, options.FilterViewId);
    }

    [Fact]
    public void Json_RoundTripKeepsThePhaseAndTheFormat()
    {
        var configuration = IfcExportConfiguration.CreateDefaultConfiguration();
        configuration.ActivePhaseId = new ElementId(4242);
        configuration.IFCFileType = IFCFileFormat.IfcZIP;
        configuration.ExportUserDefinedPsetsFileName = "psets.txt";

        // The ElementId has to survive serialization and come back equal by value, here 4242.
        var copy = JsonConvert.DeserializeObject<IfcExportConfiguration>(JsonConvert.SerializeObject(configuration));

        Assert.Equal(new ElementId(4242), copy.ActivePhaseId);
        Assert.Equal(IFCFileFormat.IfcZIP, copy.IFCFileType);
        Assert.Equal("psets.txt", copy.ExportUserDefinedPsetsFileName);
    }
}
