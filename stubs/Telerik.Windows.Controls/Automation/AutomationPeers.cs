// Stand-in for Telerik UI for WPF (commercial, not served): two automation peers that the hosts' start-up code names with typeof only.
using System.Windows;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>Exposes an item of an auto-complete box to UI automation as a list item.</summary>
    public class RadAutoCompleteBoxItemAutomationPeer : FrameworkElementAutomationPeer
    {
        public RadAutoCompleteBoxItemAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }
    }

    /// <summary>Exposes an expander group of a layout control to UI automation as a group.</summary>
    public class LayoutControlExpanderGroupAutomationPeer : FrameworkElementAutomationPeer
    {
        public LayoutControlExpanderGroupAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }
    }
}
