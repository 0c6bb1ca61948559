/*
 * Declares the contract for IFC export configuration: override it from a bundle, revert to
 * built-ins, and load the file paths an export uses.
 */
using System;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public interface IIfcConfigurationService
    {
        DateTime? LastConfigurationTimestamp { get; }

        bool IsConfigurationOverriden();

        void OverrideConfiguration(IfcConfigurationFileOverride configOverride);

        void RevertToBuiltinConfiguration();

        IfcConfigurationManifest LoadConfiguration();
    }
}
