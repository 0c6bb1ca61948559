/*
 * Holds one change-set's changes together with its change type and the header text for the details
 * grid; IssueChangesDataTemplateSelector reads the change type to choose the row template.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Common.Properties;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
	public class IssueChangesViewModel : ViewModel
	{
		public IssueChangesViewModel(ChangeType changeType, IList<IssueChange> changes)
		{
			ChangeType = changeType;
			ColumnHeaderText = DetermineColumnHeaderText(changeType);
			Changes = changes;
		}

		/// <summary>
		/// Comment maps to the IssueMergedWith resource and CommentCreate to Header_CommentValue;
		/// every other type leaves the header null.
		/// </summary>
		private static string DetermineColumnHeaderText(ChangeType changeType)
		{
			string columnHeaderText = null;
			if (changeType == ChangeType.Comment)
			{
				columnHeaderText = Resources.IssueMergedWith;
			}
			else if (changeType == ChangeType.CommentCreate)
			{
				columnHeaderText = Resources.Header_CommentValue;
			}

			return columnHeaderText;
		}

		public IList<IssueChange> Changes { get; set; }
		public string ColumnHeaderText { get; set; }

		public ChangeType ChangeType { get; }
	}
}
