using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Summary
	/// </summary>
	public class ProjectSummary : ProjectSummaryInput
	{
		/// <summary>
		/// Indentification number
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Author user
		/// </summary>
		public UserSummary Author { get; set; }

		/// <summary>
		/// Image
		/// </summary>
		public AttachmentWithThumbnail Image { get; set; }

		/// <summary>
		/// Project creation date
		/// </summary>
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Project number
		/// </summary>
		public string Number { get; set; }

		/// <summary>
		/// Project start date
		/// </summary>
		public DateTime? StartDate { get; set; }

		/// <summary>
		/// Project end date
		/// </summary>
		public DateTime? EndDate { get; set; }

		/// <summary>
		/// Project status
		/// </summary>
		public string ProjectStatus { get; set; }
	}
}
