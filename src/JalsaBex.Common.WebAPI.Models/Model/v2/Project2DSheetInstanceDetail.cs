namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Instance Detail
	/// </summary>
	public class Project2DSheetInstanceDetail : Project2DSheetInstanceInput
	{
		/// <summary>
		/// Id
		/// </summary>
		public int Id { get; set; }
	}
}
