/*
 * Tracks the upload of one local file for display: its path and size, bytes sent so far, and
 * started, in-progress, completed and error flags. The uploader reports through
 * UploadProgressCallback, which stores the byte count and derives the flags from it. ResetState
 * clears everything back to the initial values.
 */
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
  public class PendingAttachmentViewModel : ViewModel
  {
    private long totalUploaded;
    private bool isFileTransferInProgress;
    private bool uploadErrorOccurred;
    private bool isFileTransferCompleted;
    private bool hasFileTransferStarted;

    public string FilePath { get; set; }
    public long FileLength { get; set; }

    public bool HasFileTransferStarted
    {
      get => hasFileTransferStarted;
      set
      {
        // Notifies only on a real change, unlike TotalUploaded, which notifies on every set.
        if (hasFileTransferStarted != value)
        {
          hasFileTransferStarted = value;
          OnPropertyChanged(nameof(HasFileTransferStarted));
        }
      }
    }

    public bool IsFileTransferInProgress
    {
      get => isFileTransferInProgress;
      set
      {
        if (isFileTransferInProgress != value)
        {
          isFileTransferInProgress = value;
          OnPropertyChanged(nameof(IsFileTransferInProgress));
        }
      }
    }

    public long TotalUploaded
    {
      get => totalUploaded;
      set
      {
        totalUploaded = value;
        OnPropertyChanged(nameof(TotalUploaded));
      }
    }

    public bool UploadErrorOccurred
    {
      get => uploadErrorOccurred;
      set {
        uploadErrorOccurred = value;
        // Setting an error clears the completed flag.
        if (uploadErrorOccurred) { IsFileTransferCompleted = false; }
        OnPropertyChanged(nameof(UploadErrorOccurred));
      }
    }

    public bool IsFileTransferCompleted
    {
      get => isFileTransferCompleted;
      set
      {
        isFileTransferCompleted = value;
        OnPropertyChanged(nameof(IsFileTransferCompleted));
      }
    }

    public string FileName => Path.GetFileName(FilePath);
    /// <summary>
    /// Bound in the constructor to UploadProgressChanged, taking (bytesUploaded, totalBytes).
    /// </summary>
    public Action<long, long> UploadProgressCallback { get; }

    public PendingAttachmentViewModel()
    {
      UploadProgressCallback = UploadProgressChanged;
    }

    public PendingAttachmentViewModel(string filePath) : this()
    {
      FilePath = filePath;

      var fileInfo = new FileInfo(filePath);
      // A missing file gives a length of 0 instead of throwing.
      FileLength = fileInfo.Exists ? fileInfo.Length : 0;
    }

    private void UploadProgressChanged(long bytesUploaded, long totalBytes)
    {
      TotalUploaded = bytesUploaded;
      HasFileTransferStarted = true;

      // Completion needs an exact match: (512, 1024) leaves the transfer in progress, while (1024,
      // 1024) marks it completed and not in progress.
      if (bytesUploaded == totalBytes)
      {
        IsFileTransferCompleted = true;
      }

      // Once completed is true it stays true on later callbacks, so in-progress stays false until
      // ResetState.
      IsFileTransferInProgress = !IsFileTransferCompleted;
    }

    public void ResetState()
    {
      TotalUploaded = 0;
      IsFileTransferCompleted = false;
      IsFileTransferInProgress = false;
      HasFileTransferStarted = false;
      UploadErrorOccurred = false;
    }

  }
}
