namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issues list pagination info.
	/// </summary>
	public class IssuesListPaginationInfo
	{
		/// <summary>
		/// Total number of records
		/// </summary>
		public int TotalCount { get; set; }

		/// <summary>
		/// Total number of issues in the project (not filtered)
		/// </summary>
		public int TotalProjectIssues { get; set; }

		/// <summary>
		/// Total number of pages that can be returned for the specified filters and top parameters.
		/// </summary>
		public int TotalPages { get; set; }

		/// <summary>
		/// Link to get previous results
		/// </summary>
		public string PrevLink { get; set; }

		/// <summary>
		/// Link to get next results
		/// </summary>
		public string NextLink { get; set; }
	}
}
