/*
 * Carries a product's current and minimum compatible versions, a URL and a message;
 * GetCurrentVersion returns it.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IProductVersionInformation
	{
		string ProductId { get; set; }
		Version CurrentVersion { get; set; }
		Version MinimumCompatibleVersion { get; set; }
		
		string Url { get; set; }
		string Message { get; set; }
	}
}
