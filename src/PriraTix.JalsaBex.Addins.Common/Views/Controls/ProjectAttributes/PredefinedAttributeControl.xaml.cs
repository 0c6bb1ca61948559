/*
 * Code-behind for the predefined project-attribute control, whose layout is declared in XAML; the
 * constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.ProjectAttributes
{
    /// <summary>
    /// Interaction logic for PredefineAttributeControl.xaml
    /// </summary>
    public partial class PredefinedAttributeControl
    {
        public PredefinedAttributeControl()
        {
            InitializeComponent();
        }
    }
}
