using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Clash API model for inputs.
    /// </summary>
    public class ClashInput
    {
        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Position.
        /// </summary>
        public Point3D Position { get; set; }

        /// <summary>
        /// Unique ID, used to identify Clashes. Unique ID format must be UUID.
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// First element.
        /// </summary>
        public Element Element1 { get; set; }

        /// <summary>
        /// Second element.
        /// </summary>
        public Element Element2 { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClashInput"/> class.
        /// </summary>
        public ClashInput()
        {
            // Comments starts empty, so a clash without comments can be iterated without a null
            // check. An explicit null can still replace it through the public setter, so code
            // reading untrusted input should not assume it is non-null.
            Comments = new List<ClashCommentInput>();
        }

        /// <summary>
        /// Comments.
        /// </summary>
        public List<ClashCommentInput> Comments { get; set; }

        /// <summary>
        /// Viewpoint.
        /// </summary>
        public ViewpointInput Viewpoint { get; set; }

        /// <summary>
        /// This string must represent a valid SemanticVersion 2.0
        /// The ClashTest version.
        /// </summary>
        public string Version { get; set; }
    }
}
