using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Revision Detail
	/// </summary>
	public class Project3DModelRevisionDetail : Project3DModelRevisionSummary
	{
		/// <summary>
		/// Author
		/// </summary>
		public UserSummary Author { get; set; }

		/// <summary>
		/// IFC File Info
		/// </summary>
		public Attachment IfcFile { get; set; }

		/// <summary>
		/// Wexbim File Info
		/// </summary>
		public Attachment WexBimFile { get; set; }

		/// <summary>
		/// Properties File Info
		/// </summary>
		public Attachment PropertiesFile { get; set; }

		/// <summary>
		/// Model
		/// </summary>
		public Project3DModelSummary Model { get; set; }

		/// <summary>
		/// Flag indicating whether the model revision is being processed.
		/// </summary>
		public bool IsProcessing { get; set; }

		/// <summary>
		/// Flag indicating whether there's an error on the processing of a new model revision.
		/// </summary>
		public bool HasProcessingError { get; set; }

		/// <summary>
		/// Indicates the advancement of the processing (from 0 to 1).
		/// </summary>
		public double ProcessingProgress { get; set; }
	}
}
