namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

/// <summary>The panels of the JalsaBex ribbon tab (see JalsaBexRibbon.xaml).</summary>
public enum JalsaBexRibbonPanelType
{
    /// <summary>
    /// Ribbon panels revealed by CanExecuteCommand when one of their buttons becomes visible.
    /// </summary>
    Login,
    Model,
    Clashes,
    View,
    General,
    Manage,
    Selection
}
