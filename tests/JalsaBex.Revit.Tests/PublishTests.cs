/*
 * Runs the Revit publish steps against a Revit model and ReplacementWebApi. One test exports the
 * tower model to IFC through the registered exporter and uploads it as a new model. Another
 * uploads a small PDF together with the view instances of a sheet. A third checks that the export
 * throws IfcExporterException for unsupported options or a missing exporter service while the
 * model keeps its clash sphere. StartRevit resets the exporter service in the static registry and
 * registers the UIApplication in IocContainer on every call. Tower builds the model, including the
 * family instance the export must leave out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Project2DSheetInput = JalsaBex.Common.WebAPI.Models.Model.v2.Project2DSheetInput;
using JalsaBex.Tests.AddinsCommon;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using Unity;
using Xunit;

namespace JalsaBex.Revit.Tests;

/// <summary>
/// The publish's Revit steps and the uploads it then makes to the replacement Web API. The publish view models are WPF view models
/// and the sheet printer reads its settings through the WPF panel, which Mono cannot load: the tests go through the steps they call.
/// </summary>
[Collection("Add-in settings")]
public class PublishTests
{
    private static readonly ExternalServiceId IfcExporterService = ExternalServices.BuiltInExternalServices.IFCExporterService;

    /// <summary>Revit with the IFC exporter service, the add-in's exporter registered as JalsaBexApp does, and the model opened.</summary>
    private static UIApplication StartRevit(Document document, bool withIfcService = true)
    {
        // The registry is static and shared across tests, so any earlier service is removed first;
        // without this, the withIfcService: false case could still find an exporter.
        ExternalServiceRegistry.Services.Remove(IfcExporterService.Guid);
        if (withIfcService)
        {
            var service = new SingleServerService(Guid.NewGuid());
            // A new SingleServerService under the IFC exporter's service id, holding the add-in's
            // exporter as its server.
            ExternalServiceRegistry.Services[IfcExporterService.Guid] = service;
            service.AddServer(new IfcExporterWrapper());
        }

        var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) };
        // Code that resolves UIApplication from the container gets this instance; each call
        // registers again, so the latest application is the one resolved.
        IocContainer.Instance.RegisterInstance(uiApplication);
        return uiApplication;
    }

    /// <summary>A model with a wall, a 3D view and a clash sphere shown earlier.</summary>
    private static Document Tower(out View3D view, out Element wall, out FamilyInstance sphere)
    {
        var document = new Document { PathName = Path.Combine("models", "tower.rvt"), Title = "tower" };
        wall = document.Add(new Element { Name = "Wall", Category = new Category(BuiltInCategory.OST_Walls, "Walls") });
        view = document.Add(new View3D { Name = "Coordination" });
        var family = document.Add(new Family { Name = "Telrevex Konekt-Clash Point" });
        var symbol = document.Add(new FamilySymbol { Family = family });
        family.Symbols.Add(symbol);
        // This instance of the clash-point family is the clash sphere that the first test expects
        // to be absent from the IFC file and the last test expects to stay valid.
        sphere = document.Add(new FamilyInstance { Symbol = symbol, Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
        return document;
    }

    [Fact]
    public async Task The_exported_IFC_of_the_model_is_published_as_a_new_model_without_the_clash_spheres()
    {
        var document = Tower(out var view, out var wall, out var sphere);
        var uiApplication = StartRevit(document);
        // A unique temporary directory per run, deleted recursively in the finally block.
        var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        try
        {
            // Single requires the provider to find exactly one source model, the open tower
            // document.
            var sourceModel = new RevitIfcSourceModelsProvider().GetAllSourceModels().Single();
            // ChangeExtension gives "tower.ifcZIP" whether the source model's name is "tower" or
            // "tower.rvt", and the revision name is checked against that below.
            var ifc = new IfcFileInfo(sourceModel, directory, Path.ChangeExtension(sourceModel.Name, ".ifcZIP"));

            var warnings = IfcExportHelpers.ExportDocument(uiApplication, ifc.IfcExportDirectory, ifc.IfcFileName, IfcExportConfiguration.CreateDefaultConfiguration(), view.Id);
            using var api = await ReplacementWebApi.StartAsync();
            await api.SelectProjectAsync();
            // NewModel with no existing model ids creates a project model; its id is read back
            // from the result below.
            var uploaded = await new IfcUploader(api.Addin.Client, api.Contexts).UploadIfc(new PublishableIfc(ifc, new IfcUploadSettings(IfcUploadOption.NewModel, new List<int>(), null)));

            // The exported file is read as text so element UniqueIds can be searched in it: the
            // wall must be there and the sphere must not.
            var exported = File.ReadAllText(ifc.IfcFileFullPath);
            Assert.Empty(warnings);
            Assert.Contains(wall.UniqueId, exported);
            Assert.DoesNotContain(sphere.UniqueId, exported);
            var stored = await api.Addin.Client.GetProject3DModel(api.Contexts.CreateProjectApiContext(), uploaded.ProjectModelId.Value);
            Assert.Equal("tower", stored.Name);
            Assert.Equal("tower.ifcZIP", stored.Revisions.Single().Name);
            var ifcService = (SingleServerService)ExternalServiceRegistry.GetService(IfcExporterService);
            // After the export, the service's active server must equal its default server.
            Assert.Equal(ifcService.GetDefaultServerId(), ifcService.GetActiveServerId());
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public async Task A_printed_sheet_is_published_with_the_model_position_of_its_views()
    {
        var uiDocument = SheetTests.Model(out var document, out var sheet);
        // Places the plan at (2, 1) on the 3 ft by 2 ft sheet, the same layout SheetTests uses.
        SheetTests.PlacePlan(document, sheet, new XYZ(2, 1, 0));
        var pdf = Path.GetTempFileName();
        // The content is only a PDF header line; the upload takes the file as a stream.
        File.WriteAllText(pdf, "%PDF-1.4 A101");
        try
        {
            var instances = new SheetCoordinateConverter(uiDocument, sheet).GetSheetInstances();
            using var api = await ReplacementWebApi.StartAsync();
            await api.SelectProjectAsync();
            var context = api.Contexts.CreateProjectApiContext();

            using (var stream = File.OpenRead(pdf))
            {
                // The sheet is sent under its Revit UniqueId, which is how it is found in the
                // stored list below.
                await api.Addin.Client.UploadSheet2DAsync(context, new List<Project2DSheetInput> { new() { Name = "A101 - Plans", UniqueId = sheet.UniqueId, Instances = instances } }, stream);
            }

            var stored = (await api.Addin.Client.GetSheetsWithFileSetAssociations(context)).Single(s => s.UniqueId == sheet.UniqueId);
            Assert.Equal("A101 - Plans", stored.Name);
            // One upload must give exactly one revision.
            Assert.Single(await api.Addin.Client.GetSheetRevisions(stored.Id, context));
        }
        finally
        {
            File.Delete(pdf);
        }
    }

    [Fact]
    public void The_export_stops_before_touching_the_model_when_an_option_is_not_supported_or_the_exporter_is_missing()
    {
        var document = Tower(out var view, out _, out var sphere);
        // Each of these two configurations turns on a single option the export rejects.
        var storeGuids = IfcExportConfiguration.CreateDefaultConfiguration();
        storeGuids.StoreIFCGUID = true;
        var linkedFiles = IfcExportConfiguration.CreateDefaultConfiguration();
        linkedFiles.ExportLinkedFiles = true;

        // StartRevit is called again for each export, so every case starts from a freshly set
        // registry.
        Assert.Throws<IfcExporterException>(() => IfcExportHelpers.ExportDocument(StartRevit(document), Path.GetTempPath(), "tower.ifc", storeGuids, view.Id));
        Assert.Throws<IfcExporterException>(() => IfcExportHelpers.ExportDocument(StartRevit(document), Path.GetTempPath(), "tower.ifc", linkedFiles, view.Id));
        Assert.Throws<IfcExporterException>(() => IfcExportHelpers.ExportDocument(StartRevit(document, withIfcService: false), Path.GetTempPath(), "tower.ifc", IfcExportConfiguration.CreateDefaultConfiguration(), view.Id));
        // The sphere is still a valid object after all three failed exports, so none of them
        // removed it from the model.
        Assert.True(sphere.IsValidObject);
    }
}
