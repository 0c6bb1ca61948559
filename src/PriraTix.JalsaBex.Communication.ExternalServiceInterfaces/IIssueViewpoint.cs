/*
 * Describes one saved view of an issue: a snapshot image or its URLs, a thumbnail, camera and view
 * state, compressed hidden and selected element sets, and default and deleted flags.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IIssueViewpoint
    {        
        /// <summary>
        /// Id is nullable while IssueId is not, so a viewpoint always names its issue even when its
        /// own Id has no value.
        /// </summary>
        int? Id { get; set; }
        int IssueId { get; set; }
        /// <summary>
        /// CreationSource is obsolete; set Source, a SourceType enum value, instead of this free
        /// text.
        /// </summary>
        [Obsolete("2018-01-03; Use Source field now.")]
        string CreationSource { get; set; }
        Common.Enums.SourceType Source { get; set; }
        
        string ViewUniqueId { get; set; }
        ViewType ViewType { get; set; }

        byte[] Snapshot { get; set; }
        string SnapshotUrl { get; set; }

        string ThumbnailUrl { get; set; }

        ICameraInformation CameraInformation { get; set; }
        IIssueViewState ViewState { get; set; }

        /// <summary>
        /// Each compressed array has its own Has flag, set separately; nothing here keeps the flag
        /// and the array in agreement.
        /// </summary>
        bool HasHiddenElements { get; set; }
        byte[] CompressedHiddenElements { get; set; }

        bool HasSelectedElements { get; set; }
        byte[] CompressedSelectedElements { get; set; }   
        
        bool IsDefault { get; set; }
        bool IsDeleted { get; set; }

        string ModelName { get; set; }
        string ViewName { get; set; }
    }    
}
