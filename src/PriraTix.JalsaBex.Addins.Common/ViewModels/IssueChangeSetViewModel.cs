/*
 * Wraps one issue change-set for the history list. The constructor builds display text from the
 * change type and, for attachment and merge changes, uses the first change's Property as a label.
 * Attachment and merge entries offer a link command that opens the first change's NewValue or
 * OldValue in the browser. Other entries that have changes show an expandable details panel, whose
 * IssueChangesViewModel is built lazily the first time AreDetailsExpanded becomes true.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
	public class IssueChangeSetViewModel : ViewModel
	{
		private IssueChangesViewModel changesViewModel;
		private bool changesLoaded;
		private bool areDetailsExpanded;

		public IssueChangeSetViewModel(IssueChangeSet changeSet)
		{
			ChangeSet = changeSet;
			// Both descriptions read ChangeSet, so it must be assigned before them. They are
			// computed once here.
			EventDescription = GetActionDescription();
			AttachmentDescription = GetAttachmentDescription(changeSet);
			DownloadLinkCommand = new RelayCommand(DownloadLink, _ => HasChanges && IsAttachmentAction);
		}

		public IssueChangesViewModel ChangesViewModel
		{
			get => changesViewModel;
			set
			{
				changesViewModel = value;
				OnPropertyChanged(nameof(ChangesViewModel));
			}
		}

		public string EventDescription { get; }

		public string AttachmentDescription { get; }

		public DateTime CreationDate => ChangeSet.CreationDate;

		public UserSummary Author => ChangeSet.Author;

		public IssueChangeSet ChangeSet { get; }

		public bool IsDetailsDisplayed => HasChanges && !IsAttachmentAction;

		public bool IsAttachmentAction => ChangeSet.ChangeType == ChangeType.Attachment ||
		                               ChangeSet.ChangeType == ChangeType.Merge;

		/// <summary>
		/// False when Changes is null, because a lifted null count compared with 0 yields false.
		/// </summary>
		public bool HasChanges => ChangeSet.Changes?.Count > 0;

		private string GetAttachmentDescription(IssueChangeSet changeSet)
		{
			string changeSetMetadataDescription = null;
			if (IsAttachmentAction)
			{
				changeSetMetadataDescription = changeSet.Changes?.FirstOrDefault()?.Property ?? string.Empty;
			}

			return changeSetMetadataDescription;
		}

		private string GetActionDescription()
		{
			// The change type's description attribute is used as the resource key, so each change
			// type needs a matching resource entry; a missing key yields null text.
			var resourceString = Resources.ResourceManager.GetString(ChangeSet.ChangeType.GetDescriptionAttribute());
			return AddCommaSeparatorIfAttachmentActionWithChanges(resourceString);
		}

		private string AddCommaSeparatorIfAttachmentActionWithChanges(string action)
		{
			if (IsAttachmentAction && HasChanges)
			{
				// The ColonSeparator resource is appended only to attachment or merge entries that
				// carry changes.
				action += Resources.ColonSeparator;
			}
			return action;
		}

		public bool AreDetailsExpanded
		{
			get => areDetailsExpanded;
			set
			{
				areDetailsExpanded = value;
				OnPropertyChanged(nameof(AreDetailsExpanded));
				LoadDetails();
			}
		}

		public ICommand DownloadLinkCommand { get; }

		private void LoadDetails()
		{
			// The details are built only once, on the first expansion outside the designer, and
			// collapsing then re-expanding reuses them. If building throws, the panel is collapsed
			// again; that re-enters LoadDetails, which does nothing because AreDetailsExpanded is
			// now false.
			if (!changesLoaded && AreDetailsExpanded && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				try
				{
					IsLoading = true;
					ChangesViewModel = new IssueChangesViewModel(ChangeSet.ChangeType, ChangeSet.Changes);
					changesLoaded = true;
				}
				catch (Exception ex)
				{
					AreDetailsExpanded = false;
					DisplayUnhandledException(Resources.Error_Unexpected, ex);
				}
				finally
				{
					IsLoading = false;
				}
			}
		}

		private void DownloadLink()
		{
			var url = GetUrlFromChangeType();
			if (!string.IsNullOrEmpty(url) && IsWebUrl(url))
			{
				Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
			}
		}

		private static bool IsWebUrl(string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
			       (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Attachment entries link through the first change's NewValue and merge entries through
		/// its OldValue. Other types return an empty string, which DownloadLink ignores.
		/// </summary>
		private string GetUrlFromChangeType()
		{
			var url = string.Empty;
			if (ChangeSet.ChangeType == ChangeType.Attachment)
			{
				url = ChangeSet.Changes.FirstOrDefault()?.NewValue;
			}
			else if (ChangeSet.ChangeType == ChangeType.Merge)
			{
				url = ChangeSet.Changes.FirstOrDefault()?.OldValue;
			}
			return url;
		}
	}
}
