/*
 * Provides a WCF client proxy that works like the project's ClientBase<T> but turns on channel
 * factory caching, so proxies for the same contract can share one factory.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace PriraTix.JalsaBex.Communication.Client
{
    public class CachedClientBase<T> : ClientBase<T> where T : class
    {
        public CachedClientBase() : base(typeof(T).Name)
        {
        }

        public CachedClientBase(string name) : base(name)
        {
        }

        public CachedClientBase(ServiceEndpoint ep) : base(ep)
        {
        }

        public CachedClientBase(Binding binding, EndpointAddress endpointAddress) : base(binding, endpointAddress)
        {
        }

        static CachedClientBase()
        {
            // Runs once per closed type, before its first use, and sets CacheSetting on the WCF
            // base for that T.
            CacheSetting = CacheSetting.AlwaysOn;
        }
    }
}
