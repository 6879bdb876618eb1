/*
 * Builds a worker's payroll as PDF bytes, either by creating a new payroll for a period or by
 * loading one already stored for it. Both public methods look up the worker by company code and
 * worker code, and both render through GetData and GetReport. GetData exports the report to a
 * temporary file, reads the bytes back and deletes the file. A missing worker throws, while
 * payroll or report failures are returned as text in the document's Error field. Services are
 * resolved from the container on first use.
 */
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Core.Infraestructure.Utils;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Nominas;
using Ralrolio.Evolution.Laboral.Domain.Business;
using Ralrolio.Evolution.Laboral.Domain.Business.Interfaces;
using Ralrolio.Evolution.Laboral.Domain.Calculos;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Presentation.WPF.Helpers;
using Ralrolio.Evolution.Reports;
using Ralrolio.Evolution.Services.DataContract;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace WcfServiceLaboral
{
    public class ServiceCalculoNomina : Ralrolio.Evolution.Services.ServiceHostFactory.ServiceBase, IServiceCalculoNomina
    {
        private INominasService nominasService;
        /// <summary>
        /// Resolved on first access and kept in the field, so later calls on this instance reuse
        /// the same service.
        /// </summary>
        private INominasService NominasService
        {
            get
            {
                if (nominasService == null)
                {
                    nominasService = ContainerBootstrapper.Resolve<INominasService>();
                }

                return nominasService;
            }
        }

        private ICalculoNominasService calculoNominasService;
        private ICalculoNominasService CalculoNominasService
        {
            get
            {
                if (calculoNominasService == null)
                {
                    calculoNominasService = ContainerBootstrapper.Resolve<ICalculoNominasService>();
                }

                return calculoNominasService;
            }
        }

        /// <summary>
        /// Creates a new payroll rather than reading a stored one. If the worker is found, the
        /// returned document holds either the PDF bytes in Data or a message in Error.
        /// </summary>
        public DocumentoType CalculateNomina(EmpresaType empresa, TrabajadorType trabajador, DateTime fechaInicio, DateTime fechaFin)
        {
            DocumentoType documento = new DocumentoType(FileType.pdf.ToString());
            // Both codes must match, with the company code reached through Empresa.Empresa; if
            // several workers match, only the first is used.
            var trabajadorEnt = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresa.Codigo && x.CodigoTrabajador == trabajador.Codigo);
            if (trabajadorEnt != null)
            {
                //crear nomina
                try
                {
                    // The period is widened to whole days, from the start of fechaInicio to the
                    // end of fechaFin; for example, 2 to 2 December covers all of 2 December.
                    var nominaDto = NominasService.CrearNomina(trabajadorEnt.Id, fechaInicio.StartOfDay(), fechaFin.EndOfDay(), null, true, true, true, false);
                    if (nominaDto != null)
                    {
                        // The file is chosen by the payroll's IdFicha; with no matching file, null
                        // is passed and the report is built as if the contract had no leaving
                        // date.
                        documento.Data = GetData(nominaDto, trabajadorEnt.Fichas.Where(x => x.Id == nominaDto.IdFicha).FirstOrDefault());
                    }
                    else
                    {
                        documento.Error = "No se ha podido realizar el cálculo";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from creating or rendering the payroll is reported through
                    // Error instead of propagating to the caller.
                    documento.Error = ex.Message;
                }
            }
            else
            {
                throw new Exception("No existe el trabajador");
            }

            return documento;
        }

        /// <summary>
        /// Unlike CalculateNomina, the dates are passed on unchanged, and only the first payroll
        /// returned for the period is rendered.
        /// </summary>
        public DocumentoType GetNomina(EmpresaType empresa, TrabajadorType trabajador, DateTime fechaInicio, DateTime fechaFin)
        {
            DocumentoType documento = new DocumentoType(FileType.pdf.ToString());
            var trabajadorEnt = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresa.Codigo && x.CodigoTrabajador == trabajador.Codigo);
            if (trabajadorEnt != null)
            {
                try
                {
                    var nominaDto = NominasService.ObtenerNominasDelPeriodo(fechaInicio, fechaFin, trabajadorEnt.Id).FirstOrDefault();
                    if (nominaDto != null)
                    {
                        documento.Data = GetData(nominaDto, trabajadorEnt.Fichas.Where(x => x.Id == nominaDto.IdFicha).FirstOrDefault());
                    }
                    else
                    {
                        documento.Error = "No existe nómina para el periodo seleccionado";
                    }
                }
                catch (Exception ex)
                {
                    documento.Error = ex.Message;
                }
            }
            else
            {
                throw new Exception("No existe el trabajador");
            }

            return documento;
        }

        private byte[] GetData(Ralrolio.Evolution.Laboral.Application.Dto.Nominas.NominaDto dto, Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha)
        {
            var report = GetReport(dto, ficha);
            // The export path is built from the payroll date, the company, work center and worker
            // identifiers, the file number and the worker's NIF/NIE.
            var path = GetFilePath(dto.FechaInicio, dto.NifCifEmpresa, dto.CodigoEmpresa, dto.CodigoCentroTrabajo, dto.CodigoTrabajador, dto.NumeroFicha, dto.NifNieTrabajador, "Nomina", ".pdf");

            report.ExportPDF(path);
            // The bytes are read into memory before the file is deleted, so the returned data does
            // not depend on the file staying on disk.
            var data = File.ReadAllBytes(path);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            return data;
        }

        private static ReportBase GetReport(Ralrolio.Evolution.Laboral.Application.Dto.Nominas.NominaDto dto, Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha)
        {
            var report = new ReportBase();
            report.CreateDocument();
            var nominaHelper = new ReciboNominaHelper();
            // The flag is true only when a file exists and its contract data has a FechaBaja
            // value.
            var tempNomina = nominaHelper.GetReportNotificacionFinContratoFiniquitoNomina(dto, ficha != null && ficha.DatosContrato.FechaBaja.HasValue);
            // The helper's pages are copied into the document created above, which is the one
            // exported to PDF.
            report.Pages.AddRange(tempNomina.Pages);
            return report;
        }

        /// <summary>
        /// Manual run for one fixed company, worker and day. It writes the PDF to the temp folder
        /// and deletes it again afterwards; a calculation that fails throws with its error.
        /// </summary>
        public void PruebaCalculateNomina()
        {
            EmpresaType empresaType = new EmpresaType() { Codigo = "EJ1" };
            DateTime desde = new DateTime(2021, 12, 2);
            DateTime hasta = new DateTime(2021, 12, 2);

            // Start and end are the same day, which CalculateNomina widens to that whole day.
            var doc = this.CalculateNomina(empresaType, new TrabajadorType() { Codigo = "29" }, desde, hasta);
            if (!string.IsNullOrEmpty(doc.Error))
            {
                throw new Exception(doc.Error);
            }

            var savePath = Path.Combine(Path.GetTempPath(), "prueba.pdf");
            File.WriteAllBytes(savePath, doc.Data);

            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
        }
    }
}
