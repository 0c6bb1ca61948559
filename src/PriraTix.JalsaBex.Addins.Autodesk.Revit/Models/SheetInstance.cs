using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    /// <summary>
    /// Where a view placed on a sheet lies in the model: its position, rotation, crop box and scale.
    /// </summary>
    public class SheetInstance
    {
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <remarks>
        /// Mapped into JSON using <see cref="XyzDblJsonConverter"/>.
        /// </remarks>
        public XYZ Position { get; set; }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        /// <remarks>
        /// Mapped into JSON using <see cref="XyzDblJsonConverter"/>.
        /// </remarks>
        public XYZ Rotation { get; set; }
        /// <summary>
        /// Gets or sets the crop box size.
        /// </summary>
        /// <remarks>
        /// Mapped into JSON using <see cref="XyzDblJsonConverter"/>.
        /// </remarks>

        public XYZ CropBoxSize { get; set; }
        public double Scale { get; set; }
        public bool IsClippingPlaneInverted { get; set; }
        public string ViewUniqueId { get; set; }
        public string ViewName { get; set; }
        /// <summary>
        /// Nothing in this class keeps IsDefault unique across instances.
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
