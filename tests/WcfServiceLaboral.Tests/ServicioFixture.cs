/*
 * Starts a gateway process from the repository's stubs folder and the service in-process, both on
 * loopback ports, and hands tests SOAP channels to the service. The gateway is started and polled
 * first, because its URL is passed to the service as configuration. Dispose stops the service,
 * then kills the gateway.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>
    /// The service as the program starts it, on a free local port, with SOAP clients; beside it
    /// the NetContrata gateway stand-in, started as the README starts it.
    /// </summary>
    public sealed class ServicioFixture : IDisposable
    {
        private readonly WebApplication app;
        private readonly Process pasarela;

        public ServicioFixture()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so the
            // gateway can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var pasarelaUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var raiz = AppContext.BaseDirectory;
            // Walks up from the test output folder until a folder containing stubs is found.
            while (!Directory.Exists(Path.Combine(raiz, "stubs")))
            {
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            }

            this.pasarela = Process.Start(new ProcessStartInfo("dotnet", "run --no-build --project stubs/NetContrata -- --urls " + pasarelaUrl) { WorkingDirectory = raiz, RedirectStandardOutput = true });
            // Reading the redirected output keeps the child from blocking on a full pipe.
            this.pasarela.BeginOutputReadLine();
            var http = new HttpClient();
            // Polls up to 120 times, 250 ms apart (about 30 s); any HTTP response counts as ready,
            // while a refused connection faults the task and yields false.
            for (int intento = 0; intento < 120 && !http.GetAsync(pasarelaUrl).ContinueWith(x => x.Status == TaskStatus.RanToCompletion).Result; intento++)
            {
                Thread.Sleep(250);
            }

            this.app = Program.CreateApp(new[] { "--urls", "http://127.0.0.1:0", "--NetContrataUrl", pasarelaUrl });
            this.app.StartAsync().GetAwaiter().GetResult();
            // Port 0 in the URLs means the real port is only known from the started server.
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
            // Kills the whole process tree, so the program that dotnet run launched also ends.
            this.pasarela.Kill(true);
        }
    }

    [CollectionDefinition("Servicio")]
    public class ServicioCollection : ICollectionFixture<ServicioFixture>
    {
    }
}
