/*
 * A WCF endpoint behavior that acts only on the client side, adding a message inspector built with
 * the add-in version.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace PriraTix.JalsaBex.Communication.Client
{
    /// <summary>
    /// Endpoint behavior that attaches an <see cref="ExternalClientMessageInspector"/> to the client runtime.
    /// </summary>
    public class ExternalClientEndpointBehavior : IEndpointBehavior
    {
        private readonly Version addinVersion;

        /// <summary>
        /// This constructor leaves the version null, and that null is passed on to the inspector.
        /// </summary>
        public ExternalClientEndpointBehavior()
        {
        }

        public ExternalClientEndpointBehavior(Version addinVersion)
        {
            this.addinVersion = addinVersion;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // One inspector is added each time the behavior is applied to a client runtime.
            clientRuntime.ClientMessageInspectors.Add(new ExternalClientMessageInspector(addinVersion));
        }

        /// <summary>
        /// Service-side dispatch, binding parameters and validation are left unchanged.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
