/*
 * Implements IIfcExportWrapper with an Export that always throws NotSupportedException, so every
 * export routed through it fails.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class IfcExportWrapperStub : IIfcExportWrapper
    {
        public void Export(IfcFileInfo ifcFileInfo, IfcConfigurationManifest configurationManifest)
        {
            throw new NotSupportedException();
        }
    }
}
