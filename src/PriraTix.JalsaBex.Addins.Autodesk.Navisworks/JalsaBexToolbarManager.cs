using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

/// <summary>
/// Finds the add-in's ribbon panels once, at construction. Later calls act on those cached panels.
/// </summary>
public class JalsaBexToolbarManager
{
    private const string NAVISWORKS_MANAGE_RUNTIME_NAME = "navisworks manage";

    /// <summary>
    /// All toolbar buttons are prefixed with this constant. This way we prevent the plugin from interfering with the
    /// host application's toolbar items.
    /// </summary>
    private const string BIMO_TOOLBAR_PREFIX = "PriraTix.JalsaBexToolbar.BIMO.";

    /// <summary>
    /// BIM Track Add-in tab ID. Required for building custom Navisworks toolbar.
    /// </summary>
    private const string ID_JALSABEXTAB = BIMO_TOOLBAR_PREFIX + "ID_JALSABEX_TAB"; // This is JalsaBex Tab Name in Options file ;

    /// <summary>
    /// The id of the ribbon panel source for the login panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_LOGIN = "ID_JALSABEX_RIBBONPANELSOURCE_LOGIN_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the model panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_MODEL = "ID_JALSABEX_RIBBONPANELSOURCE_MODEL_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the clashes panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_CLASHES = "ID_JALSABEX_RIBBONPANELSOURCE_CLASHES_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the view panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_VIEW = "ID_JALSABEX_RIBBONPANELSOURCE_VIEW_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the manage panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_MANAGE = "ID_JALSABEX_RIBBONPANELSOURCE_MANAGE_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the selection panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_SELECTION = "ID_JALSABEX_RIBBONPANELSOURCE_SELECTION_RIBBONPANELSOURCE";

    /// <summary>
    /// The id of the ribbon panel source for the item data panel.
    /// </summary>
    private const string ID_RIBBONPANELSOURCE_GENERAL = "ID_JALSABEX_RIBBONPANELSOURCE_GENERAL_RIBBONPANELSOURCE"; // Used also as JalsaBex Tab Label GUID

    /// <summary>
    /// Contains the ribbon panels in the Navisworks ribbon bar.
    /// </summary>
    private readonly Dictionary<JalsaBexRibbonPanelType, RibbonPanel> panels;

    /// <summary>
    /// Constant value that indicates if the Navisworks version supports "Clash Detective API" namespace.
    /// </summary>
    private readonly bool isNavisworksManage;

    public JalsaBexToolbarManager()
    {
        this.panels = new Dictionary<JalsaBexRibbonPanelType, RibbonPanel>();
        this.isNavisworksManage = IsNavisworksManage();

        // The tab must already be on the ribbon, because a null tab makes the panel lookups throw.
        // A missing panel is stored as a null value, which the methods below tolerate.
        var jalsabexTab = GetRibbonTabById(ID_JALSABEXTAB);
        this.panels.Add(JalsaBexRibbonPanelType.Login, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_LOGIN));
        this.panels.Add(JalsaBexRibbonPanelType.Model, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_MODEL));
        // Outside Navisworks Manage there is no Clashes key at all. Methods that index the
        // dictionary directly throw KeyNotFoundException for it.
        if (this.isNavisworksManage)
        {
            this.panels.Add(JalsaBexRibbonPanelType.Clashes, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_CLASHES));
        }

        this.panels.Add(JalsaBexRibbonPanelType.View, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_VIEW));
        this.panels.Add(JalsaBexRibbonPanelType.General, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_GENERAL));
        this.panels.Add(JalsaBexRibbonPanelType.Manage, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_MANAGE));
        this.panels.Add(JalsaBexRibbonPanelType.Selection, GetRibbonPanelBySourceId(jalsabexTab, ID_RIBBONPANELSOURCE_SELECTION));
    }

    public void ToggleTabPanelVisibility(bool visible, JalsaBexRibbonPanelType panelType)
    {
        // Guards against the absent Clashes key. A present key holding a null panel is handled
        // below.
        if (!this.PanelExists(panelType))
        {
            return;
        }

        var panel = this.panels[panelType];

        // Refreshes only when the visibility actually changes.
        if (panel != null && panel.IsVisible != visible)
        {
            panel.IsVisible = visible;
            this.RefreshPanels();
        }
    }

    public void SetButtonCheckable(JalsaBexRibbonPanelType panelType, string buttonId, bool checkable)
    {
        // Callers pass the id without the prefix, so "Sync" is looked up as
        // "PriraTix.JalsaBexToolbar.BIMO.Sync". A missing panel, a missing item or an item that is
        // not a RibbonButton is ignored.
        if (this.panels[panelType]?.Source?.Items.FirstOrDefault(b => b.Id == BIMO_TOOLBAR_PREFIX + buttonId) is RibbonButton button)
        {
            button.IsCheckable = checkable;
        }
    }

    public void ToggleButtonChecked(JalsaBexRibbonPanelType panelType, string buttonId)
    {
        if (this.panels[panelType]?.Source?.Items.FirstOrDefault(b => b.Id == BIMO_TOOLBAR_PREFIX + buttonId) is RibbonButton button)
        {
            button.IsChecked = !button.IsChecked;
        }
    }

    public bool IsButtonChecked(JalsaBexRibbonPanelType panelType, string buttonId)
    {
        // False when the panel or the button cannot be found.
        return this.panels[panelType]?.Source?.Items.FirstOrDefault(b => b.Id == BIMO_TOOLBAR_PREFIX + buttonId) is RibbonButton button &&
               button.IsChecked;
    }

    /// <summary>
    /// Gets a tab in the Navisworks ribbon bar by it id.
    /// </summary>
    /// <param name="tabId">The tab ID to search for.</param>
    /// <returns>The tab or <code>Null</code> if no matching tab is found.</returns>
    private static RibbonTab GetRibbonTabById(string tabId)
    {
        foreach (var tab in ComponentManager.Ribbon.Tabs)
        {
            if (tab.Id == tabId)
            {
                return tab;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches a tab in the Navisworks ribbon bar for the panel with the specified panel ID.
    /// </summary>
    /// <param name="tab">The tab to search in.</param>
    /// <param name="panelSourceId">The panel ID to look for in the tab.</param>
    /// <returns>The found panel or <code>Null</code> if no panel with the specified panel ID
    /// can be found on the specified tab.</returns>
    private static RibbonPanel GetRibbonPanelBySourceId(RibbonTab tab, string panelSourceId)
    {
        foreach (var panel in tab.Panels)
        {
            // Assumes every panel on the tab has a Source.
            if (panel.Source.Id == panelSourceId)
            {
                return panel;
            }
        }

        return null;
    }

    private void RefreshPanels()
    {
        this.panels[JalsaBexRibbonPanelType.Selection]?.Source.ItemsView.Refresh();
        this.panels[JalsaBexRibbonPanelType.Manage]?.Source.ItemsView.Refresh();
        this.panels[JalsaBexRibbonPanelType.General]?.Source.ItemsView.Refresh();
        this.panels[JalsaBexRibbonPanelType.View]?.Source.ItemsView.Refresh();

        if (this.isNavisworksManage)
        {
            // Guarded because the Clashes key exists only under Manage, and the indexer would
            // throw otherwise.
            this.panels[JalsaBexRibbonPanelType.Clashes]?.Source.ItemsView.Refresh();
        }

        this.panels[JalsaBexRibbonPanelType.Model]?.Source.ItemsView.Refresh();
        this.panels[JalsaBexRibbonPanelType.Login]?.Source.ItemsView.Refresh();
    }

    private bool PanelExists(JalsaBexRibbonPanelType panelType)
    {
        // Same as ContainsKey. It is true even when the stored panel is null.
        return this.panels.Any(x => x.Key == panelType);
    }

    /// <summary>
    /// Only Navisworks Manage has the Clash detective API. This value is to check in which version of Navisworks is running.
    /// In case it is false, the Clash detective is not initialized on the toolbar.
    /// </summary>
    private static bool IsNavisworksManage()
    {
        // Substring match ignoring case, so any runtime name containing "Navisworks Manage"
        // counts.
        return Application.Version.Runtime.IndexOf(NAVISWORKS_MANAGE_RUNTIME_NAME, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
