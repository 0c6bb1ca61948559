namespace PriraTix.JalsaBex.Common.Enums
{
    /// <summary>
    /// The application an issue or a viewpoint comes from (WCF contracts).
    /// </summary>
    public enum SourceType
    {
        Unknown = 0,
        Revit,
        Navisworks,
        NavisworksSelectedElements,
        AutoCAD,
        ToriiRevit,
        CloudCISpecify
    }
}
