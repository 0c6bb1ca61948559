using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

/// <summary>
/// A class containing static global values for referencing the Revit panel of the Revit add-in.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Keep this GUID unchanged; every reference to the panel depends on this exact value.
    /// </summary>
    public static readonly Guid DockablePanelGuid = new("{E4A668E9-3E2F-4FF9-A72F-E24732D4714B}");
}
