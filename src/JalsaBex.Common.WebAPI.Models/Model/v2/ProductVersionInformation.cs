namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Information regarding a certain product version.
	/// </summary>
	public class ProductVersionInformation
	{
		/// <summary>
		/// Product ID
		/// </summary>
		public string ProductId { get; set; }

		/// <summary>
		/// Product Name
		/// </summary>
		public string ProductName { get; set; }

		/// <summary>
		/// Message to send to the user.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// URL to be used to download the product.
		/// </summary>		
		public string DownloadUrl { get; set; }

		/// <summary>
		/// Last available version
		/// </summary>
		public string LatestVersion { get; set; }

		/// <summary>
		/// Minimum version that is compatible with the WebAPI.
		/// </summary>
		public string MinimumCompatibleVersion { get; set; }
	}
}
