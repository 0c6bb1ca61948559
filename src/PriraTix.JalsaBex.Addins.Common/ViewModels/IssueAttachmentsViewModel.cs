/*
 * Manages the attachment panel for one issue. It loads the issue's existing attachments from the
 * API client and lets the user queue local files as pending attachments. It uploads the queued
 * files in one cancellable batch, and it deletes or opens existing attachments. Files chosen
 * through the file service go into PendingAttachments. Publishing sends the ones not already
 * transferring, moves each successful result into Attachments and marks failures on the matching
 * pending item. IsUploadInProgress is shared state that gates the editing commands and the
 * close-view prompt, and it decides whether the publish command cancels instead of publishing.
 * Successful uploads and deletes raise UpdateIssuesHistory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.Exceptions;
using JalsaBex.Common.IO;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
	public class IssueAttachmentsViewModel : ViewModel
	{
		/// <summary>
		/// Limit on the combined size of one batch, 2^31 bytes; IsMaximumFileSizeExceeded compares
		/// the summed FileLength of uploadable pending items against it.
		/// </summary>
		private const long MAX_UPLOAD_SIZE_BYTES = 1L << 31; // 2 GiB

		private readonly string hubId;
		private readonly int projectId;
		private readonly int issueId;
		private readonly IJalsaBexApiClient apiClient;
		private bool isUploadInProgress;

		/// <summary>
		/// Created fresh for each upload and set to null when the upload ends, so a null value
		/// means there is nothing to cancel; RequestCloseView and CancelUpload use it
		/// null-conditionally.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;

		/// <summary>
		/// The public constructor chains here before it stores the issue identity and CanEdit. The
		/// command lambdas read CanEdit only when they are evaluated, so they see the final value.
		/// </summary>
		protected IssueAttachmentsViewModel()
		{
			// Attachments is displayed through a view sorted ascending by Id, so the order items
			// are added to the underlying collection does not change the display order.
			AttachmentsView =
				CreateSortedCollectionViewSource(Attachments, nameof(AttachmentViewModel.Id), ListSortDirection.Ascending);

			// Adding or removing pending files changes the size total, so the size-limit property
			// is re-announced on every collection change.
			PendingAttachments.CollectionChanged += PendingAttachments_CollectionChanged;

			// One command serves as both publish and cancel. During an upload it stays enabled so
			// the user can cancel; otherwise it needs editing rights, no load running and at least
			// one pending file that is not mid-transfer.
			PublishAttachmentsOrCancelCommand =
				new RelayCommand(PublishAttachmentsOrCancel, CanPublishAttachmentsOrCancel);
			RemovePendingAttachmentCommand =
				new RelayCommand<PendingAttachmentViewModel>(RemovePendingAttachment, CanRemovePendingAttachments);
			DownloadAttachmentCommand =
				new RelayCommand<AttachmentViewModel>(DownloadAttachment, a => !string.IsNullOrEmpty(a?.Url));
			BrowseForFilesCommand =
				new RelayCommand(BrowseForFiles, o => CanEdit && !IsUploadInProgress);
			DeleteAttachmentCommand =
				new RelayCommand<AttachmentViewModel>(DeleteAttachment, o => CanEdit && !IsUploadInProgress);
			ReloadAttachmentsCommand =
				new RelayCommand(ReloadAttachments, o => !IsLoading);
		}

		public IssueAttachmentsViewModel(string hubId, int projectId, int issueId, IJalsaBexApiClient apiClient, IssueEditMode editMode) : this()
		{
			this.hubId = hubId;
			this.projectId = projectId;
			this.issueId = issueId;
			this.apiClient = apiClient;
			// Any mode other than ReadOnly allows browsing, publishing and deleting.
			CanEdit = editMode != IssueEditMode.ReadOnly;
		}

		public event EventHandler UpdateIssuesHistory;

		public ICommand BrowseForFilesCommand { get; }

		public ICommand PublishAttachmentsOrCancelCommand { get; }

		public ICommand ReloadAttachmentsCommand { get; }

		public ICommand RemovePendingAttachmentCommand { get; }

		public ICommand DownloadAttachmentCommand { get; }

		public ICommand DeleteAttachmentCommand { get; }

		public static string MaxUploadSizeDescription => FileSizeDisplayStringFormatter.Format(MAX_UPLOAD_SIZE_BYTES);

		public ICollectionView AttachmentsView { get; }

		private bool CanEdit { get; }

		public bool IsUploadInProgress
		{
			get => isUploadInProgress;
			set
			{
				isUploadInProgress = value;
				OnPropertyChanged(nameof(IsUploadInProgress));
			}
		}

		/// <summary>
		/// Example: pending files of 1.5 GiB and 0.6 GiB total 2.1 GiB, which is above the 2 GiB
		/// limit, so this is true and ValidateUploadPreConditions stops the upload.
		/// </summary>
		public bool IsMaximumFileSizeExceeded =>
			GetPendingAttachmentsToUpload()
				.Sum(a => a.FileLength) > MAX_UPLOAD_SIZE_BYTES;

		public ObservableCollection<PendingAttachmentViewModel> PendingAttachments { get; } = new ObservableCollection<PendingAttachmentViewModel>();

		public ObservableCollection<AttachmentViewModel> Attachments { get; } = new ObservableCollection<AttachmentViewModel>();

		private void PendingAttachments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			OnPropertyChanged(nameof(IsMaximumFileSizeExceeded));
		}

		private bool CanRemovePendingAttachments(PendingAttachmentViewModel a)
		{
			return !IsUploadInProgress;
		}

		private void RemovePendingAttachment(PendingAttachmentViewModel a)
		{
			// Repeats the CanExecute rule so a pending item cannot be removed while an upload is
			// running.
			if (CanRemovePendingAttachments(a))
			{
				PendingAttachments.Remove(a);
			}
		}

		private bool CanPublishAttachmentsOrCancel(object parameter)
		{
			return CanEdit && (IsUploadInProgress || (!IsLoading && GetPendingAttachmentsToUpload().Count > 0));
		}

		/// <summary>
		/// During an upload the user is asked Yes/No/Cancel. Only Yes cancels the running upload
		/// and lets the view close; No or Cancel keeps it open. With no upload running, closing is
		/// allowed straight away.
		/// </summary>
		public override CloseViewRequestResult RequestCloseView()
		{
			CloseViewRequestResult result;
			if (IsUploadInProgress)
			{
				var messageText = Resources.IssueAttachments_AttemptToCloseViewWarningMessage;
				var title = Resources.IssueAttachments_AttemptToCloseViewWarningTitle;

				var userResult = OnShowMessage(new ShowMessageEventArgs(messageText, title, MessageType.Warning, MessageButton.YesNoCancel));
				if (userResult == MessageResult.Yes)
				{
					cancellationTokenSource?.Cancel();
					result = CloseViewRequestResult.CreateAllowCloseResult();
				}
				else
				{
					result = CloseViewRequestResult.CreateDenyCloseResult();
				}
			}
			else
			{
				result = CloseViewRequestResult.CreateAllowCloseResult();
			}

			return result;
		}

		private void PublishAttachmentsOrCancel()
		{
			// While an upload is running, the same command asks for confirmation and cancels
			// instead of starting a second batch.
			if (IsUploadInProgress)
			{
				CancelUpload();
				return;
			}

			PublishAttachments();
		}

		/// <summary>
		/// Replaces the list with the server's current attachments. The list is cleared only after
		/// the fetch returns, so a failed request leaves the previous entries in place. IsLoading
		/// disables reload and publish meanwhile and is reset whatever the outcome.
		/// </summary>
		private async void ReloadAttachments()
		{
			IsLoading = true;
			try
			{
				var issueApiContext = new IssueApiContext(hubId, projectId, issueId);
				var removeIssueAttachmentItems = await apiClient.GetAttachmentsAsync(issueApiContext);

				Attachments.Clear();
				foreach (var attachment in removeIssueAttachmentItems)
				{
					AddAttachmentToList(attachment);
				}
			}
			catch (InvalidApiTokenException)
			{
				// No action required - a warning will already have been shown to the user
			}
			catch (Exception ex)
			{
				DisplayUnhandledException(Resources.Error_Unexpected, ex);
			}
			finally
			{
				IsLoading = false;
			}
		}

		private async Task PublishAttachments()
		{
			var valid = ValidateUploadPreConditions();
			if (!valid)
			{
				return;
			}

			// The batch is captured once. Its items are reset so error flags from an earlier
			// attempt disappear, and the same list is used to reset or flag items in the catch
			// blocks.
			var attachmentsToUpload = GetPendingAttachmentsToUpload();
			foreach (var pendingAttachment in attachmentsToUpload)
			{
				pendingAttachment.ResetState();
			}

			try
			{
				var issueApiContext = new IssueApiContext(hubId, projectId, issueId);
				IsUploadInProgress = true;
				// Any earlier source is disposed before a new one is created for this batch.
				cancellationTokenSource?.Dispose();
				cancellationTokenSource = new CancellationTokenSource();
				var results = await apiClient.UploadAttachmentsAsync(issueApiContext, attachmentsToUpload, cancellationTokenSource.Token);

				foreach (var attUploadResult in results)
				{
					// A result is matched to a pending item by comparing the pending FileName with
					// the created attachment's name; when no item matches, the failure branch
					// changes nothing.
					var pendingAttachment = PendingAttachments.FirstOrDefault(x => x.FileName == attUploadResult?.CreatedAttachment?.Name);

					if (attUploadResult is { Success: true })
					{
						// remove from list of pending attachments that are awaiting upload
						PendingAttachments.Remove(pendingAttachment);

						// if the result of the upload was a success, add the associated attachment
						// to the 'Attachments' list bound to the 'Attachments' UI control so that it renders in attachment UI list
						var attachment = attUploadResult.CreatedAttachment;
						// AddAttachmentToList skips ids already present, so an attachment already
						// listed, for example after a reload, is not added twice.
						AddAttachmentToList(attachment);
					}
					else if (attUploadResult != null && pendingAttachment != null)
					{
						// something went wrong uploading this item, so we show that the attachment experienced an
						// error during upload
						pendingAttachment.UploadErrorOccurred = true;
						pendingAttachment.ErrorMessage = Resources.IssueAttachments_UploadErrorMessage;
					}
				}

				// Tell the IssueHistory control to update
				OnUpdateIssuesHistory();
			}
			catch (InvalidApiTokenException)
			{
				// No action required - a warning will already have been shown to the user
			}
			catch (OperationCanceledException)
			{
				// A cancelled batch returns its items to a neutral state but leaves them pending,
				// so they can be published again.
				foreach (var pendingAttachment in attachmentsToUpload)
				{
					pendingAttachment.ResetState();
				}
			}
			catch (Exception ex)
			{
				// A failure of the whole call marks every item in the batch with the exception's
				// message.
				foreach (var pendingAttachment in attachmentsToUpload)
				{
					pendingAttachment.UploadErrorOccurred = true;
					pendingAttachment.ErrorMessage = ex.Message;
				}
			}
			finally
			{
				// Clearing the flag re-enables the editing commands and switches the publish
				// command out of cancel mode.
				IsUploadInProgress = false;
				cancellationTokenSource = null;
			}
		}

		private void AddAttachmentToList(Attachment attachment)
		{
			var attachmentAlreadyExistsInList = Attachments.Any(a => a.Id == attachment.Id);
			if (!attachmentAlreadyExistsInList)
			{
				Attachments.Add(CreateAttachmentViewModel(attachment));
			}
		}

		/// <summary>
		/// Shows the size-limit error when the total is too large. Returns true only if there is at
		/// least one uploadable item and the total is within the limit; an empty queue returns
		/// false without a message.
		/// </summary>
		private bool ValidateUploadPreConditions()
		{
			if (IsMaximumFileSizeExceeded)
			{
				var messageText = Resources.IssueAttachments_UploadSizeExceededLimitMessage;
				var title = Resources.IssueAttachments_UploadSizeExceededLimitTitle;

				OnShowMessage(new ShowMessageEventArgs(messageText, title, MessageType.Error, MessageButton.OK));
			}

			return GetPendingAttachmentsToUpload().Count > 0 && !IsMaximumFileSizeExceeded;
		}

		private List<PendingAttachmentViewModel> GetPendingAttachmentsToUpload()
		{
			// Items already transferring are left out, so they are neither counted toward the size
			// limit nor sent again.
			return PendingAttachments.Where(pa => pa.IsFileTransferInProgress == false).ToList();
		}

		private void CancelUpload()
		{
			var messageText = Resources.IssueAttachment_CancelUploadConfirmationMessage;
			var title = Resources.IssueAttachment_CancelUploadConfirmationTitle;
			var userResult = OnShowMessage(new ShowMessageEventArgs(messageText, title, MessageType.Warning, MessageButton.YesNo));

			if (userResult == MessageResult.Yes)
			{
				cancellationTokenSource?.Cancel();
			}
		}

		private void BrowseForFiles()
		{
			var fileService = IocContainer.Instance.Resolve<IFileService>();
			var filePaths = fileService.BrowseForFiles(new OpenFileDialogOptions { MultiSelect = true });

			if (filePaths.Length > 0)
			{
				AddFilesToPendingAttachmentsList(filePaths);
			}
		}

		private static void DownloadAttachment(AttachmentViewModel attachment)
		{
			// Only absolute http or https URLs are handed to the shell. Anything else, such as a
			// local file path that parses with the file scheme, is ignored.
			if (!IsWebUrl(attachment.Url))
			{
				return;
			}

			Process.Start(new ProcessStartInfo { FileName = attachment.Url, UseShellExecute = true });
		}

		private static bool IsWebUrl(string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
			       (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Asks for confirmation first, and any answer other than No goes ahead. A server "not
		/// found" still removes the entry locally because the wanted end state already holds, but
		/// the history event is raised only after a real delete.
		/// </summary>
		private async void DeleteAttachment(AttachmentViewModel attachmentToDelete)
		{
			var formattedDeleteAttachmentMessage = string.Format(Resources.IssueAttachments_DeleteAttachmentConfirmation_Message, attachmentToDelete.Name);
			var messageText = Resources.IssueAttachments_DeleteAttachmentConfirmation_Title;
			var showDeleteConfirmation = OnShowMessage(new ShowMessageEventArgs(messageText, messageText, MessageType.Warning, MessageButton.YesNo)
			{
				ContentMessage = formattedDeleteAttachmentMessage
			});

			if (showDeleteConfirmation == MessageResult.No)
			{
				return;
			}

			var issueApiContext = new IssueApiContext(hubId, projectId, issueId);

			try
			{
				await apiClient.DeleteAttachmentAsync(issueApiContext, attachmentToDelete.Id);
				Attachments.Remove(attachmentToDelete);
				OnUpdateIssuesHistory();
			}
			catch (AttachmentNotFoundException)
			{
				// process the deletion of this reference to an attachment as all is now according to plan
				Attachments.Remove(attachmentToDelete);
			}
			catch (InvalidApiTokenException)
			{
				// No action required - a warning will already have been shown to the user
			}
			catch (Exception ex)
			{
				DisplayUnhandledException(Resources.Error_FailedDeleteAttachment, ex);
			}
		}

		private void AddFilesToPendingAttachmentsList(IEnumerable<string> filePaths)
		{
			// Paths already pending are skipped using a case-insensitive comparison, so choosing
			// the same file again, even with different casing, adds nothing.
			var filePathsToAdd = filePaths.Where(df => !PendingAttachments.Any(pa => pa.FilePath.Equals(df, StringComparison.InvariantCultureIgnoreCase))).ToList();
			PendingAttachments.AddRange(filePathsToAdd.Select(f => new PendingAttachmentViewModel(f)));
			// Makes WPF re-evaluate CanExecute so the publish command becomes enabled for the new
			// files.
			CommandManager.InvalidateRequerySuggested();
		}

		private static AttachmentViewModel CreateAttachmentViewModel(Attachment attachment)
		{
			// A missing size is shown as 0.
			return new AttachmentViewModel
			{
				Id = attachment.Id,
				Name = attachment.Name,
				Size = attachment.Size ?? 0,
				Url = attachment.Url
			};
		}

		private void OnUpdateIssuesHistory()
		{
			UpdateIssuesHistory?.Invoke(this, EventArgs.Empty);
		}
	}
}
