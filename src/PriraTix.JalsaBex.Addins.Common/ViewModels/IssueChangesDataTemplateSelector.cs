/*
 * Picks the row template for an IssueChangesViewModel. Comment and comment-create changes use the
 * single-property-column template, and every other type uses the old-and-new-value template, both
 * looked up as resources from the container. It returns null when the container is not a
 * FrameworkElement or the item is not that view model.
 */
using System.Windows;
using System.Windows.Controls;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
	public class IssueChangesDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var element = container as FrameworkElement;
			DataTemplate selectedTemplate = null;
			var val = item as IssueChangesViewModel;

			if (element != null && val != null)
			{
				if (val.ChangeType == ChangeType.Comment || val.ChangeType == ChangeType.CommentCreate)
				{
					selectedTemplate = element.FindResource("ChangesWithSinglePropertyColumnDataTemplate") as DataTemplate;

				}
				else
				{
					selectedTemplate = element.FindResource("ChangesWithOldAndNewValueDataTemplate") as DataTemplate;
				}
			}

			return selectedTemplate;
		}
	}
}
