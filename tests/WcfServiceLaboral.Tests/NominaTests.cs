using System;
using System.Linq;
using System.ServiceModel;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Laboral.Application.Dto.Nominas;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Nominas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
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

        private static string Importe(decimal importe)
        {
            return string.Format("{0:0.00}", importe);
        }

        private static NominaDto Calcular(string empresa, string codigo, DateTime desde, DateTime hasta)
        {
            var trabajador = ContainerBootstrapper.Resolve<IRepositoryFactory>().GetAll<Trabajador>().Single(x => x.Empresa.Empresa.Codigo == empresa && x.CodigoTrabajador == codigo);
            return ContainerBootstrapper.Resolve<INominasService>().CrearNomina(trabajador.Id, desde, hasta.AddDays(1).AddTicks(-1), null, true, true, false, false);
        }

        [Fact]
        public void CalculateNominaReturnsTheWorkersPayslipAsPdf()
        {
            var documento = this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2021, 12, 1), new DateTime(2021, 12, 31));

            Assert.Null(documento.Error);
            var texto = PdfTexto.Leer(documento.Data);
            Assert.Contains("Trabajador: 29 MARÍA PÉREZ SANZ", texto);
            Assert.Contains("01/12/2021 a 31/12/2021", texto);
            Assert.Contains("TOTAL DEVENGADO: " + Importe(650m), texto);
            Assert.Contains("LÍQUIDO A PERCIBIR: " + Importe(650m - 41.60m - 13m), texto);
            Assert.Contains("NOTIFICACIÓN DE FIN DE CONTRATO", texto);

            var unDia = PdfTexto.Leer(this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2021, 12, 2), new DateTime(2021, 12, 2)).Data);
            Assert.Contains("TOTAL DEVENGADO: " + Importe(21.67m), unDia);
        }

        [Fact]
        public void GetNominaReturnsTheStoredPayslipOrSaysThereIsNone()
        {
            var empresa = new EmpresaType { Codigo = "1101" };
            var trabajador = new TrabajadorType { Codigo = "1" };
            this.cliente.CalculateNomina(empresa, trabajador, new DateTime(2022, 3, 1), new DateTime(2022, 3, 31));

            var documento = this.cliente.GetNomina(empresa, trabajador, new DateTime(2022, 3, 10), new DateTime(2022, 3, 20));
            Assert.Contains("TOTAL DEVENGADO: " + Importe(1100m), PdfTexto.Leer(documento.Data));
            Assert.Equal("No existe nómina para el periodo seleccionado", this.cliente.GetNomina(empresa, trabajador, new DateTime(2019, 1, 1), new DateTime(2019, 1, 31)).Error);
            Assert.Equal("No existe el trabajador", Assert.Throws<FaultException>(() => this.cliente.GetNomina(empresa, new TrabajadorType { Codigo = "404" }, DateTime.Today, DateTime.Today)).Message);
        }

        [Fact]
        public void ConceptsAreProratedByDaysOutOf30AndReducedWhenPartTime()
        {
            Assert.Equal(650m, Calcular("EJ1", "29", new DateTime(2021, 12, 1), new DateTime(2021, 12, 31)).TotalDevengado);
            Assert.Equal(1100m * 10 / 30, Calcular("1101", "1", new DateTime(2022, 3, 1), new DateTime(2022, 3, 10)).TotalDevengado, 2);
        }

        [Fact]
        public void UnemploymentRateIsHigherWhenTheContractHasAnEndDate()
        {
            var temporal = Calcular("EJ1", "29", new DateTime(2021, 12, 1), new DateTime(2021, 12, 31));
            Assert.Contains(temporal.Lineas, x => x.EsDeduccion && x.Descripcion.StartsWith("Desempleo") && x.Importe == 10.40m);
            Assert.Equal(650m - (30.55m + 10.40m + 0.65m) - 13m, temporal.LiquidoPercibir);

            var indefinido = Calcular("1101", "1", new DateTime(2022, 3, 1), new DateTime(2022, 3, 31));
            Assert.Contains(indefinido.Lineas, x => x.EsDeduccion && x.Descripcion.StartsWith("Desempleo") && x.Importe == 17.05m);
            Assert.Equal(1100m - (51.70m + 17.05m + 1.10m) - 110m, indefinido.LiquidoPercibir);
        }

        [Fact]
        public void ContractEndInsideThePeriodLimitsTheDaysAndAddsTheSettlement()
        {
            var nomina = Calcular("EJ1", "29", new DateTime(2022, 5, 15), new DateTime(2022, 6, 15));
            Assert.Equal(17, nomina.Dias);
            Assert.Contains(nomina.Recibos, x => x.Descripcion.StartsWith("FINIQUITO"));
            Assert.Null(Calcular("EJ1", "29", new DateTime(2022, 6, 1), new DateTime(2022, 6, 30)));
            Assert.Equal("No se ha podido realizar el cálculo", this.cliente.CalculateNomina(new EmpresaType { Codigo = "EJ1" }, new TrabajadorType { Codigo = "29" }, new DateTime(2022, 6, 1), new DateTime(2022, 6, 30)).Error);
        }

        [Fact]
        public void HourlyPriceIsPaidForThePresenceHoursOfTheDaysWorked()
        {
            var contratado = new ServiceTrabajador().PruebaNewContratacion();
            var hoy = DateTime.Today;
            var finMes = new DateTime(hoy.Year, hoy.Month, DateTime.DaysInMonth(hoy.Year, hoy.Month));
            var jueves = Enumerable.Range(0, (finMes - hoy).Days + 1).Count(x => hoy.AddDays(x).DayOfWeek == DayOfWeek.Thursday);

            var nomina = Calcular("EJ1", contratado.Codigo, hoy, finMes);

            Assert.Equal(jueves * 4 * 15m, nomina.Lineas.Where(x => x.Descripcion.Contains(" h x ")).Sum(x => x.Importe));
        }

        [Fact]
        public void PruebaCalculateNominaRuns()
        {
            new ServiceCalculoNomina().PruebaCalculateNomina();
        }
    }
}
