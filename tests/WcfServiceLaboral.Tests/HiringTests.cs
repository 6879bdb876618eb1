/*
 * Tests drive SaveOrUpdateContratacion, either through a SOAP client from the shared
 * ServicioFixture or on a ServiceTrabajador created in process. Each request starts from
 * NuevoTrabajador and is then altered. Results are checked on the returned data contract and,
 * through Entidad, on the stored Trabajador entity read straight from the repository. A request
 * without a Codigo creates a new EJ1 worker in the shared data, so expected codes are computed
 * from the current data rather than fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Services.DataContract;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>SaveOrUpdateContratacion over SOAP, its rules, its refusals and the sample runs.</summary>
    [Collection("Servicio")]
    public class HiringTests
    {
        /// <summary>
        /// Proxy for the worker service endpoint, built once per test class instance from the
        /// fixture.
        /// </summary>
        private readonly IServiceTrabajador cliente;

        public HiringTests(ServicioFixture servicio)
        {
            this.cliente = servicio.Cliente<IServiceTrabajador>("/ServiceTrabajador.svc");
        }

        /// <summary>
        /// Reads the stored entity behind a returned worker by company code EJ1 and worker code.
        /// Single throws if no worker or several workers match, so the worker must already be saved
        /// under EJ1.
        /// </summary>
        private static Trabajador Entidad(TrabajadorType trabajador)
        {
            return ContainerBootstrapper.Resolve<IRepositoryFactory>().GetAll<Trabajador>().Single(x => x.Empresa.Empresa.Codigo == "EJ1" && x.CodigoTrabajador == trabajador.Codigo);
        }

        /// <summary>
        /// Builds an EJ1 worker with no Codigo, a NIF, NAF, country and birth date, and one ficha
        /// starting on alta at 20 hours a week. The ficha is paid by transfer to a single worker
        /// account. Every test starts from this valid request and changes one thing. It is internal
        /// so ListadosTests can reuse it.
        /// </summary>
        internal static TrabajadorType NuevoTrabajador(DateTime alta)
        {
            var trabajador = new TrabajadorType { Empresa = new EmpresaType { Codigo = "EJ1" }, Nombre = "Ana", Apellido = "Ruiz", NifCif = "X1234567L", NAF = "281234567890", CodigoPais = 724, FechaNacimiento = new DateTime(1990, 3, 4) };
            trabajador.Fichas.Add(new FichaType
            {
                DatosIdentificacion = new DatosIdentificacionType
                {
                    Domicilio = new DomicilioType { TipoVia = new TipoViaType { Codigo = "CALLE" }, NombreVia = "Sol", Numero = "3", Provincia = new ProvinciaType { Codigo = "28" }, Poblacion = new PoblacionType { Codigo = "28092" } },
                    CentroTrabajo = new CentroType { Codigo = "0" },
                    ConvenioColectivo = new ConvenioType { Codigo = "0", Anyo = "2019" },
                    CategoriaConvenio = new CategoriaType { Codigo = 1, Anyo = 2019 },
                    CodigoCNO = new CodigoCNOType { Codigo = "5120", CodigoGrupo = "51" }
                },
                DatosContrato = new DatosContratoType { FechaAlta = alta, HorasTrabajoSemana = 20 },
                FormasPago = new FormasPagoType
                {
                    FormaPago = FormaPagoEnumType.TRANSFERENCIA,
                    CuentaPagoCentro = new CuentaBancoType { CodigoCuenta = "ES0000000000000000000001" },
                    CuentasTrabajador = new List<CuentaBancoTrabajadorType> { new CuentaBancoTrabajadorType { CodigoCuenta = "ES7621000000000000000077" } }
                }
            });
            return trabajador;
        }

        [Fact]
        public void NewWorkerIsHiredWithTheNextCodeAndTheCategoryConcepts()
        {
            // The expected code is one more than the highest numeric worker code in EJ1. For
            // example, codes 8 and 29 give 30. int.Parse throws if any code there is not numeric.
            var siguiente = this.cliente.GetTrabajadoresByCodigoEmpresa("EJ1").Max(x => int.Parse(x.Codigo)) + 1;

            var guardado = this.cliente.SaveOrUpdateContratacion(NuevoTrabajador(new DateTime(2022, 1, 10)));

            Assert.Equal(siguiente.ToString(), guardado.Codigo);
            Assert.Equal(1, guardado.Fichas.Single().Numero);
            var leido = this.cliente.GetTrabajadorByCodigoEmpresaByCodigoTrabajador("EJ1", guardado.Codigo);
            // Ana is sent and ANA is read back, so the service stores the name in upper case.
            Assert.Equal(("ANA", "X1234567L", 20m), (leido.Nombre, leido.NifCif, leido.Fichas[0].DatosContrato.HorasTrabajoSemana.Value));
            Assert.Equal("ES7621000000000000000077", leido.Fichas[0].FormasPago.CuentasTrabajador.Single().CodigoCuenta);

            // The request carries no salary concepts, seniority percentage, bank BIC or document
            // type, so these values must be filled in by the service. The concept amounts are
            // compared in stored order.
            var ficha = Entidad(guardado).Fichas.Single();
            Assert.Equal(new decimal?[] { 600m, 50m }, ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador.Select(x => x.ImporteReducido));
            Assert.Equal(3m, ficha.DatosConceptosSalariales.PorcentajeAntiguedad);
            Assert.Equal("CAIXESBBXXX", ficha.DatosParametros.FormasPago.DatosCCCPago.Single().Banco.SWIFTBIC);
            Assert.Equal(Ralrolio.Evolution.Domain.Entities.Maestros.TipoDocumentoNifEnum.NIE, Entidad(guardado).TipoDocumento.Value);
        }

        [Fact]
        public void ExistingWorkerGetsASecondFicheAndUpdatesTheFirst()
        {
            var guardado = this.cliente.SaveOrUpdateContratacion(NuevoTrabajador(new DateTime(2022, 1, 10)));

            var otra = NuevoTrabajador(new DateTime(2023, 2, 1));
            // Reusing the returned Codigo targets the same worker. The ficha's Numero is left
            // unset, so it is added as ficha 2 instead of replacing ficha 1.
            otra.Codigo = guardado.Codigo;
            otra.Fichas[0].PrecioHora = 9.5m;
            var conDos = this.cliente.SaveOrUpdateContratacion(otra);
            Assert.Equal(new[] { 1, 2 }, conDos.Fichas.Select(x => x.Numero));
            Assert.Equal(9.5m, conDos.Fichas[1].PrecioHora);

            // Setting Numero to 1 points the save at the existing first ficha, which is why the
            // ficha count stays at 2.
            var cambio = NuevoTrabajador(new DateTime(2022, 1, 10));
            cambio.Codigo = guardado.Codigo;
            cambio.Fichas[0].Numero = 1;
            cambio.Fichas[0].DatosContrato.FechaBaja = new DateTime(2022, 4, 30);
            var actualizado = this.cliente.SaveOrUpdateContratacion(cambio);
            Assert.Equal(2, actualizado.Fichas.Count);
            // Only the date parts are compared, so any time of day returned with FechaBaja does
            // not matter.
            Assert.Equal(new DateTime(2022, 4, 30).Date, actualizado.Fichas.Single(x => x.Numero == 1).DatosContrato.FechaBaja.Value.Date);
            // The lambda reads the entity again on each call, so it reflects the most recent save.
            // Condition 04 is true while ficha 1 has an end date.
            Func<bool?> eventual = () => Entidad(guardado).Fichas[0].DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.Single(x => x.CondicionCalculo.Codigo == "04").IsApplied;
            Assert.True(eventual());

            // Clearing the end date and saving again turns condition 04 into null, not false.
            cambio.Fichas[0].DatosContrato.FechaBaja = null;
            this.cliente.SaveOrUpdateContratacion(cambio);
            Assert.Null(eventual());
        }

        /// <summary>
        /// dias is the contract length counting both the start and end day, and null means no end
        /// date. With 3 days, condition 05 is true. With 90 days it is null. The short-duration
        /// withholding flag holds for 3 and 90 days but not for 400 days or for an open contract.
        /// </summary>
        [Theory]
        [InlineData(3, true, true)]
        [InlineData(90, null, true)]
        [InlineData(400, null, false)]
        [InlineData(null, null, false)]
        public void EndDateSetsTheTemporaryContractConditionsAndTheShortContractWithholding(int? dias, bool? condicion05, bool duracionInferiorAnyo)
        {
            var alta = new DateTime(2022, 3, 1);
            var trabajador = NuevoTrabajador(alta);
            // One is subtracted because the start day counts. dias 3 ends two days after alta.
            trabajador.Fichas[0].DatosContrato.FechaBaja = dias.HasValue ? alta.AddDays(dias.Value - 1) : (DateTime?)null;

            // This test calls the service class in process instead of over SOAP, then reads the
            // stored ficha for its conditions and withholding data.
            var ficha = Entidad(new ServiceTrabajador().SaveOrUpdateContratacion(trabajador)).Fichas.Single();

            // ToDictionary throws on a duplicate code, and each indexer below throws if the code
            // is missing. The ficha must therefore carry conditions 03, 04 and 05 even when they
            // are not applied.
            var condiciones = ficha.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.ToDictionary(x => x.CondicionCalculo.Codigo, x => x.IsApplied);
            Assert.Equal(condicion05, condiciones["05"]);
            Assert.Null(condiciones["03"]);
            Assert.Equal(dias.HasValue ? true : (bool?)null, condiciones["04"]);
            Assert.Equal(duracionInferiorAnyo, ficha.DatosIrpf.SituacionLaboralDuracionInferiorAnyo);
            // The 2 percent applies exactly when the short-duration flag is set. Otherwise the
            // percentage stays null.
            Assert.Equal(duracionInferiorAnyo ? 2m : (decimal?)null, ficha.DatosIrpf.PorcentajeAplicado);
        }

        /// <summary>
        /// Each row spoils a single field of the valid request, so the fault message identifies one
        /// rule. The message is compared as a whole.
        /// </summary>
        [Theory]
        [InlineData("empresa", "No existe la empresa")]
        [InlineData("nombre", "El nombre es obligatorio")]
        [InlineData("nacimiento", "La fecha de nacimiento es obligatoria")]
        [InlineData("pais", "La nacionalidad es obligatoria")]
        [InlineData("centro", "Centro de trabajo no encontrado. El centro de trabajo es obligatorio")]
        [InlineData("convenio", "Convenio colectivo no encontrado. El convenio colectivo es obligatorio")]
        [InlineData("categoria", "Categoría no encontrada. La categoría es obligatoria")]
        [InlineData("horas", "Es obligatorio informar las horas de presencia al menos un día de la semana")]
        [InlineData("baja", "La fecha de baja debe ser posterior a la fecha de alta")]
        [InlineData("cuenta", "Es obligatorio informar la cuenta de banco del trabajador si la forma de pago es por transferencia")]
        public void EachRefusalComesBackAsAFaultWithItsMessage(string caso, string mensaje)
        {
            var trabajador = NuevoTrabajador(new DateTime(2022, 1, 10));
            var ficha = trabajador.Fichas[0];
            // convenio keeps code 0 but changes the year, and categoria uses a code outside that
            // convenio. baja ends one day before alta. cuenta leaves a transfer with no worker
            // account.
            switch (caso)
            {
                case "empresa": trabajador.Empresa.Codigo = "NOEXISTE"; break;
                case "nombre": trabajador.Nombre = ""; break;
                case "nacimiento": trabajador.FechaNacimiento = null; break;
                case "pais": trabajador.CodigoPais = 999; break;
                case "centro": ficha.DatosIdentificacion.CentroTrabajo.Codigo = "9"; break;
                case "convenio": ficha.DatosIdentificacion.ConvenioColectivo.Anyo = "2018"; break;
                case "categoria": ficha.DatosIdentificacion.CategoriaConvenio.Codigo = 7; break;
                case "horas": ficha.DatosContrato.HorasTrabajoSemana = null; break;
                case "baja": ficha.DatosContrato.FechaBaja = new DateTime(2022, 1, 9); break;
                case "cuenta": ficha.FormasPago.CuentasTrabajador.Clear(); break;
            }

            // Refusals reach the client as a FaultException, not as an error field on the returned
            // worker.
            var fault = Assert.Throws<FaultException>(() => this.cliente.SaveOrUpdateContratacion(trabajador));
            Assert.Equal(mensaje, fault.Message);
        }

        [Fact]
        public void SampleRunsSaveAgainstTheSeedData()
        {
            // The sample methods run on an in-process service against the seed data, so these
            // values are set by the samples and the seed, not by this test.
            var servicio = new ServiceTrabajador();

            var nuevo = servicio.PruebaNewContratacion();
            Assert.Equal(4m, nuevo.Fichas.Single().DatosContrato.HorasTrabajoSemana);
            Assert.Equal(15m, nuevo.Fichas.Single().PrecioHora);

            var anyadido = servicio.PruebaAddContratacion();
            Assert.Equal("8", anyadido.Codigo);
            Assert.Contains(anyadido.Fichas, x => x.DatosContrato.FechaAlta == new DateTime(2021, 11, 4));

            // The update sample ends ficha 1 on the day it runs, which is why the expected date is
            // DateTime.Today.
            var actualizado = servicio.PruebaUpdateContratacion();
            var fichaUno = actualizado.Fichas.Single(x => x.Numero == 1);
            Assert.Equal(DateTime.Today, fichaUno.DatosContrato.FechaBaja.Value.Date);
        }
    }
}
