using System;
using System.ServiceModel;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// Service contract to check if new version has been published to server so that clients can display a warning accordingly.
	/// </summary>	
    [ServiceKnownType("GetTypes", typeof(NastyHack))]
    [ServiceContract]
	public interface IVersionCheckService
	{
		/// <summary>
		/// A bad productId reaches clients as a declared ArgumentException fault rather than an
		/// undeclared one.
		/// </summary>
		[FaultContract(typeof(ArgumentException))]
		[OperationContract]
		IProductVersionInformation GetCurrentVersion(string productId);
	}
}
