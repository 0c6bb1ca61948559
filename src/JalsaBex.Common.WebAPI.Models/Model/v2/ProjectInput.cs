using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Input
	/// </summary>
	public class ProjectInput
	{
		/// <summary>
		/// Project Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Project settings
		/// </summary>
		public ProjectSettings ProjectSettings { get; set; }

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
