/*
 * Declares the single export call, which writes the IFC file described by IfcFileInfo using the
 * files listed in a configuration manifest.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public interface IIfcExportWrapper
    {
        void Export(IfcFileInfo ifcFileInfo, IfcConfigurationManifest configurationManifest);
    }
}
