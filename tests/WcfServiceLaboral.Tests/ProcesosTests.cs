/*
 * Tests the filing operations of the process service over SOAP, each sent with the same asesoría
 * NIF and the single configured digital certificate. Workers and companies are passed by code
 * only, with the NIF and ficha number the service needs. Successful filings return a PDF read with
 * PdfTexto. Refusals return text in Error. The last test swaps the global ConfigManager
 * configuration to test mode and restores it in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Configuration;
using Ralrolio.Core.Infraestructure.CrossCutting.Configuration;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Services.DataContract;
using Xunit;

namespace WcfServiceLaboral.Tests
{
    /// <summary>The NetContrata filings over SOAP against the gateway stand-in, and the test mode.</summary>
    [Collection("Servicio")]
    public class ProcesosTests
    {
        /// <summary>
        /// The asesoría NIF passed as the first argument to every filing.
        /// </summary>
        private const string Asesoria = "B00000000";
        private readonly IServiceProcesos cliente;
        private readonly CertificadoDigitalType certificado;

        public ProcesosTests(ServicioFixture servicio)
        {
            this.cliente = servicio.Cliente<IServiceProcesos>("/ServiceProcesos.svc");
            // Single requires exactly one configured certificate. Every filing reuses it.
            this.certificado = this.cliente.GetCertificadosDigitales().Single();
        }

        private static EmpresaType Empresa(string codigo)
        {
            return new EmpresaType { Codigo = codigo };
        }

        private static TrabajadorType Trabajador(string codigo, int ficha = 1)
        {
            // Code 29 gets its seed NIF, and any other code gets the other NIF. The ficha number
            // defaults to 1 and can be changed to point at a missing ficha.
            return new TrabajadorType { Codigo = codigo, NifCif = codigo == "29" ? "00000029Y" : "00000001R", Fichas = new List<FichaType> { new FichaType { Numero = ficha } } };
        }

        private static string Texto(DocumentoType documento)
        {
            // Fails with the service's own message when Error is set, before trying to read the
            // PDF.
            Assert.True(string.IsNullOrEmpty(documento.Error), documento.Error);
            return PdfTexto.Leer(documento.Data);
        }

        [Fact]
        public void ContractIsRegisteredItsIdStoredAndItsCopyFetched()
        {
            Assert.Equal("4D2A7F10C3B95E61", this.certificado.Serial);

            var registro = Texto(this.cliente.RegisterContratoTrabajo(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado));
            Assert.Contains("NifTrabajador: 00000029Y", registro);
            // The registration number is read from the stored ficha, and the PDF must quote the
            // same value.
            var ficha = ContainerBootstrapper.Resolve<IRepositoryFactory>().GetAll<Trabajador>().Single(x => x.NifCif == "00000029Y").Fichas[0];
            var id = ficha.DatosContrato.DatosContratoAfiliacion.NumeroRegistroContrato;
            Assert.Contains("Cod. Referencia: " + id, registro);

            Assert.Contains("Contrat@: copia del contrato", Texto(this.cliente.GetContrato(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado)));
        }

        [Fact]
        public void FilingsRefuseWhatTheyCannotFind()
        {
            Assert.Equal("Es obligatorio que seleccione un certificado digital con un serial válido", this.cliente.RegisterContratoTrabajo(Asesoria, Empresa("EJ1"), Trabajador("29"), null).Error);
            Assert.Equal("No existe el trabajador 404", this.cliente.RegisterContratoTrabajo(Asesoria, Empresa("EJ1"), Trabajador("404"), this.certificado).Error);
            Assert.Equal("No se ha podido encotrar la ficha del trabajador 29", this.cliente.GetContrato(Asesoria, Empresa("EJ1"), Trabajador("29", 7), this.certificado).Error);
            // The error spans two lines. Removing \r lets the comparison hold whether lines end in
            // \r\n or \n.
            Assert.Equal("00000001R\nNo hay ningún contrato registrado del trabajador 00000001R", this.cliente.GetContrato(Asesoria, Empresa("1101"), Trabajador("1"), this.certificado).Error.Replace("\r", string.Empty));
            // The sample contract call only has to finish without throwing.
            new ServiceProcesos().GetContratoPrueba();
        }

        [Fact]
        public void AffiliationMovementsGoThroughTheGateway()
        {
            var alta = Texto(this.cliente.RegisterAltaBajaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado, TipoAltaBajaEnumType.Alta));
            Assert.Contains("Sistema RED: Alta registrada correctamente", alta);
            Assert.Contains("NAF: 280000000029", alta);

            // Worker 1 of company 1101 has no end date, so a Baja is refused before anything is
            // sent.
            Assert.Equal("La fecha de baja es obligatoria del trabajador 1", this.cliente.RegisterAltaBajaContratacionTrabajador(Asesoria, Empresa("1101"), Trabajador("1"), this.certificado, TipoAltaBajaEnumType.Baja).Error);
            var baja = Texto(this.cliente.RegisterAltaBajaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado, TipoAltaBajaEnumType.Baja));
            Assert.Contains("DiasVacacionesNoDisfrutadas: 0", baja);
            Assert.Contains("Sistema RED: VariacionDatos registrada", Texto(this.cliente.RegisterModificacionAltaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado)));
        }

        [Fact]
        public void CompanyCertificateIsFiledUnderTheWorkersNif()
        {
            // The certificate is looked up before it is registered, so the first lookup must
            // report that none exists.
            Assert.Equal("No existe ningún certificado de empresa del trabajador 00000029Y", this.cliente.GetCertificadoEmpresaCese(Asesoria, Trabajador("29"), this.certificado).Error);

            Assert.Contains("NIF: 00000029Y", Texto(this.cliente.RegisterCertificadoEmpresaCese(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado)));
            Assert.Contains("Certific@2: certificado de empresa", Texto(this.cliente.GetCertificadoEmpresaCese(Asesoria, Trabajador("29"), this.certificado)));
            var info = this.cliente.GetInfoRegisterCertificadoEmpresaCese(Asesoria, Trabajador("29"), this.certificado);
            // The info document is plain ASCII text, not a PDF.
            Assert.Contains("NIF 00000029Y", Encoding.ASCII.GetString(info.Data));
        }

        [Fact]
        public void TestModeAnswersFromTheSampleResponses()
        {
            var configuracion = ConfigManager.Configuration;
            // ConfigManager.Configuration is global. Setting Testing to true affects everything
            // that reads it until it is restored in finally.
            ConfigManager.Configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { { "Testing", "true" } }).Build();
            try
            {
                // The service is created in process after the swap, so it runs in test mode.
                var servicio = new ServiceProcesos();
                Assert.Contains("Contrato registrado correctamente.", Texto(servicio.RegisterContratoTrabajo(Asesoria, Empresa("EJ1"), Trabajador("8"), this.certificado)));
                Assert.Contains("Alta registrada correctamente.", Texto(servicio.RegisterAltaBajaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado, TipoAltaBajaEnumType.Alta)));
                Assert.Contains("Baja registrada correctamente.", Texto(servicio.RegisterAltaBajaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado, TipoAltaBajaEnumType.Baja)));
                // The modification filing has no test-mode sample and answers with this Error.
                Assert.Equal("Sin ejemplo para poder realizar una prueba en modo test", servicio.RegisterModificacionAltaContratacionTrabajador(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado).Error);
                Assert.Contains("Certificado de Cese registrado correctamente.", Texto(servicio.RegisterCertificadoEmpresaCese(Asesoria, Empresa("EJ1"), Trabajador("29"), this.certificado)));
                Assert.Contains("Certificado de Cese guardado correctamente.", Texto(servicio.GetCertificadoEmpresaCese(Asesoria, Trabajador("29"), this.certificado)));
                Assert.StartsWith("Certificado de Cese registrado correctamente.", Encoding.ASCII.GetString(servicio.GetInfoRegisterCertificadoEmpresaCese(Asesoria, Trabajador("29"), this.certificado).Data));
            }
            finally
            {
                ConfigManager.Configuration = configuracion;
            }
        }
    }
}
