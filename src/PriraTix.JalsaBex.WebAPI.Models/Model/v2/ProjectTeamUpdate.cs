using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Team Update
	/// </summary>
	public class ProjectTeamUpdate
	{
		/// <summary>
		/// Project Team Id
		/// </summary>
		[Required]
		[Key]
		public int Id { get; set; }

		/// <summary>
		/// Project ID
		/// </summary>
		[Required]
		[Key]
		public int ProjectId { get; set; }

		/// <summary>
		/// Name
		/// </summary>
		[Required]
		public string Name { get; set; }
	}
}
