/*
 * Runs the iConstruct IFC export panel with a positional argument list built from the target path
 * and the ICP profile. A false result or any returned message is turned into a
 * PublishExportException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using IfcExportIntegration = iConstruct.Plugin.ModelIFCExport.Integration;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class IfcExportWrapper : IIfcExportWrapper
    {
        public void Export(IfcFileInfo ifcFileInfo, IfcConfigurationManifest configurationManifest)
        {
            var exportPanel = new IfcExportIntegration.iConstructModelIFCExportPanel();
            // Parsed on each call and passed last as the lowercase, hyphenated string that
            // Guid.ToString() produces.
            var exporterIdGuid = Guid.Parse("CAF5CE80-C8F6-485A-8FDC-F0E6CDF93824");
            // The arguments are positional, so their order must be kept; only the target path and
            // the profile path vary between calls.
            var exportArgs = new[]
            {
                "Bim Track IFC 2x3", // export format name
                ifcFileInfo.IfcFileFullPath, // Target path & filename
                "Project", // Project name
                "Author", // Author
                "Organization", // Organization
                "SiteName", // Site name
                "BuildingName", // Building name
                configurationManifest.IcpProfileFilePath, // ICP Profile path,
                exporterIdGuid.ToString()
            };

            var messages = new List<string>();

            // Executes the conversion and store messages, if any
            if (!exportPanel.ExecuteWithMessages(ref messages, exportArgs) || messages.Any())
            {
                // For example, messages "A" and "B" give the prefix, then A and B, each on its own
                // line; an empty list after a false result gives the prefix and a trailing line
                // break.
                var exceptionMessage = Properties.Resources.IfcExportWrapper_iConstructExportErrorPrefix + Environment.NewLine + string.Join(Environment.NewLine, messages);
                throw new PublishExportException(exceptionMessage);
            }
        }
    }
}
