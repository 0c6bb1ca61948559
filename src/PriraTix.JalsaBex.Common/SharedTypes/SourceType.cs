/*
 * Lists the source applications with display descriptions. Values count up from 0 in declaration
 * order, so inserting a member renumbers those after it. ToriiRevit shows the same text as Revit.
 */
using System.ComponentModel;

namespace PriraTix.JalsaBex.Common.SharedTypes
{
    /// <summary>
    /// The application an issue or a viewpoint comes from.
    /// </summary>
    public enum SourceType
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Revit")]
        Revit,
        [Description("Navisworks")]
        Navisworks,
        [Description("Navisworks selected elements")]
        NavisworksSelectedElements,
        [Description("AutoCAD")]
        AutoCAD,
        [Description("Revit")]
        ToriiRevit,
        [Description("CloudCI Specify")]
        CloudCISpecify
    }
}
