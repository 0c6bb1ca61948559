/*
 * Supplies WCF client plumbing: a proxy base class whose Dispose always releases the channel, and
 * a configuration extension that attaches ExternalClientEndpointBehavior to an endpoint. It also
 * holds a message inspector that stamps each outgoing HTTP request with a version header. On each
 * reply, the inspector stores the JalsaBexUser header in the CallContext. When timing is enabled,
 * BeforeSendRequest returns a stopwatch and action as correlation state. WCF hands that state back
 * to AfterReceiveReply, which logs the elapsed time.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace PriraTix.JalsaBex.Communication.Client
{
    public class ClientBase<T> : System.ServiceModel.ClientBase<T>, IDisposable where T : class
    {
        /// <summary>
        /// The contract type's name is used as the endpoint configuration name, so for contract
        /// IFoo an endpoint named "IFoo" is looked up.
        /// </summary>
        public ClientBase() : base(typeof(T).Name)
        {
        }

        public ClientBase(string name) : base(name)
        {
        }

        public ClientBase(ServiceEndpoint ep) : base(ep)
        {
        }

        public ClientBase(Binding binding, EndpointAddress endpointAddress) : base(binding, endpointAddress)
        {
        }

        public void Dispose()
        {
            // If we don't do this, we leak communication objects (connections)!
            bool success = false;
            try
            {
                // Calling Close on a faulted channel throws, so that case skips straight to Abort
                // in the finally block.
                if (State == CommunicationState.Faulted)
                    return;
                Close();
                success = true;
            }
            catch (CommunicationObjectFaultedException)
            {
            }
            finally
            {
                // Abort runs on the faulted path, on a caught fault, and on any other exception
                // from Close, which still propagates after the abort.
                if (!success)
                    Abort();
            }
        }
    }

    /// <summary>
    /// Lets a WCF config file name this extension so ExternalClientEndpointBehavior is created for
    /// an endpoint.
    /// </summary>
    public class ExternalClientBehaviorExtension : BehaviorExtensionElement
    {
        protected override object CreateBehavior()
        {
            return new ExternalClientEndpointBehavior();
        }

        public override Type BehaviorType
        {
            get { return typeof(ExternalClientEndpointBehavior); }
        }
    }

    public class ExternalClientMessageInspector : IClientMessageInspector
    {
        private readonly Version addinVersion;
        private bool calculateExecutionTimes;

        public ExternalClientMessageInspector(Version addinVersion)
        {
            this.addinVersion = addinVersion;
        }

        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            AddAddinVersionHeaderToMessage(request);

            if (!calculateExecutionTimes)
            {
                return null;
            }
            else
            {
                // This anonymous object is the correlation state that WCF passes back to
                // AfterReceiveReply for the same call.
                return new
                {
                    Stopwatch = Stopwatch.StartNew(),
                    Action = request.Headers.Action
                };
            }
        }

        void AddAddinVersionHeaderToMessage(System.ServiceModel.Channels.Message message)
        {
            if (addinVersion == null)
                return;

            // Add a custom header to the request.
            object httpRequestMessageObject;
            // An existing HTTP property is reused so headers already set on it are kept, and one
            // is created only when absent.
            if (!message.Properties.TryGetValue(HttpRequestMessageProperty.Name, out httpRequestMessageObject))
            {
                httpRequestMessageObject = new HttpRequestMessageProperty();
                message.Properties.Add(HttpRequestMessageProperty.Name, httpRequestMessageObject);
            }

            var httpRequestMessage = (HttpRequestMessageProperty)httpRequestMessageObject;

            httpRequestMessage.Headers["x-jalsabex-addins-version"] = addinVersion.ToString();
        }

        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            var user = reply.Headers.GetHeader<Data.ExternalServiceObjects.User>("JalsaBexUser", "PriraTix.JalsaBex");
            System.Runtime.Remoting.Messaging.CallContext.SetData("JalsaBexUser", user);

            if (calculateExecutionTimes)
            {
                // dynamic is used because the anonymous type from BeforeSendRequest cannot be
                // named here.
                dynamic state = correlationState;
                var stopwatch = state.Stopwatch as Stopwatch;
                string message = string.Format("{0} -> {1}ms", (string)state.Action, stopwatch.ElapsedMilliseconds);
                // The path is relative, so it resolves against the process working directory, and
                // each call appends one line such as "GetData -> 42ms".
                System.IO.File.AppendAllText("wcf_methods_durations.txt", message + Environment.NewLine);
            }
        }
    }
}
