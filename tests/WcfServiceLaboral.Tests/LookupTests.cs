/*
 * Tests the read-only lookups of the worker service over SOAP against the seed data: companies,
 * centros, convenios, categories, accounts, workers and master tables. Overloads that take codes
 * and overloads that take data-contract types are expected to answer alike. One test also fetches
 * each endpoint's WSDL over plain HTTP.
 */
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Services.DataContract;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>The lookups of ServiceTrabajador, called as a SOAP client calls them.</summary>
    [Collection("Servicio")]
    public class LookupTests
    {
        private readonly ServicioFixture servicio;
        private readonly IServiceTrabajador cliente;

        public LookupTests(ServicioFixture servicio)
        {
            this.servicio = servicio;
            this.cliente = servicio.Cliente<IServiceTrabajador>("/ServiceTrabajador.svc");
        }

        [Theory]
        [InlineData("/ServiceTrabajador.svc", "IServiceTrabajador")]
        [InlineData("/ServiceProcesos.svc", "IServiceProcesos")]
        [InlineData("/ServiceCalculoNomina.svc", "IServiceCalculoNomina")]
        public async System.Threading.Tasks.Task EachAddressAnswersItsWsdl(string ruta, string contrato)
        {
            // Plain HTTP GET of the endpoint's WSDL. The contract name must appear as a name
            // attribute.
            var wsdl = await new HttpClient().GetStringAsync(this.servicio.BaseUrl + ruta + "?wsdl");
            Assert.Contains("name=\"" + contrato + "\"", wsdl);
        }

        [Fact]
        public void GetEmpresasListsTheCompaniesWithTheirCentros()
        {
            var empresas = this.cliente.GetEmpresas();

            var ej1 = empresas.Single(x => x.Codigo == "EJ1");
            Assert.Equal("B00000001", ej1.NifCif);
            Assert.Equal("0", ej1.Centros.First().Codigo);
            Assert.Contains(empresas, x => x.Codigo == "1101" && x.NifCif == "A00001101");
        }

        [Fact]
        public void CompanyStructureGoesFromCentroToConvenioCategoriesAndAccount()
        {
            var centros = this.cliente.GetCentrosByCodigoEmpresa("EJ1");
            Assert.Equal("0", centros.First().Codigo);

            var convenio = this.cliente.GetConveniosByCodigoEmpresaCodigoCentro("EJ1", "0").Single();
            Assert.Equal(("0", "2019"), (convenio.Codigo, convenio.Anyo));
            // Categories of the convenio come back as codes 1 and 2, in that order.
            Assert.Equal(new[] { 1, 2 }, this.cliente.GetCategorias(convenio).Select(x => x.Codigo));

            var cuenta = this.cliente.GetCuentaBancoPagoNominaByCodigoEmpresaCodigoCentro("EJ1", "0");
            Assert.Equal("ES0000000000000000000001", cuenta.CodigoCuenta);

            var empresa = new EmpresaType { Codigo = "EJ1" };
            var centro = new CentroType { Codigo = "0" };
            // The EmpresaType and CentroType overloads, given only codes, must match the
            // code-based answers above.
            Assert.Equal(centros.Select(x => x.Codigo), this.cliente.GetCentrosByEmpresaType(empresa).Select(x => x.Codigo));
            Assert.Equal("2019", this.cliente.GetConveniosByEmpresaTypeCentroType(empresa, centro).Single().Anyo);
            Assert.Equal(cuenta.CodigoCuenta, this.cliente.GetCuentaBancoPagoNominaByEmpresaTypeCentroType(empresa, centro).CodigoCuenta);
        }

        [Fact]
        public void WorkersAreFoundByCompanyAndCodeOrNif()
        {
            var trabajadores = this.cliente.GetTrabajadoresByCodigoEmpresa("EJ1");
            // Seed worker 8 must come back with a ficha numbered 1, and no worker of another
            // company may appear in the list.
            Assert.Contains(trabajadores, x => x.Codigo == "8" && x.Fichas.Any(f => f.Numero == 1));
            Assert.Contains(trabajadores, x => x.Codigo == "29");
            Assert.DoesNotContain(trabajadores, x => x.Empresa.Codigo != "EJ1");

            var trabajador = this.cliente.GetTrabajadorByCodigoEmpresaByCodigoTrabajador("EJ1", "29");
            Assert.Equal("00000029Y", trabajador.NifCif);
            Assert.Equal("ES0000000000000000000001", trabajador.Fichas[0].FormasPago.CuentaPagoCentro.CodigoCuenta);
            Assert.Equal("29", this.cliente.GetTrabajadorByEmpresaNifCifTrabajador(new EmpresaType { Codigo = "EJ1" }, "00000029Y").Codigo);
            // An unknown worker code gives null rather than a fault. The last lookup gives null
            // because worker 29's NIF is searched for under company 1101.
            Assert.Null(this.cliente.GetTrabajadorByCodigoEmpresaByCodigoTrabajador("EJ1", "999"));
            Assert.Null(this.cliente.GetTrabajadorByCodigoEmpresaNifCifTrabajador("1101", "00000029Y"));
        }

        [Fact]
        public void MasterTablesAreFilteredAndOrderedAsTheCodeSays()
        {
            Assert.All(this.cliente.GetCodigosCNOByCodigoGrupo("51"), x => Assert.Equal("51", x.CodigoGrupo));
            Assert.Contains(this.cliente.GetCodigosCNO(), x => x.Codigo == "5220");
            Assert.Equal("Dependientes en tiendas y almacenes", this.cliente.GetGruposCodigosCNO()["52"]);
            // Province 28 has exactly these two towns, in this order. Looking the province up by
            // Id gives the same count.
            Assert.Equal(new[] { "MADRID", "MÓSTOLES" }, this.cliente.GetPoblacionesByCodigoProvincia("28").Select(x => x.Nombre));
            var madrid = this.cliente.GetProvincias().First(x => x.Codigo == "28");
            Assert.Equal(2, this.cliente.GetPoblacionesByIdProvincia(madrid.Id).Count);
            Assert.Equal("ESPAÑA", this.cliente.GetPaises().Single(x => x.Codigo == 724).Nombre);
            Assert.Contains(this.cliente.GetTiposVias(), x => x.Codigo == "CALLE");
            Assert.Equal("Bachillerato", this.cliente.GetTiposNivelFormativo()[TipoNivelFormativo.Bachillerato]);
            Assert.Contains(this.cliente.GetContratos(RegimenEnum.Agrario), x => x.Codigo == 501);
            var poblaciones = this.cliente.GetPoblaciones().Select(x => x.Nombre).ToList();
            // Checks that the full town list is already in the order OrderBy gives with its
            // default string comparer.
            Assert.Equal(poblaciones.OrderBy(x => x), poblaciones);
        }

        [Fact]
        public void TariffGroupsComeFromTheCentroRegimeAndFailWithoutOne()
        {
            var centro = this.cliente.GetCentrosByCodigoEmpresa("EJ1").First();
            // The General regime has 11 tariff groups. The tenth entry, at index 9, has code 10.
            Assert.Equal(11, this.cliente.GetTarifasByRegimen(RegimenEnum.General).Count);
            Assert.Equal(10, this.cliente.GetTarifasByCentro(centro)[9].Codigo);
            Assert.Equal(11, this.cliente.GetTarifasByCentroId(centro.Id).Count);

            // Centro 1 of EJ1 has no labour regime, so its tariff lookup is answered with a SOAP
            // fault.
            var sinRegimen = this.cliente.GetCentrosByCodigoEmpresa("EJ1").Single(x => x.Codigo == "1");
            var fault = Assert.Throws<FaultException>(() => this.cliente.GetTarifasByCentroId(sinRegimen.Id));
            Assert.Equal("El centro debe tener informado un régimen laboral", fault.Message);
        }
    }
}
