using System;
using System.Linq;
using System.ServiceModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>The service as the program starts it, on a free local port, with SOAP clients.</summary>
    public sealed class ServicioFixture : IDisposable
    {
        private readonly WebApplication app;

        public ServicioFixture()
        {
            this.app = Program.CreateApp(new[] { "--urls", "http://127.0.0.1:0" });
            this.app.StartAsync().GetAwaiter().GetResult();
            this.BaseUrl = this.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public string BaseUrl { get; private set; }

        public T Cliente<T>(string ruta)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 };
            return new ChannelFactory<T>(binding, new EndpointAddress(this.BaseUrl + ruta)).CreateChannel();
        }

        public void Dispose()
        {
            this.app.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Servicio")]
    public class ServicioCollection : ICollectionFixture<ServicioFixture>
    {
    }
}
