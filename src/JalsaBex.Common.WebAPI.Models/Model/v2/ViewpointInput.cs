/*
 * Viewpoint data sent by a client. It holds the view type, either camera, the view state, a
 * pinpoint, view and model names, the source, sheet-origin data and an optional comment.
 * IsModelValid checks only the view type.
 */
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointInput
    {
        #region Attributes

        [Required]
        public ViewType ViewType { get; set; }

        public PerspectiveCamera PerspectiveCamera { get; set; }

        public OrthogonalCamera OrthogonalCamera { get; set; }

        public ViewpointViewStateDetail ViewpointViewState { get; set; }

        public Point3D PinpointPosition { get; set; }

        /// <summary>
        /// An alias of PinpointPosition that shares its storage, so if a payload sets both, the one
        /// assigned last wins.
        /// </summary>
        [Obsolete("Must be kept for backward compatibility")]
        public Point3D ManualLocation { get => PinpointPosition; set => PinpointPosition = value; }

        public string ViewName { get; set; }

        public string ModelName { get; set; }

        public string ViewUniqueId { get; set; }

        public SourceType Source { get; set; }

        public bool WasCreatedFromSheetInstance { get; set; }

        public string RevitSheetUniqueId { get; set; }

        public SourceContextInformation SourceContextInformation { get; set; }

        #endregion Attributes

        #region Methodes

        public bool IsModelValid()
        {
            // Only Floorplan, ThreeD and TwoD pass. Any other ViewType value, including an unnamed
            // number cast to the enum, returns false.
            if (ViewType == ViewType.Floorplan || ViewType == ViewType.ThreeD || ViewType == ViewType.TwoD)
                return true;
            else
                return false;
        }

        #endregion Methodes

        #region Validation Attributes

        public IssueCommentInput Comment { get; set; }

        #endregion Validation Attributes
    }
}
