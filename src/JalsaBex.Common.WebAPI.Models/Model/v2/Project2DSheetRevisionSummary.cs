using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Revision Summary
	/// </summary>
	public class Project2DSheetRevisionSummary
	{
		/// <summary>
		/// Id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// File Info
		/// </summary>
		public Attachment FileInfo { get; set; }

		/// <summary>
		/// Image Info
		/// </summary>
		public Attachment ImageInfo { get; set; }

		/// <summary>
		/// Creation Date
		/// </summary>
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Author
		/// </summary>
		public UserSummary Author { get; set; }

		/// <summary>
		/// Number
		/// </summary>
		public int Number { get; set; }
	}
}
