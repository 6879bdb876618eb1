/*
 * Builds payroll outputs from workers already picked into TrabajadorListadoDto lists.
 * ListadoService writes a SEPA credit transfer XML to pay them and sums each worker's payslips
 * over a period. DeclaracionService prints a yearly withholding certificate PDF with one block per
 * worker. Both read Nomina entities through the repository factory. ListadoService gets the
 * factory in its constructor, while DeclaracionService needs WithRepositoryFactory called before
 * any print, or its first lookup meets a null field. The transfer XML is built in memory with LINQ
 * to XML and returned as a string; the certificate goes to the temp folder and its path is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Application.Dto.Bancos;
using Ralrolio.Evolution.Laboral.Application.Dto.Listados;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Certificados;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Listados;
using Ralrolio.Evolution.Laboral.Domain.Entities.Nominas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Enums.Listados;
using Ralrolio.Evolution.Reports;

namespace Ralrolio.Evolution.Laboral.Application.Services.Listados
{
    public class ListadoService : IListadoService
    {
        /// <summary>
        /// Every element of the transfer document is created in this namespace, so the root carries
        /// it as the default namespace and its children inherit it without a prefix.
        /// </summary>
        private static readonly XNamespace Pain = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
        private readonly IRepositoryFactory repositoryFactory;

        public ListadoService(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// A SEPA credit transfer file (pain.001.001.03): the debtor is the centro's account, and
        /// each listed worker gets one transfer of its amount with the concept text.
        /// </summary>
        public string GetXMLTransferenciasNorma34SEPA(DateTime fechaPago, List<TrabajadorListadoDto> trabajadores, CuentaBancoDto cuentaOrdenante, MetodoPagoNorma34SEPAEnum metodoPago, string concepto)
        {
            // Amounts always get two decimals and a dot, whatever the thread culture: 1234.5
            // becomes "1234.50" and 80 becomes "80.00".
            Func<decimal, string> importe = x => x.ToString("0.00", CultureInfo.InvariantCulture);
            // The list must hold at least one worker, because the company's CIF and name come from
            // the first entry. This one id, made unique by the second-level timestamp, serves as
            // message id, payment block id and prefix of every EndToEndId.
            var identificador = string.Format("NOMINAS-{0}-{1:yyyyMMddHHmmss}", trabajadores[0].CifEmpresa, DateTime.Now);
            // NbOfTxs and CtrlSum appear twice, in the group header and in the payment block, and
            // both come from these values so they agree. With three workers of 1000, 1200.5 and
            // 950, the count is "3" and the sum "3150.50".
            var numero = trabajadores.Count.ToString(CultureInfo.InvariantCulture);
            var total = importe(trabajadores.Sum(x => x.Importe));
            // One CdtTrfTxInf per worker, in list order. The zero-based index plus one gives
            // EndToEndIds ending in -1, -2, and so on, so each transfer in the file has its own
            // id, and all of them share the same concepto as remittance text.
            var transferencias = trabajadores.Select((x, i) => new XElement(Pain + "CdtTrfTxInf",
                new XElement(Pain + "PmtId", new XElement(Pain + "EndToEndId", string.Format("{0}-{1}", identificador, i + 1))),
                new XElement(Pain + "Amt", new XElement(Pain + "InstdAmt", new XAttribute("Ccy", "EUR"), importe(x.Importe))),
                new XElement(Pain + "CdtrAgt", new XElement(Pain + "FinInstnId", new XElement(Pain + "BIC", x.BIC))),
                new XElement(Pain + "Cdtr", new XElement(Pain + "Nm", x.NombreTrabajador)),
                new XElement(Pain + "CdtrAcct", new XElement(Pain + "Id", new XElement(Pain + "IBAN", x.IBAN))),
                new XElement(Pain + "RmtInf", new XElement(Pain + "Ustrd", concepto))));

            // The document holds a single payment block. The debtor name repeats the first
            // worker's company name, the debtor IBAN and BIC come from cuentaOrdenante, and the
            // codes SEPA, SALA and SLEV are fixed for every file.
            var documento = new XElement(Pain + "Document", new XElement(Pain + "CstmrCdtTrfInitn",
                new XElement(Pain + "GrpHdr",
                    new XElement(Pain + "MsgId", identificador),
                    new XElement(Pain + "CreDtTm", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                    new XElement(Pain + "NbOfTxs", numero),
                    new XElement(Pain + "CtrlSum", total),
                    new XElement(Pain + "InitgPty", new XElement(Pain + "Nm", trabajadores[0].NombreEmpresa))),
                new XElement(Pain + "PmtInf",
                    new XElement(Pain + "PmtInfId", identificador),
                    new XElement(Pain + "PmtMtd", "TRF"),
                    new XElement(Pain + "NbOfTxs", numero),
                    new XElement(Pain + "CtrlSum", total),
                    new XElement(Pain + "PmtTpInf", new XElement(Pain + "SvcLvl", new XElement(Pain + "Cd", "SEPA")), new XElement(Pain + "CtgyPurp", new XElement(Pain + "Cd", "SALA"))),
                    new XElement(Pain + "ReqdExctnDt", fechaPago.ToString("yyyy-MM-dd")),
                    new XElement(Pain + "Dbtr", new XElement(Pain + "Nm", trabajadores[0].NombreEmpresa)),
                    new XElement(Pain + "DbtrAcct", new XElement(Pain + "Id", new XElement(Pain + "IBAN", cuentaOrdenante.CodigoIban))),
                    new XElement(Pain + "DbtrAgt", new XElement(Pain + "FinInstnId", new XElement(Pain + "BIC", cuentaOrdenante.CodigoSwift))),
                    new XElement(Pain + "ChrgBr", "SLEV"),
                    transferencias)));
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), documento).ToString();
        }

        /// <summary>One row a listed worker: the sums of its fiche's payslips in the period.</summary>
        public IList<ResumenNominaDto> GetDatosResumenNominaDinamico(List<TrabajadorListadoDto> trabajadores, List<CentroListadoDto> centros, bool incluirDevengos, bool incluirDeducciones, bool incluirTotales, bool incluirBases, bool incluirCostes, TipoImportesDiasEnum tipoImportesDias, bool agruparPorCentro, DateTime fechaInicio, DateTime fechaFin, ModoSalidaEnum modoSalida, TipoSecuencia1Enum secuencia, bool opcion1, bool opcion2, bool opcion3, bool opcion4, bool opcion5, bool opcion6)
        {
            // Loads, once for all workers, every payslip that overlaps the period even partly. A
            // payslip running from mid-month before the start to mid-month inside the period still
            // counts, and it counts in full, since the sums below do not prorate.
            var nominas = this.repositoryFactory.GetAll<Nomina>().Where(x => x.FechaInicio <= fechaFin && x.FechaFin >= fechaInicio).ToList();
            return trabajadores.Select(t =>
            {
                // IdFichaReferida 0 takes all of the worker's fiches; any other value keeps only
                // the payslips of that fiche. A worker with no payslips gets a row of zeros, since
                // Sum over an empty sequence is 0.
                var suyas = nominas.Where(x => x.Trabajador.Id == t.Id && (t.IdFichaReferida == 0 || x.Ficha.Id == t.IdFichaReferida)).ToList();
                return new ResumenNominaDto
                {
                    CodigoTrabajador = t.CodigoTrabajador,
                    NombreTrabajador = t.NombreTrabajador,
                    Dias = suyas.Sum(x => x.Dias),
                    TotalDevengado = suyas.Sum(x => x.TotalDevengado),
                    SeguridadSocial = suyas.Sum(x => x.SeguridadSocial),
                    Irpf = suyas.Sum(x => x.Irpf),
                    LiquidoPercibir = suyas.Sum(x => x.LiquidoPercibir)
                };
            }).ToList();
        }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Certificados
{
    /// <summary>The yearly withholding certificate (IRPF) of workers, from their stored payslips.</summary>
    public class DeclaracionService : IDeclaracionService
    {
        private IRepositoryFactory repositoryFactory;

        public void WithRepositoryFactory(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        public string ImprimirCertificadoRetenciones(List<TrabajadorListadoDto> trabajadores, string fichero, int ejercicio)
        {
            // Residents get the bare heading; the two entry points differ only in the suffix
            // appended to the certificate title.
            return this.Imprimir(trabajadores, fichero, ejercicio, string.Empty);
        }

        public string ImprimirCertificadoRetencionesNoResidentes(List<TrabajadorListadoDto> trabajadores, string fichero, int ejercicio)
        {
            return this.Imprimir(trabajadores, fichero, ejercicio, " (NO RESIDENTES)");
        }

        /// <summary>One page a worker with the year's income, IRPF withheld and Social Security; returns the file's path.</summary>
        private string Imprimir(List<TrabajadorListadoDto> trabajadores, string fichero, int ejercicio, string modelo)
        {
            // One report collects a block per worker and is exported only after the loop, so an
            // exception on any worker leaves no file.
            var report = new ReportBase();
            report.CreateDocument();
            foreach (var listado in trabajadores)
            {
                // The worker is found by its NIF together with its company's CIF, so the same NIF
                // in another company is not picked up. The lookup runs against the repository once
                // per listed worker.
                var trabajador = this.repositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.NifCif == listado.NifCif && x.Empresa.Empresa.NifCif == listado.CifEmpresa);
                if (trabajador == null)
                {
                    // A listed worker missing from the store stops the whole print with this
                    // message instead of being skipped.
                    throw new Exception(string.Format("No existe el trabajador con NIF {0} en la empresa {1}", listado.NifCif, listado.CifEmpresa));
                }

                // The year comes from each payslip's start date, so a payslip starting in December
                // counts in that year even if it ends in January. A worker with no payslips still
                // gets a block with zero totals.
                var nominas = this.repositoryFactory.GetAll<Nomina>().Where(x => x.Trabajador == trabajador && x.FechaInicio.Year == ejercicio).ToList();
                var empresa = trabajador.Empresa.Empresa;
                report.AddLines(string.Format("CERTIFICADO DE RETENCIONES E INGRESOS A CUENTA DEL IRPF{0}", modelo), new[]
                {
                    string.Format("Ejercicio: {0}", ejercicio),
                    string.Format("Empresa: {0}   CIF: {1}", empresa.Nombre, empresa.NifCif),
                    string.Format("Trabajador: {0}   NIF: {1}", trabajador.NombreCompleto, trabajador.NifCif),
                    string.Format("Nóminas: {0}", nominas.Count),
                    string.Format("Percepciones íntegras: {0:0.00}", nominas.Sum(x => x.TotalPercepciones)),
                    string.Format("Retenciones practicadas: {0:0.00}", nominas.Sum(x => x.TotalRetencionesIrpf)),
                    string.Format("Cotizaciones a la Seguridad Social: {0:0.00}", nominas.Sum(x => x.SeguridadSocial))
                });
            }

            // The file goes to the system temp folder under the given name; if fichero is already
            // a rooted path, Path.Combine returns it unchanged.
            var path = Path.Combine(Path.GetTempPath(), fichero);
            report.ExportPDF(path);
            return path;
        }
    }
}
