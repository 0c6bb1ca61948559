/*
 * Holds nullable start and end dates used for issue filtering.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IDateRange
	{
		DateTime? Start { get; set; }
		DateTime? End { get; set; }
	}
}
