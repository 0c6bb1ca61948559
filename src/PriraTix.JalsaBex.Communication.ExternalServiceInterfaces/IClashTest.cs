/*
 * Identifies a clash test by id and unique id; its Clashes list is obsolete.
 */
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IClashTest
	{
		[Obsolete("Moved to ClashGroup")]
		ICollection<IClash> Clashes { get; set; }
		int Id { get; set; }
		string UniqueId { get; set; }
	}
}
