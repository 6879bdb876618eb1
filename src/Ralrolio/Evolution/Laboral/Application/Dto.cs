/*
 * Data shapes passed between the labour services and their callers: payslips, workers and fiches,
 * listing rows, company certificates, work contracts and affiliation movements, plus the enums
 * that pick their options. The DTOs are plain property bags, filled by the type adapter or by the
 * services. Only CertificadoEmpresaDto has a setter method, and only ResumenNominaDto formats
 * itself. The contract and certificate services serialize their XML files straight from
 * ContratoTrabajoDto and CertificadoEmpresaDto, so the public properties of those two classes make
 * up the files.
 */
using System;
using System.Collections.Generic;
using Ralrolio.Evolution.Application.Dto.Bancos;
using Ralrolio.Evolution.Laboral.Domain.Enums.Certificados;
using Ralrolio.Evolution.Laboral.Domain.Enums.Contratos;

namespace Ralrolio.Evolution.Application.Dto.Bancos
{
    public class CuentaBancoDto
    {
        public string CodigoIban { get; set; }
        public string CodigoSwift { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Nominas
{
    using Ralrolio.Evolution.Laboral.Domain.Entities.Nominas;

    /// <summary>A calculated payslip as the payroll engine hands it back.</summary>
    public class NominaDto
    {
        /// <summary>
        /// IdFicha matches a fiche's Id and NumeroFicha its Numero, as in FichaDto.
        /// </summary>
        public int IdFicha { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public string NifCifEmpresa { get; set; }
        public string CodigoEmpresa { get; set; }
        public string CodigoCentroTrabajo { get; set; }
        public string CodigoTrabajador { get; set; }
        public int NumeroFicha { get; set; }
        public string NifNieTrabajador { get; set; }
        public string NombreEmpresa { get; set; }
        public string NombreCentroTrabajo { get; set; }
        public string NombreTrabajador { get; set; }
        public DateTime? FechaBajaContrato { get; set; }
        /// <summary>
        /// Days are decimal, so a partial period such as 15.5 days fits.
        /// </summary>
        public decimal Dias { get; set; }
        /// <summary>
        /// Both lists start empty, so a new payslip can take lines and receipts without a null
        /// check.
        /// </summary>
        public List<LineaNomina> Lineas { get; set; } = new List<LineaNomina>();
        /// <summary>
        /// LiquidoPercibir is carried as given; nothing here derives it from TotalDevengado and
        /// TotalDeducciones.
        /// </summary>
        public decimal TotalDevengado { get; set; }
        public decimal TotalDeducciones { get; set; }
        public decimal LiquidoPercibir { get; set; }
        public List<ReciboNomina> Recibos { get; set; } = new List<ReciboNomina>();
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores
{
    public class TrabajadorDto
    {
        public int Id { get; set; }
        public string CodigoTrabajador { get; set; }
        public string NifCif { get; set; }
        public string NombreCompleto { get; set; }
        public string NAF { get; set; }
    }

    public class FichaDto
    {
        public int Id { get; set; }
        public int Numero { get; set; }
        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaBaja { get; set; }
        public string NumeroRegistroContrato { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Listados
{
    /// <summary>A worker as a listing or a payment file takes it.</summary>
    public class TrabajadorListadoDto
    {
        public int Id { get; set; }
        public string CodigoTrabajador { get; set; }
        public string NifCif { get; set; }
        public string Nombre { get; set; }
        public string NombreTrabajador { get; set; }
        public string CifEmpresa { get; set; }
        public string NombreEmpresa { get; set; }
        public int IdFichaReferida { get; set; }
        public int NumeroFicha { get; set; }
        public string BIC { get; set; }
        public string IBAN { get; set; }
        /// <summary>
        /// The centre's account is a separate object from the worker's own BIC and IBAN fields.
        /// </summary>
        public CuentaBancoDto CuentaPagoCentro { get; set; }
        /// <summary>
        /// The amount paid to this worker in the payment file.
        /// </summary>
        public decimal Importe { get; set; }
    }

    public class CentroListadoDto
    {
        public int Id { get; set; }
        public string CodigoCentro { get; set; }
        public int IdEmpresa { get; set; }
        public string NombreCentro { get; set; }
    }

    /// <summary>One worker's row of the payroll summary listing.</summary>
    public class ResumenNominaDto
    {
        public string CodigoTrabajador { get; set; }
        public string NombreTrabajador { get; set; }
        /// <summary>
        /// Dias is decimal like NominaDto.Dias, so partial days pass through.
        /// </summary>
        public decimal Dias { get; set; }
        public decimal TotalDevengado { get; set; }
        public decimal SeguridadSocial { get; set; }
        public decimal Irpf { get; set; }
        public decimal LiquidoPercibir { get; set; }

        public override string ToString()
        {
            // Days print with up to two decimals, so 30 shows as "30" and 15.5 as "15.5". Money
            // prints with exactly two, so 1200 shows as "1200.00". The decimal separator follows
            // the current culture.
            return string.Format("{0} {1}: días {2:0.##}, devengado {3:0.00}, S.S. {4:0.00}, IRPF {5:0.00}, líquido {6:0.00}", this.CodigoTrabajador, this.NombreTrabajador, this.Dias, this.TotalDevengado, this.SeguridadSocial, this.Irpf, this.LiquidoPercibir);
        }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Certificados
{
    /// <summary>The company certificate on a worker's leaving, as filed with Certific@2.</summary>
    public class CertificadoEmpresaDto
    {
        public TipoModeloCertificadoEmpresaEnum Modelo { get; set; }
        public int DiasCertificado { get; set; }
        public DateTime? Periodo { get; set; }
        public TipoCalculoBasesCertificadoEmpresaEnum CalculoBases { get; set; }
        public TrabajadorCertificadoEmpresaDto Trabajador { get; set; }

        /// <summary>The model of the certificate and the days it certifies: the last 180 of contributions.</summary>
        public CertificadoEmpresaDto WithDiasCertificado(TipoModeloCertificadoEmpresaEnum modelo)
        {
            // Returns the same instance so the call can be chained after an initializer; Periodo,
            // CalculoBases and Trabajador are left as they were.
            this.Modelo = modelo;
            this.DiasCertificado = 180;
            return this;
        }
    }

    public class TrabajadorCertificadoEmpresaDto
    {
        public string NIF { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Contratos
{
    /// <summary>The data of a work contract as Contrat@ takes it.</summary>
    public class ContratoTrabajoDto
    {
        /// <summary>
        /// The contract code also decides the modality: below 400 is indefinite, and anything else
        /// is fixed term.
        /// </summary>
        public int CodigoContrato { get; set; }
        /// <summary>
        /// Stays at its default until SetModalidadContrato picks it from the allowed modalities.
        /// </summary>
        public ModalidadContratoEnum Modalidad { get; set; }
        public string CifEmpresa { get; set; }
        public string NombreEmpresa { get; set; }
        public string CodigoCuentaCotizacion { get; set; }
        public string NifTrabajador { get; set; }
        public string NombreTrabajador { get; set; }
        public string NafTrabajador { get; set; }
        public int NumeroFicha { get; set; }
        public DateTime FechaInicio { get; set; }
        /// <summary>
        /// Null for a contract without an end date.
        /// </summary>
        public DateTime? FechaFin { get; set; }
        public decimal? HorasSemana { get; set; }
        public decimal? CoeficienteTiempoParcial { get; set; }
        public string CodigoCNO { get; set; }
        public string DomicilioSocialEmpresa { get; set; }
        /// <summary>
        /// GetDatosContrato fills neither FirmaCopiaBasica nor TextoCopiaBasica.
        /// </summary>
        public TipoFirmaCopiaBasicaEnum FirmaCopiaBasica { get; set; }
        public string TextoCopiaBasica { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Movimientos
{
    using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;

    /// <summary>An affiliation movement (alta, baja or variation) sent to Sistema RED.</summary>
    public class MovimientoAfiliacionDto
    {
        /// <summary>
        /// The type decides which of FechaAlta and FechaBaja CrearMovimientoAfiliacion fills.
        /// </summary>
        public TipoMovimientoAfiliacionEnum Tipo { get; set; }
        public string NAF { get; set; }
        public string NifTrabajador { get; set; }
        public string NombreTrabajador { get; set; }
        public string CodigoCuentaCotizacion { get; set; }
        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaBaja { get; set; }
        /// <summary>
        /// GrupoTarifa and CodigoContrato are null when the fiche's contract has no tariff or no
        /// contract type.
        /// </summary>
        public int? GrupoTarifa { get; set; }
        public int? CodigoContrato { get; set; }
        public decimal? CoeficienteTiempoParcial { get; set; }
        /// <summary>
        /// Passed through unchanged from the caller of CrearMovimientoAfiliacion.
        /// </summary>
        public decimal? DiasVacacionesNoDisfrutadas { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Enums.Certificados
{
    /// <summary>
    /// These single-member enums have their one member at value 0, so a new DTO already holds it.
    /// </summary>
    public enum TipoModeloCertificadoEmpresaEnum
    {
        A30Bonificados
    }

    public enum TipoCalculoBasesCertificadoEmpresaEnum
    {
        SinSumasFijas
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Enums.Contratos
{
    public enum ModalidadContratoEnum
    {
        /// <summary>
        /// These Description texts are what GetDescription and GetTranslatedValues show. Ordered by
        /// text, "Duración determinada" comes before "Indefinido".
        /// </summary>
        [System.ComponentModel.Description("Indefinido")]
        Indefinido,
        [System.ComponentModel.Description("Duración determinada")]
        Temporal
    }

    public enum TipoFirmaCopiaBasicaEnum
    {
        FirmaCopiaBasicaEmpresa
    }

    /// <summary>What a call to the NetContrata gateway asks for.</summary>
    public enum OpcionesNetContrataEnum
    {
        /// <summary>
        /// There are no explicit values, so the members are numbered 0 to 6 in this order, and
        /// inserting or reordering one changes the numbers of those after it.
        /// </summary>
        RegistrarContratoIndefinido,
        RegistrarContratoTemporal,
        ObtenerIdentificadorContrato,
        ObtenerContratoTrabajo,
        EnviarCertificado,
        InformacionCertificado,
        DescargarCertificado
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Enums.Listados
{
    public enum TipoImportesDiasEnum
    {
        DiasBasePercibidos
    }

    public enum ModoSalidaEnum
    {
        NominaMasRegularizada
    }

    public enum TipoSecuencia1Enum
    {
        Trabajador
    }

    public enum MetodoPagoNorma34SEPAEnum
    {
        Convencional
    }
}
