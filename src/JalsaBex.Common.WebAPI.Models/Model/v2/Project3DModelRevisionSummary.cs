using JalsaBex.Common.WebAPI.Models.Common;
using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Revision Summary
	/// </summary>
	public class Project3DModelRevisionSummary
	{
		/// <summary>
		/// Id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Creation Date
		/// </summary>
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Number
		/// </summary>
		public int Number { get; set; }

		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// IfcScaleFactor
		/// </summary>
		public double IfcScaleFactor { get; set; }

		/// <summary>
		/// Comment
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// List of Disciplines
		/// </summary>
		public List<ProjectIssueDiscipline> Disciplines { get; set; }
	}
}
