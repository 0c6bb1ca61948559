using System.CodeDom.Compiler;
using PriraTix.JalsaBex.Communication.Client;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;
using System.ServiceModel.Channels;
using System.ServiceModel;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
    public class JalsaBexProductVersionServiceClient : CachedClientBase<IVersionCheckService>
    {

        #region constructors
        
        /// <summary>
        /// Passes the interface name, "IVersionCheckService", to the base constructor.
        /// </summary>
        public JalsaBexProductVersionServiceClient() : 
                base(typeof(IVersionCheckService).Name)
        {
        }

        /// <summary>
        ///  Creates a client for the given binding and end point.
        /// </summary>
        /// <param name="binding">The binding that the factory client will use.</param>
        /// <param name="endpointAddress">The end point address that the factory client will use.</param>
        public JalsaBexProductVersionServiceClient(Binding binding, EndpointAddress endpointAddress) :
                base(binding, endpointAddress)
        {
        }

        #endregion


        #region Methods

        public ProductVersionInformation GetProductVersionInformation(string productUniqueId)
        {
            // The channel result is cast to the concrete type, so any other runtime type throws
            // InvalidCastException.
            return (ProductVersionInformation) this.Channel.GetCurrentVersion(productUniqueId);
        }

        #endregion
    }
}
