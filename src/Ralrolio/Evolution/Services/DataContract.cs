/*
 * Defines the flat shapes exchanged with callers of the services about companies, workers and
 * their fiches, where master data travels as small code-and-name types instead of domain entities.
 * A TrabajadorType nests its EmpresaType and a list of FichaType, and each fiche nests
 * identification, contract and payment parts. The IsNew flags tell whether a worker or fiche still
 * lacks its code or number. DocumentoType carries a produced file back as bytes, or carries error
 * text.
 */
using System;
using System.Collections.Generic;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;

namespace Ralrolio.Evolution.Services.DataContract
{
    public enum FileType
    {
        pdf,
        txt,
        xml
    }

    /// <summary>A document returned to the caller: its bytes in Data, or the reason in Error.</summary>
    public class DocumentoType
    {
        /// <summary>
        /// Leaves Tipo, Data and Error all null.
        /// </summary>
        public DocumentoType()
        {
        }

        public DocumentoType(string tipo)
        {
            this.Tipo = tipo;
        }

        public string Tipo { get; set; }
        public byte[] Data { get; set; }
        /// <summary>
        /// Nothing in the class stops both Data and Error from being set, or neither.
        /// </summary>
        public string Error { get; set; }
    }

    public class EmpresaType
    {
        public string Codigo { get; set; }
        public string NifCif { get; set; }
        public IList<CentroType> Centros { get; set; } = new List<CentroType>();
    }

    public class CentroType
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public RegimenEnum Regimen { get; set; }
    }

    public class ConvenioType
    {
        public string Codigo { get; set; }
        /// <summary>
        /// Anyo is text here, while CategoriaType.Anyo is an int.
        /// </summary>
        public string Anyo { get; set; }
        public IList<CategoriaType> Categorias { get; set; } = new List<CategoriaType>();
    }

    public class CategoriaType
    {
        public int Codigo { get; set; }
        public int Anyo { get; set; }
    }

    public class CuentaBancoType
    {
        public string CodigoCuenta { get; set; }
    }

    /// <summary>
    /// Adds nothing to CuentaBancoType. The separate type only marks an account in FormasPagoType
    /// as the worker's rather than the centre's.
    /// </summary>
    public class CuentaBancoTrabajadorType : CuentaBancoType
    {
    }

    public class CodigoCNOType
    {
        public string Codigo { get; set; }
        public string CodigoGrupo { get; set; }
        public string Descripcion { get; set; }
    }

    public class TipoViaType
    {
        public string Codigo { get; set; }
    }

    public class ProvinciaType
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class PoblacionType
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class PaisType
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class ContratoType
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
    }

    public class TarifaType
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
    }

    public class CertificadoDigitalType
    {
        public string Serial { get; set; }
    }

    public enum TipoAltaBajaEnumType
    {
        Alta,
        Baja
    }

    /// <summary>A worker as the caller sends and receives it. Without a code it is a new worker.</summary>
    public class TrabajadorType
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public EmpresaType Empresa { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string SegundoApellido { get; set; }
        public string NifCif { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        /// <summary>
        /// The country travels as its bare int code rather than as a PaisType.
        /// </summary>
        public int CodigoPais { get; set; }
        public string NAF { get; set; }
        public IList<FichaType> Fichas { get; set; } = new List<FichaType>();

        public bool IsNew
        {
            // A null or empty Codigo means new, while a code of only spaces counts as existing.
            get { return string.IsNullOrEmpty(this.Codigo); }
        }

        public override string ToString()
        {
            // Null parts print as empty and only the outer spaces are trimmed, so a missing first
            // surname leaves a double space inside.
            return string.Concat(this.Codigo, " ", this.Nombre, " ", this.Apellido, " ", this.SegundoApellido).Trim();
        }
    }

    /// <summary>A fiche of the worker. Without a number it is a new fiche.</summary>
    public class FichaType
    {
        public int Id { get; set; }
        public int Numero { get; set; }
        public bool NoResidente { get; set; }
        public decimal? PrecioHora { get; set; }
        /// <summary>
        /// These parts have no initializers, unlike those of the domain Ficha, so they stay null
        /// unless the caller fills them.
        /// </summary>
        public DatosIdentificacionType DatosIdentificacion { get; set; }
        public DatosContratoType DatosContrato { get; set; }
        public FormasPagoType FormasPago { get; set; }

        public bool IsNew
        {
            // Numero 0, the int default, marks a new fiche; any other number, even a negative one,
            // counts as existing.
            get { return this.Numero == 0; }
        }
    }

    public class DatosIdentificacionType
    {
        /// <summary>
        /// TipoSexo here, and TipoNivelFormativo in DatosContratoType, reuse the domain enums, so
        /// their values need no translation.
        /// </summary>
        public TipoSexo TipoSexo { get; set; }
        public DomicilioType Domicilio { get; set; }
        public CentroType CentroTrabajo { get; set; }
        public ConvenioType ConvenioColectivo { get; set; }
        public CategoriaType CategoriaConvenio { get; set; }
        public CodigoCNOType CodigoCNO { get; set; }
    }

    public class DomicilioType
    {
        public TipoViaType TipoVia { get; set; }
        public string NombreVia { get; set; }
        public string Numero { get; set; }
        public string Escalera { get; set; }
        public string Piso { get; set; }
        public string Puerta { get; set; }
        public ProvinciaType Provincia { get; set; }
        public PoblacionType Poblacion { get; set; }
        public string CodigoPostal { get; set; }
    }

    public class DatosContratoType
    {
        /// <summary>
        /// FechaAlta is not nullable here, unlike the domain's, so an omitted date reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FechaAlta { get; set; }
        public DateTime? FechaBaja { get; set; }
        public decimal? HorasDePresenciaLunes { get; set; }
        public decimal? HorasDePresenciaMartes { get; set; }
        public decimal? HorasDePresenciaMiercoles { get; set; }
        public decimal? HorasDePresenciaJueves { get; set; }
        public decimal? HorasDePresenciaViernes { get; set; }
        public decimal? HorasDePresenciaSabado { get; set; }
        public decimal? HorasDePresenciaDomingo { get; set; }
        public decimal? HorasTrabajoSemana { get; set; }
        public TipoNivelFormativo? NivelFormativo { get; set; }
    }

    public enum FormaPagoEnumType
    {
        /// <summary>
        /// The explicit 0 and 1 match the implicit values of the domain FormaPagoTrabajador members
        /// Transferencia and Efectivo, so a cast between the two enums keeps the meaning.
        /// </summary>
        TRANSFERENCIA = 0,
        Efectivo = 1
    }

    public class FormasPagoType
    {
        /// <summary>
        /// This field is not nullable, so an unset value reads as TRANSFERENCIA, while the domain
        /// FormaDePago can stay null.
        /// </summary>
        public FormaPagoEnumType FormaPago { get; set; }
        public CuentaBancoType CuentaPagoCentro { get; set; }
        public IList<CuentaBancoTrabajadorType> CuentasTrabajador { get; set; } = new List<CuentaBancoTrabajadorType>();
    }
}
