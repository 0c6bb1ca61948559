// Stand-in for the Revit API's external services (Autodesk.Revit.DB.ExternalService, RevitAPI.dll; not served here): single-server services hold their servers and the active one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId
    {
        public ExternalServiceId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public static class ExternalServices
    {
        public static class BuiltInExternalServices
        {
            public static ExternalServiceId IFCExporterService { get; } = new ExternalServiceId(new Guid("a91ae4b1-4c11-4b0c-9a91-b5e6a2b7c3f1"));
        }
    }

    public interface IExternalServer
    {
        Guid GetServerId();

        string GetName();

        string GetVendorId();

        string GetDescription();
    }

    public class ExternalService : IDisposable
    {
        protected readonly List<IExternalServer> Servers = new List<IExternalServer>();

        public void AddServer(IExternalServer server) => Servers.Add(server);

        /// <summary>
        /// Dispose does nothing in this stub, whereas in the Revit API it releases the object's
        /// native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SingleServerService : ExternalService
    {
        private Guid activeServerId;

        public SingleServerService(Guid defaultServerId)
        {
            DefaultServerId = defaultServerId;
            activeServerId = defaultServerId;
        }

        public Guid DefaultServerId { get; }

        public Guid GetDefaultServerId() => DefaultServerId;

        public Guid GetActiveServerId() => activeServerId;

        public void SetActiveServer(Guid serverId)
        {
            if (serverId != DefaultServerId && Servers.All(s => s.GetServerId() != serverId))
            {
                throw new ArgumentException("The server is not registered.", nameof(serverId));
            }

            activeServerId = serverId;
        }
    }

    public static class ExternalServiceRegistry
    {
        /// <summary>The services the host offers (the host fills it when it starts).</summary>
        public static Dictionary<Guid, ExternalService> Services { get; } = new Dictionary<Guid, ExternalService>();

        public static ExternalService GetService(ExternalServiceId serviceId) => Services.TryGetValue(serviceId.Guid, out var service) ? service : null;
    }
}
