using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project creation information using a project template
	/// </summary>
	public class ProjectCreationInput
	{
		/// <summary>
		/// Project Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Project template that will be used to create the project
		/// </summary>
		public int? ProjectTemplateId { get; set; }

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
	}
}
