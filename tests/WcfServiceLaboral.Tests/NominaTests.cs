/*
 * Tests payslip calculation and retrieval over SOAP. Amounts are checked in the PDF text read back
 * with PdfTexto. Calculation problems come back in the document's Error field, and an unknown
 * worker comes back as a fault.
 */
using System;
using System.ServiceModel;
using Ralrolio.Evolution.Services.DataContract;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>CalculateNomina and GetNomina over SOAP, and the calculation's rules.</summary>
    [Collection("Servicio")]
    public class NominaTests
    {
        private readonly IServiceCalculoNomina cliente;

        public NominaTests(ServicioFixture servicio)
        {
            this.cliente = servicio.Cliente<IServiceCalculoNomina>("/ServiceCalculoNomina.svc");
        }

        /// <summary>
        /// Formats an amount with two decimals, matching the figures printed in the payslip PDF.
        /// </summary>
        private static string Importe(decimal importe)
        {
            return string.Format("{0:0.00}", importe);
        }

        [Fact]
        public void CalculateNominaReturnsTheWorkersPayslipAsPdf()
        {
            // The worker and company are passed by code only, so the service resolves seed worker
            // 29 itself.
            var documento = this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2021, 12, 1), new DateTime(2021, 12, 31));

            Assert.Null(documento.Error);
            var texto = PdfTexto.Leer(documento.Data);
            Assert.Contains("Trabajador: 29 MARÍA PÉREZ SANZ", texto);
            Assert.Contains("01/12/2021 a 31/12/2021", texto);
            Assert.Contains("TOTAL DEVENGADO: " + Importe(650m), texto);
            // The net amount is 650 minus 41.60 minus 13, which is 595.40.
            Assert.Contains("LÍQUIDO A PERCIBIR: " + Importe(650m - 41.60m - 13m), texto);
            Assert.Contains("NOTIFICACIÓN DE FIN DE CONTRATO", texto);

            var unDia = PdfTexto.Leer(this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2021, 12, 2), new DateTime(2021, 12, 2)).Data);
            // A one-day period pays a thirtieth of the month: 650 / 30 = 21.666…, printed as
            // 21.67.
            Assert.Contains("TOTAL DEVENGADO: " + Importe(21.67m), unDia);
            // A period the service cannot calculate returns this Error instead of a fault.
            Assert.Equal("No se ha podido realizar el cálculo", this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2022, 6, 1), new DateTime(2022, 6, 30)).Error);
        }

        [Fact]
        public void GetNominaReturnsTheStoredPayslipOrSaysThereIsNone()
        {
            var empresa = new EmpresaType { Codigo = "1101" };
            var trabajador = new TrabajadorType { Codigo = "1" };
            // Calculates the month first so there is a stored payslip. The query that follows
            // covers only part of that month.
            this.cliente.CalculateNomina(empresa, trabajador, new DateTime(2022, 3, 1), new DateTime(2022, 3, 31));

            var documento = this.cliente.GetNomina(empresa, trabajador, new DateTime(2022, 3, 10), new DateTime(2022, 3, 20));
            Assert.Contains("TOTAL DEVENGADO: " + Importe(1100m), PdfTexto.Leer(documento.Data));
            Assert.Equal("No existe nómina para el periodo seleccionado", this.cliente.GetNomina(empresa, trabajador, new DateTime(2019, 1, 1), new DateTime(2019, 1, 31)).Error);
            // A missing period comes back in Error, while an unknown worker throws a
            // FaultException.
            Assert.Equal("No existe el trabajador", Assert.Throws<FaultException>(() => this.cliente.GetNomina(empresa, new TrabajadorType { Codigo = "404" }, DateTime.Today, DateTime.Today)).Message);
        }

        [Fact]
        public void PruebaCalculateNominaRuns()
        {
            // Passes as long as the sample calculation throws nothing.
            new ServiceCalculoNomina().PruebaCalculateNomina();
        }
    }
}
