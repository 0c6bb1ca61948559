/*
 * Runs the IFC export of one Navisworks model into a temporary folder and checks the written file,
 * then checks the error raised when no document is open. Both tests load the built-in
 * configuration through IConstructIfcConfigurationService. They pass it to IfcExportWrapper.Export
 * together with an IfcFileInfo that names the source model, the folder and the file.
 */
using System;
using System.IO;
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Publishing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using JalsaBex.Tests.AddinsCommon;
using Xunit;
using Application = Autodesk.Navisworks.Api.Application;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>
    /// The IFC export step of the publish (what NavisworksBatchPublisher hands to the host's UI thread for each model):
    /// the registered IIfcExportWrapper with the built-in iConstruct configuration of IIfcConfigurationService.
    /// The publisher itself calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks; its zip and upload run on Windows.
    /// </summary>
    public class IfcExportTests
    {
        [Fact]
        public void Export_WritesTheShownModelWithTheBuiltInProfile()
        {
            var document = NavisworksDocument.OpenNew();
            var architecture = document.AddModel("Tower-ARC.nwc", NavisworksDocument.Element("Wall"));
            // A second model is added with its root hidden; it is not the export's source, and its
            // element must not appear in the file.
            document.AddModel("Tower-MEP.nwc", NavisworksDocument.Element("Duct")).RootItem.IsHidden = true;
            // A new folder under the temp path for each run, deleted in the finally block even
            // when an assertion fails.
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var configuration = new IConstructIfcConfigurationService(new TestAddinReference());
            var ifc = new IfcFileInfo(new NavisworksPublishIfcSourceModel("Tower-ARC.nwc", architecture, "Tower-ARC.nwc"), directory, "Tower-ARC.ifc");
            try
            {
                new IfcExportWrapper().Export(ifc, configuration.LoadConfiguration());

                var lines = File.ReadAllLines(ifc.IfcFileFullPath);
                // The built-in profile writes the IFC2X3 schema.
                Assert.Contains("FILE_SCHEMA(('IFC2X3'));", lines);
                Assert.Contains(lines, l => l.Contains("'Wall'"));
                Assert.DoesNotContain(lines, l => l.Contains("'Duct'"));
                // The configuration used is the built-in one as loaded, not an override.
                Assert.False(configuration.IsConfigurationOverriden());
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void Export_WithoutADocument_FailsWithIConstructsMessages()
        {
            // Clearing the active document sets up the failure.
            Application.ActiveDocument = null;
            var configuration = new IConstructIfcConfigurationService(new TestAddinReference()).LoadConfiguration();
            // The source model is null, as there is no document to take it from.
            var ifc = new IfcFileInfo(null, Path.GetTempPath(), "Tower-ARC.ifc");

            var exception = Assert.Throws<PublishExportException>(() => new IfcExportWrapper().Export(ifc, configuration));

            // The message is two lines joined by Environment.NewLine: a fixed prefix, then the
            // cause.
            Assert.Equal(new[] { "iConstruct IFC export error: ", "No document is open." }, exception.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }
    }
}
