using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Summary
	/// </summary>
	public class Project3DModelSummaryExtended : Project3DModelSummary
	{
		/// <summary>
		/// Last modification date
		/// </summary>
		public DateTime LastModificationDate { get; set; }

		/// <summary>
		/// Number of the most current revision
		/// </summary>
		public int CurrentRevisionNumber { get; set; }

		/// <summary>
		/// List of Disciplines
		/// </summary>
		public List<ProjectIssueDiscipline> Disciplines { get; set; }
	}
}
