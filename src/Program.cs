/*
 * Starts the web host that serves the labour services over SOAP and wires up the application layer
 * behind them. CreateApp reads the settings and hands them to ConfigManager. It then loads the
 * in-memory store from the seed file and fills the Unity container, all before the ASP.NET host is
 * built, so both containers are ready before the first request. Two containers take part.
 * ASP.NET's provider creates the three SOAP service classes, while the application services are
 * resolved from the Unity container that ContainerBootstrapper holds.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ralrolio.Core.Application.Interfaces.Mappers;
using Ralrolio.Core.Infraestructure.CrossCutting.Adapter;
using Ralrolio.Core.Infraestructure.CrossCutting.Configuration;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Laboral.Application.Services.Certificados;
using Ralrolio.Evolution.Laboral.Application.Services.Contratos;
using Ralrolio.Evolution.Laboral.Application.Services.Empresas;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Certificados;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Contratos;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Listados;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Nominas;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.NetContrata;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores;
using Ralrolio.Evolution.Laboral.Application.Services.Listados;
using Ralrolio.Evolution.Laboral.Application.Services.NetContrata;
using Ralrolio.Evolution.Laboral.Application.Services.Trabajadores;
using Ralrolio.Evolution.Services.ServiceHostFactory;
using SoapCore;
using Stubs.Database;
using Stubs.Nominas;
using Unity;

namespace WcfServiceLaboral
{
    /// <summary>
    /// The host: registers the product's services in the container and serves the three
    /// contracts over SOAP (DataContractSerializer).
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Run blocks until the host shuts down.
            CreateApp(args).Run();
        }

        public static WebApplication CreateApp(string[] args)
        {
            // The content root is the output folder, so appsettings.json is read from the same
            // folder that the SeedData path is combined with below, not from the working
            // directory.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            // Runs before Build, so the Unity registrations exist before any endpoint can be
            // called.
            ConfigureContainer(builder.Configuration);

            builder.Services.AddSoapCore();
            // Transient, so ASP.NET's provider builds a new instance of an endpoint class each
            // time SoapCore resolves it.
            builder.Services.AddTransient<ServiceTrabajador>();
            builder.Services.AddTransient<ServiceProcesos>();
            builder.Services.AddTransient<ServiceCalculoNomina>();

            var app = builder.Build();
            // UseRouting must come before UseEndpoints, or the SOAP endpoints are never matched.
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                // Each contract answers at its own .svc path and is serialized with
                // DataContractSerializer.
                endpoints.UseSoapEndpoint<ServiceTrabajador>("/ServiceTrabajador.svc", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
                endpoints.UseSoapEndpoint<ServiceProcesos>("/ServiceProcesos.svc", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
                endpoints.UseSoapEndpoint<ServiceCalculoNomina>("/ServiceCalculoNomina.svc", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            });
            return app;
        }

        /// <summary>The settings and the container's registrations, with the store loaded from the seed data.</summary>
        public static void ConfigureContainer(IConfiguration configuration)
        {
            // Set first, so code that reads ConfigManager, such as IsTesting, sees these settings
            // during the registrations.
            ConfigManager.Configuration = configuration;
            // Path.Combine throws ArgumentNullException when the SeedData setting is missing, and
            // returns SeedData unchanged when it is an absolute path.
            var store = InMemoryRepositoryFactory.Load(Path.Combine(AppContext.BaseDirectory, configuration["SeedData"]));
            // Configure builds a fresh container and swaps it in only after these registrations
            // have run, replacing any earlier container.
            ContainerBootstrapper.Configure(container =>
            {
                // The store and the adapter are each one shared instance. The RegisterType lines
                // use Unity's default transient lifetime, so every Resolve builds a new service.
                container.RegisterInstance<IRepositoryFactory>(store);
                container.RegisterInstance<ITypeAdapter>(new MapsterTypeAdapter(DataContractMappings.Create()));
                container.RegisterType<ITrabajadorService, TrabajadorService>();
                container.RegisterType<IConvenioService, ConvenioService>();
                container.RegisterType<INominasService, NominasService>();
                container.RegisterType<INetContrataService, NetContrataService>();
                container.RegisterType<IContratoTrabajoService, ContratoTrabajoService>();
                container.RegisterType<IMovimientoAfiliacionService, MovimientoAfiliacionService>();
                container.RegisterType<ICertificadoEmpresaService, CertificadoEmpresaService>();
                container.RegisterType<IDeclaracionService, DeclaracionService>();
                container.RegisterType<IListadoService, ListadoService>();
            });
        }
    }
}
