using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// Not fully implemented for now, only fields shown are really used.
	/// </summary>
	public interface IChangeSet
	{
		int Id { get; set; }
		int IssueId { get; set; }
		IUser Author { get; set; }
		DateTime CreationDate { get; set; }
		ChangeType ChangeType { get; set; }
		IList<IChange> Changes { get; set; }
		/// <summary>
		/// HasChanges is set on its own; nothing here keeps it in step with Changes.
		/// </summary>
		bool HasChanges { get; set; }
	}
}
