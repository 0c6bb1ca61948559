/*
 * Picks the WPF data template for a clash result group. It looks the template up as a resource
 * from the container element. An item whose exact type is ClashResultGroupInvalidModel gets the
 * invalid template, and any other ClashResultGroupModel gets the oversized one.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ClashGroupImageDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            DataTemplate result = null;

            if (element != null)
            {
                var clashResult = item as ClashResultGroupModel;

                if (clashResult != null)
                {
                    // The exact type is compared, so a subclass of ClashResultGroupInvalidModel
                    // gets the oversized template. A container that is not a FrameworkElement, or
                    // an item of another type, leaves the result null.
                    if (clashResult.GetType() == typeof(ClashResultGroupInvalidModel))
                    {
                        result = element.FindResource("InvalidClashResultGroupDataTemplate") as DataTemplate;
                    }
                    else
                    {
                        result = element.FindResource("OversizedClashResultGroupDataTemplate") as DataTemplate;
                    }
                }
            }

            return result;
        }
    }
}
