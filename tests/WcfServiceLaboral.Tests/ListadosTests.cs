/*
 * Tests the payment and listing documents of the process service. They are built from payslips
 * that each test first creates: DosTrabajadoresConNomina saves two fresh EJ1 workers through the
 * worker service and calculates a month's payslip for each. NominaDe then reads the stored Nomina
 * entity, so expected figures come from the calculation and not from constants. PDF output is read
 * back with PdfTexto, and the SEPA file is parsed as XML. Refusals here come back in the
 * document's Error field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Laboral.Domain.Entities.Nominas;
using Ralrolio.Evolution.Services.DataContract;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>Withholding certificate, SEPA transfer and listings from the calculated payslips.</summary>
    [Collection("Servicio")]
    public class ListadosTests
    {
        /// <summary>
        /// The company passed to calculations and certificate requests. The NifCif is included
        /// because the certificate's not-found message quotes it.
        /// </summary>
        private static readonly EmpresaType Ej1 = new EmpresaType { Codigo = "EJ1", NifCif = "B00000001" };
        /// <summary>
        /// Start of the month used both as each contract's start date and as the payslip period
        /// start.
        /// </summary>
        private static readonly DateTime Diciembre = new DateTime(2021, 12, 1);
        /// <summary>
        /// Kept so tests can open clients for other service endpoints besides the process service.
        /// </summary>
        private readonly ServicioFixture servicio;
        private readonly IServiceProcesos cliente;

        public ListadosTests(ServicioFixture servicio)
        {
            this.servicio = servicio;
            this.cliente = servicio.Cliente<IServiceProcesos>("/ServiceProcesos.svc");
        }

        /// <summary>Two new workers of EJ1 (20 and 30 hours a week) with their December 2021 payslips.</summary>
        private List<TrabajadorType> DosTrabajadoresConNomina()
        {
            var trabajadores = this.servicio.Cliente<IServiceTrabajador>("/ServiceTrabajador.svc");
            var resultado = new List<TrabajadorType>();
            foreach (var horas in new[] { 20m, 30m })
            {
                var trabajador = HiringTests.NuevoTrabajador(Diciembre);
                // Gives each worker a distinct NIF built from Y, seven hex characters of a new
                // Guid, and Z. The certificate looks workers up by NIF.
                trabajador.NifCif = "Y" + Guid.NewGuid().ToString("N").Substring(0, 7) + "Z";
                trabajador.Fichas[0].DatosContrato.HorasTrabajoSemana = horas;
                // The saved worker replaces the request so it carries the assigned Codigo and the
                // Id that NominaDe matches on.
                trabajador = trabajadores.SaveOrUpdateContratacion(trabajador);
                // Calculates the full month. The returned document is discarded, because only the
                // stored Nomina is checked.
                this.servicio.Cliente<IServiceCalculoNomina>("/ServiceCalculoNomina.svc").CalculateNomina(Ej1, trabajador, Diciembre, new DateTime(2021, 12, 31));
                resultado.Add(trabajador);
            }

            return resultado;
        }

        private static Nomina NominaDe(TrabajadorType trabajador)
        {
            // Single throws unless the worker has exactly one payslip starting in 2021, so each
            // worker may be calculated only once for that year.
            return ContainerBootstrapper.Resolve<IRepositoryFactory>().GetAll<Nomina>().Single(x => x.Trabajador.Id == trabajador.Id && x.FechaInicio.Year == 2021);
        }

        [Fact]
        public void SepaTransferPaysEachPayslipFromTheCentroAccount()
        {
            var trabajadores = DosTrabajadoresConNomina();

            var documento = this.cliente.GetPagoTransferenciaSEPA(trabajadores, Diciembre, new DateTime(2021, 12, 28));

            XNamespace pain = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
            var xml = XDocument.Parse(Encoding.UTF8.GetString(documento.Data));
            // Each worker is expected to be paid the payslip's net plus the net of its extra-pay
            // receipts. A net of 500 with one receipt of 100 would be paid as 600. The amounts are
            // listed in worker order.
            var esperados = trabajadores.Select(NominaDe).Select(x => x.LiquidoPercibir + x.RecibosPagaExtra.Sum(r => r.LiquidoPercibir)).ToList();
            // Amounts are parsed with the invariant culture because XML decimals use a dot.
            Assert.Equal(esperados, xml.Descendants(pain + "InstdAmt").Select(x => decimal.Parse(x.Value, CultureInfo.InvariantCulture)));
            // First takes the earliest CtrlSum in document order, which must equal the sum of all
            // transfers. NbOfTxs counts one transfer per worker.
            Assert.Equal(esperados.Sum(), decimal.Parse(xml.Descendants(pain + "CtrlSum").First().Value, CultureInfo.InvariantCulture));
            Assert.Equal("2", xml.Descendants(pain + "NbOfTxs").First().Value);
            // There is a single debtor account, the centro's pay account. Every creditor account
            // is the worker account set by NuevoTrabajador.
            Assert.Equal("ES0000000000000000000001", xml.Descendants(pain + "DbtrAcct").Single().Value);
            Assert.All(xml.Descendants(pain + "CdtrAcct"), x => Assert.Equal("ES7621000000000000000077", x.Value));
        }

        /// <summary>
        /// Each row breaks seed worker 29 so that one payment condition fails. The service then
        /// returns no Data and an Error whose end is the given message, without throwing a fault.
        /// </summary>
        [Theory]
        [InlineData("efectivo", "tiene configurado pago en efectivo")]
        [InlineData("sinFicha", "no tiene asociada una ficha")]
        [InlineData("sinCuenta", "no tiene informada la cuenta de pago")]
        public void SepaTransferRefusesWorkersItCannotPay(string caso, string mensaje)
        {
            var trabajador = this.servicio.Cliente<IServiceTrabajador>("/ServiceTrabajador.svc").GetTrabajadorByCodigoEmpresaByCodigoTrabajador("EJ1", "29");
            switch (caso)
            {
                case "efectivo": trabajador.Fichas[0].FormasPago.FormaPago = FormaPagoEnumType.Efectivo; break;
                case "sinFicha": trabajador.Fichas = new List<FichaType>(); break;
                case "sinCuenta": trabajador.Fichas[0].FormasPago.CuentasTrabajador = new List<CuentaBancoTrabajadorType>(); break;
            }

            var documento = this.cliente.GetPagoTransferenciaSEPA(new List<TrabajadorType> { trabajador }, Diciembre, Diciembre);
            Assert.EndsWith(mensaje, documento.Error);
            Assert.Null(documento.Data);
        }

        [Fact]
        public void WithholdingCertificateSumsTheYearsPayslips()
        {
            var trabajador = DosTrabajadoresConNomina()[1];
            // Gives the request the company NifCif that the not-found message below quotes.
            trabajador.Empresa = Ej1;
            var nomina = NominaDe(trabajador);

            // false asks for the resident form and true for the non-resident one. The figures must
            // match the stored payslip, formatted with two decimals.
            var residente = PdfTexto.Leer(this.cliente.GetCertificadoRetencionTrabajador(trabajador, false, 2021).Data);
            Assert.Contains("Ejercicio: 2021", residente);
            Assert.Contains(string.Format("Percepciones íntegras: {0:0.00}", nomina.TotalPercepciones), residente);
            Assert.Contains(string.Format("Cotizaciones a la Seguridad Social: {0:0.00}", nomina.SeguridadSocial), residente);
            Assert.Contains("(NO RESIDENTES)", PdfTexto.Leer(this.cliente.GetCertificadoRetencionTrabajador(trabajador, true, 2021).Data));
            // This new worker has no payslips in 2019, so that year's withholdings print as 0.00.
            Assert.Contains(string.Format("Retenciones practicadas: {0:0.00}", 0m), PdfTexto.Leer(this.cliente.GetCertificadoRetencionTrabajador(trabajador, false, 2019).Data));

            trabajador.NifCif = "00000000A";
            // An unknown NIF comes back in Error, not as a fault.
            Assert.Equal("No existe el trabajador con NIF 00000000A en la empresa B00000001", this.cliente.GetCertificadoRetencionTrabajador(trabajador, false, 2021).Error);
        }

        [Fact]
        public void PayrollListingsShowEachWorkersFigures()
        {
            var trabajadores = DosTrabajadoresConNomina();
            // Uses the full company record returned by GetEmpresas rather than a code-only
            // EmpresaType.
            var empresa = this.servicio.Cliente<IServiceTrabajador>("/ServiceTrabajador.svc").GetEmpresas().Single(x => x.Codigo == "EJ1");

            var resumen = PdfTexto.Leer(this.cliente.GetListadoResumenNomina(empresa, trabajadores, Diciembre).Data);
            var retenciones = PdfTexto.Leer(this.cliente.GetListadoRetenciones(empresa).Data);

            foreach (var trabajador in trabajadores)
            {
                var nomina = NominaDe(trabajador);
                // Both workers share the name ANA RUIZ, so each line is told apart by the worker
                // code. The full month shows 30 days.
                Assert.Contains(string.Format("{0} ANA RUIZ: días 30, devengado {1:0.00}, S.S. {2:0.00}", trabajador.Codigo, nomina.TotalDevengado, nomina.SeguridadSocial), resumen);
                Assert.Contains(string.Format("{0} ANA RUIZ ({1}): percepciones {2:0.00}", trabajador.Codigo, trabajador.NifCif, nomina.TotalPercepciones), retenciones);
            }
        }
    }
}
