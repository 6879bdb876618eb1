using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralrolio.Core.Application.Interfaces.Mappers;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Reports;

namespace Ralrolio.Evolution.Services.ServiceHostFactory
{
    /// <summary>Marks a service the host publishes.</summary>
    public interface IServiceBase
    {
    }

    /// <summary>
    /// Base of the published services: the store and the type adapter from the container, and
    /// the reports and files they hand back.
    /// </summary>
    public abstract class ServiceBase : IServiceBase
    {
        private IRepositoryFactory repositoryFactory;
        private ITypeAdapter typeAdapter;

        public IRepositoryFactory RepositoryFactory
        {
            get
            {
                if (this.repositoryFactory == null)
                {
                    this.repositoryFactory = ContainerBootstrapper.Resolve<IRepositoryFactory>();
                }

                return this.repositoryFactory;
            }
        }

        public ITypeAdapter TypeAdapter
        {
            get
            {
                if (this.typeAdapter == null)
                {
                    this.typeAdapter = ContainerBootstrapper.Resolve<ITypeAdapter>();
                }

                return this.typeAdapter;
            }
        }

        /// <summary>A file in the temp folder named from the period, company, centro, worker and fiche.</summary>
        protected string GetFilePath(DateTime fecha, string nifCifEmpresa, string codigoEmpresa, string codigoCentro, string codigoTrabajador, int numeroFicha, string nifTrabajador, string nombre, string extension)
        {
            var fichero = string.Join("_", fecha.ToString("yyyyMMdd"), nifCifEmpresa, codigoEmpresa, codigoCentro, codigoTrabajador, numeroFicha, nifTrabajador, nombre, Guid.NewGuid().ToString("N")) + extension;
            return Path.Combine(Path.GetTempPath(), fichero);
        }

        /// <summary>A report with the title of the variable Titulo and one line a data row.</summary>
        protected ReportBase CreateReport(string nombre, Dictionary<string, object> variables, IEnumerable datos)
        {
            object titulo;
            var report = new ReportBase();
            report.CreateDocument();
            report.AddLines(variables != null && variables.TryGetValue("Titulo", out titulo) ? titulo.ToString() : nombre, (datos ?? new object[0]).Cast<object>().Select(x => x.ToString()));
            return report;
        }

        protected void ExportPDF(ReportBase report, string path)
        {
            report.ExportPDF(path);
        }
    }
}
