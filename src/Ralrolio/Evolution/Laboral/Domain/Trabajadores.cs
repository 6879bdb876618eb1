/*
 * Models a worker and its hirings for payroll: a Trabajador owns a list of Ficha objects. Each
 * Ficha groups identification, contract, salary, payment, calculation and withholding data plus
 * monthly Variacion entries. Every Ficha part, and the nested data objects and lists inside them,
 * are created by initializers, so a new fiche can be navigated down to DatosBaja or the
 * DatosCCCPago list without null checks; references to master entities stay null until set. The
 * methods derive values from fields already set (full name, document kind, severance figures, a
 * variation's description), while the With methods set one field and return the same object for
 * chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Evolution.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.ConceptosSalariales;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Irpf;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores
{
    public class Trabajador : Entity
    {
        public int EmpresaId { get; set; }
        public EmpresaLaboral Empresa { get; set; }
        public string CodigoTrabajador { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string SegundoApellido { get; set; }
        public string NifCif { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public TipoDocumentoNif TipoDocumento { get; set; }
        public Pais Nacionalidad { get; set; }
        public string NAF { get; set; }
        /// <summary>
        /// AddFicha appends with no duplicate check, unlike Ficha.AddVariacion, so the same fiche
        /// added twice is listed twice.
        /// </summary>
        public IList<Ficha> Fichas { get; set; } = new List<Ficha>();

        public string NombreCompleto
        {
            // Concat treats null parts as empty and Trim only strips the ends. So Nombre "A",
            // Apellido null and SegundoApellido "B" give "A  B" with two inner spaces, and all
            // three null give an empty string.
            get { return string.Concat(this.Nombre, " ", this.Apellido, " ", this.SegundoApellido).Trim(); }
        }

        public void AddFicha(Ficha ficha)
        {
            this.Fichas.Add(ficha);
        }

        /// <summary>
        /// The kind of identity document, from the shape of NifCif: a NIE starts with X, Y or Z, a
        /// NIF is eight digits and a letter, anything else (a company letter first) is a CIF.
        /// </summary>
        public int GetTipoIdentificacion()
        {
            // A null NifCif becomes the empty string, which matches neither pattern and so is
            // classed as CIF.
            var documento = this.NifCif ?? string.Empty;
            // Both patterns are anchored and case-sensitive. X1234567L is a NIE, while x1234567L,
            // a lower-case final letter or surrounding spaces match neither pattern and fall
            // through to CIF.
            if (Regex.IsMatch(documento, "^[XYZ][0-9]{7}[A-Z]$"))
            {
                return (int)TipoDocumentoNifEnum.NIE;
            }

            // 12345678Z gives NIF. Any other shape, including a NIF with a digit missing, gives
            // CIF, so CIF is a fallback rather than a checked format.
            return Regex.IsMatch(documento, "^[0-9]{8}[A-Z]$") ? (int)TipoDocumentoNifEnum.NIF : (int)TipoDocumentoNifEnum.CIF;
        }

        public override string ToString()
        {
            // With no code the leading space is trimmed away, leaving just the full name.
            return string.Concat(this.CodigoTrabajador, " ", this.NombreCompleto).Trim();
        }
    }

    public enum TipoMovimientoAfiliacionEnum
    {
        Alta,
        Baja,
        VariacionDatos
    }

    /// <summary>An affiliation movement of a fiche as it was sent to Sistema RED.</summary>
    public class MovimientoAfiliacion : Entity
    {
        public Ficha Ficha { get; set; }
        public TipoMovimientoAfiliacionEnum Tipo { get; set; }
        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaBaja { get; set; }
        public decimal? DiasVacacionesNoDisfrutadas { get; set; }
    }

    public enum RazonDuplicacionEnum
    {
        Ninguna
    }

    /// <summary>One hiring of a worker: identification, contract, pay and withholding data.</summary>
    public class Ficha : Entity
    {
        public int Numero { get; set; }
        public string Descripcion { get; set; }
        public RazonDuplicacionEnum RazonDuplicacion { get; set; }
        public DatosIdentificacion DatosIdentificacion { get; set; } = new DatosIdentificacion();
        public DatosContrato DatosContrato { get; set; } = new DatosContrato();
        public DatosConceptosSalariales DatosConceptosSalariales { get; set; } = new DatosConceptosSalariales();
        public DatosParametros DatosParametros { get; set; } = new DatosParametros();
        public DatosIrpf DatosIrpf { get; set; } = new DatosIrpf();
        public IList<Variacion> Variaciones { get; set; } = new List<Variacion>();

        public void AddVariacion(Variacion variacion)
        {
            // Contains decides duplicates by the items' equality, so a variation that Contains
            // finds in the list is not added a second time. The list can still be changed directly
            // through the property, bypassing this check.
            if (!this.Variaciones.Contains(variacion))
            {
                this.Variaciones.Add(variacion);
            }
        }
    }

    public enum TipoSexo
    {
        Hombre,
        Mujer
    }

    public class DatosIdentificacion
    {
        public Domicilio Domicilio { get; set; } = new Domicilio();
        public TipoSexo Sexo { get; set; }
        public Centro CentroTrabajo { get; set; }
        public ConvenioEmpresa ConvenioColectivo { get; set; }
        public CategoriaConvenio CategoriaConvenio { get; set; }
        public PuestoTrabajo PuestoDeTrabajo { get; set; }
        public string PuestoTrabajo { get; set; }
        public CodigoCNO CodigoCNO { get; set; }
    }

    public class Domicilio
    {
        public TipoVia TipoVia { get; set; }
        public string NombreVia { get; set; }
        public string Numero { get; set; }
        public string Escalera { get; set; }
        public string Piso { get; set; }
        public string Puerta { get; set; }
        public Provincia Provincia { get; set; }
        public Poblacion Poblacion { get; set; }
        public string CodigoPostal { get; set; }

        /// <summary>
        /// Like the other With methods, this changes the instance itself and returns it. So new
        /// Domicilio().WithTipoVia(t).WithProvincia(p) yields one object with both set.
        /// </summary>
        public Domicilio WithTipoVia(TipoVia tipoVia)
        {
            this.TipoVia = tipoVia;
            return this;
        }

        public Domicilio WithProvincia(Provincia provincia)
        {
            this.Provincia = provincia;
            return this;
        }

        public Domicilio WithPoblacion(Poblacion poblacion)
        {
            this.Poblacion = poblacion;
            return this;
        }
    }

    public enum TipoDiaPresencia
    {
        SinServicios,
        ParaServicios
    }

    public class DatosContrato
    {
        public Contrato Contrato { get; set; }
        public LimiteGrupoTarifa Tarifa { get; set; }
        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaAntiguedad { get; set; }
        public DateTime? FechaBaja { get; set; }
        /// <summary>
        /// These per-day values are independent fields: nothing in this class derives
        /// HorasTrabajoSemana, TotalHoras or CoeficienteTiempoParcial from them.
        /// </summary>
        public decimal? HorasDePresenciaLunes { get; set; }
        public decimal? HorasDePresenciaMartes { get; set; }
        public decimal? HorasDePresenciaMiercoles { get; set; }
        public decimal? HorasDePresenciaJueves { get; set; }
        public decimal? HorasDePresenciaViernes { get; set; }
        public decimal? HorasDePresenciaSabado { get; set; }
        public decimal? HorasDePresenciaDomingo { get; set; }
        /// <summary>
        /// Unset presence days default to SinServicios, the enum's zero member.
        /// </summary>
        public TipoDiaPresencia DiasDePresenciaLunes { get; set; }
        public TipoDiaPresencia DiasDePresenciaMartes { get; set; }
        public TipoDiaPresencia DiasDePresenciaMiercoles { get; set; }
        public TipoDiaPresencia DiasDePresenciaJueves { get; set; }
        public TipoDiaPresencia DiasDePresenciaViernes { get; set; }
        public TipoDiaPresencia DiasDePresenciaSabado { get; set; }
        public TipoDiaPresencia DiasDePresenciaDomingo { get; set; }
        public decimal? HorasTrabajoSemana { get; set; }
        public decimal? TotalHoras { get; set; }
        public decimal? DiasTrabajoSemana { get; set; }
        public decimal? HorasTrabajoDia { get; set; }
        public decimal? CoeficienteTiempoParcial { get; set; }
        public bool ContratoTiempoParcial { get; set; }
        public DatosContratoAfiliacion DatosContratoAfiliacion { get; set; } = new DatosContratoAfiliacion();
        public DatosBaja DatosBaja { get; set; } = new DatosBaja();
    }

    public class DatosContratoAfiliacion
    {
        public TipoNivelFormativo? NivelFormativo { get; set; }
        public string NumeroRegistroContrato { get; set; }
        public DateTime? FechaComunicacionContrato { get; set; }
    }

    /// <summary>
    /// Each member's value is its day count, which lets SetNumDiasPorAnyoNumMaxMens cast it
    /// straight to a number. The default value 0 is not a named member.
    /// </summary>
    public enum DiasPorAnyo
    {
        _12 = 12,
        _20 = 20,
        _30 = 30,
        _33 = 33,
        _45 = 45
    }

    public enum FechasCalculoParaIndemnizacion
    {
        FechaBaja
    }

    public enum FormasCalculoIndemnizacion
    {
        AniosNaturales
    }

    /// <summary>How the contract ends: cause codes, settlement and severance figures.</summary>
    public class DatosBaja
    {
        public bool CalcularFiniquitoDeFechaBaja { get; set; }
        public bool ImprimirCartaDeFiniquitos { get; set; }
        public bool IncluirNominaEnCartaFiniquito { get; set; }
        public bool NoCalcularVacacionesNoDisfrutadas { get; set; }
        public string Causa { get; set; }
        public TipoCausaBajaCendar CodigoCENDAR { get; set; }
        public TipoCausaBajaCertEmpresa CodigoBajaCertificadoEmpresa { get; set; }
        /// <summary>
        /// SelDiasPorAnyo is the chosen value. NumDiasPorAnyo and NumMaxMensualidades change only
        /// when SetNumDiasPorAnyoNumMaxMens runs, so they keep their old figures if SelDiasPorAnyo
        /// changes without that call.
        /// </summary>
        public DiasPorAnyo SelDiasPorAnyo { get; set; }
        public int NumDiasPorAnyo { get; set; }
        public int NumMaxMensualidades { get; set; }
        public FechasCalculoParaIndemnizacion FechaCalculoParaIndemnizacion { get; set; }
        public FormasCalculoIndemnizacion FormaCalculoIndemnizacion { get; set; }

        /// <summary>
        /// Severance days per year worked from the chosen value, and the cap in monthly pays
        /// that goes with it (12 for up to 30 days a year, 24 for 33, 42 for 45).
        /// </summary>
        public void SetNumDiasPorAnyoNumMaxMens()
        {
            this.NumDiasPorAnyo = (int)this.SelDiasPorAnyo;
            // The checks run from the largest threshold down: 45 gives 42, 33 gives 24, and 12, 20
            // or 30 give 12. An unset choice casts to 0 and also gets 12.
            this.NumMaxMensualidades = this.NumDiasPorAnyo >= 45 ? 42 : this.NumDiasPorAnyo >= 33 ? 24 : 12;
        }
    }

    public class DatosConceptosSalariales
    {
        public decimal? PorcentajeReduccionSalarios { get; set; }
        public IList<ConceptoSalarialTrabajador> ConceptosSalarialesTrabajador { get; set; } = new List<ConceptoSalarialTrabajador>();
        public IList<PagaExtraTrabajador> PagasExtraTrabajador { get; set; } = new List<PagaExtraTrabajador>();
        public decimal? PorcentajeAntiguedad { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.ConceptosSalariales
{
    public class ConceptoSalarialTrabajador
    {
        public ConceptoSalarial ConceptoSalarialMaestro { get; set; }
        public decimal ImporteInformado { get; set; }
        public decimal? ImporteReducido { get; set; }
    }

    public class PagaExtraTrabajador
    {
        public string Descripcion { get; set; }
        /// <summary>
        /// MesDevengo is a plain int, with no range check here.
        /// </summary>
        public int MesDevengo { get; set; }
        public decimal Importe { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros
{
    public enum FormaPagoTrabajador
    {
        Transferencia,
        Efectivo
    }

    public class DatosParametros
    {
        public FormasPago FormasPago { get; set; } = new FormasPago();
        public IndicadoresCalculo IndicadoresCalculo { get; set; } = new IndicadoresCalculo();
    }

    public class FormasPago
    {
        /// <summary>
        /// Null leaves the payment method unchosen; neither member is assumed.
        /// </summary>
        public FormaPagoTrabajador? FormaDePago { get; set; }
        public CuentaBancoCentro CuentaPagoCentro { get; set; }
        public IList<DatosCCCPago> DatosCCCPago { get; set; } = new List<DatosCCCPago>();
    }

    /// <summary>A worker's payment account and the share of the pay (in %) it receives.</summary>
    public class DatosCCCPago : Entity
    {
        public string CodigoCuenta { get; set; }
        public string CodigoIban { get; set; }
        public string CodigoSwift { get; set; }
        public decimal Importe { get; set; }
        public Ralrolio.Evolution.Domain.Entities.Bancos.Banco Banco { get; set; }
    }

    public class IndicadoresCalculo
    {
        public IList<CondicionCalculoTrabajador> CondicionesCalculoTrabajador { get; set; } = new List<CondicionCalculoTrabajador>();
    }

    /// <summary>A calculation condition as it applies to one fiche: IsApplied true, false or unset.</summary>
    public class CondicionCalculoTrabajador
    {
        public CondicionCalculo CondicionCalculo { get; set; }
        public bool? IsApplied { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Irpf
{
    public class ClavePercepcionIrpf : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// This key carries its own TrabajadorNoResidente flag besides the one on DatosIrpf, and
        /// nothing here keeps the two in step.
        /// </summary>
        public bool TrabajadorNoResidente { get; set; }
    }

    public class SubClavePercepcionIrpf : Entity
    {
        public string Codigo { get; set; }
    }

    public enum SituacionLaboral
    {
        SituacionLaboralPrincipal_PrimerEmpleo
    }

    public enum SituacionFamiliar
    {
        ContribuyenteMenoresAscendientes
    }

    public class DatosIrpf
    {
        public bool TrabajadorNoResidente { get; set; }
        public ClavePercepcionIrpf ClavePercepcionIrpf { get; set; }
        public SubClavePercepcionIrpf SubClavePercepcionIrpf { get; set; }
        public SituacionLaboral SituacionLaboral { get; set; }
        public SituacionFamiliar SituacionFamiliar { get; set; }
        public bool SituacionLaboralGeneral { get; set; }
        public bool SituacionLaboralDuracionInferiorAnyo { get; set; }
        public bool SituacionLaboralEspecialCaracterDependiente { get; set; }
        public bool SituacionLaboralEsporadicaPeonadasJornales { get; set; }
        public decimal? PorcentajeMinimoPactado { get; set; }
        public decimal? PorcentajeAplicado { get; set; }

        /// <summary>
        /// Sets the key and returns the same DatosIrpf, so calls can be chained with
        /// WithSubClavePercepcionIrpf.
        /// </summary>
        public DatosIrpf WithClavePercepcionIrpf(ClavePercepcionIrpf clave)
        {
            this.ClavePercepcionIrpf = clave;
            return this;
        }

        public DatosIrpf WithSubClavePercepcionIrpf(SubClavePercepcionIrpf subClave)
        {
            this.SubClavePercepcionIrpf = subClave;
            return this;
        }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones
{
    /// <summary>A change of a fiche for one month of one year.</summary>
    public abstract class Variacion : Entity
    {
        /// <summary>
        /// Anyo and Mes are plain ints, not checked against a calendar here, and AddVariacion keeps
        /// them as given.
        /// </summary>
        public int Anyo { get; set; }
        public int Mes { get; set; }
        public string Descripcion { get; set; }
    }

    /// <summary>An amount of a salary concept that differs from the fiche's for that month.</summary>
    public class VariacionConceptoSalarialTrabajador : Variacion
    {
        public ConceptoSalarial Concepto { get; set; }
        public TipoConceptoSalarialEnum Tipo { get; set; }
        public ClaveCalculoConceptoSalarial Clave { get; set; }
        public decimal Importe { get; set; }
        public decimal? ImporteReducido { get; set; }

        public void ActualizarDescripcion()
        {
            // The month is padded to two digits, then come the year, the concept description and
            // the amount. Mes 3, Concepto null, ImporteReducido null and Importe 1200.5 give
            // "03/", the year, two spaces and "1200.50". The reduced amount is used whenever it is
            // set, and 0.00## shows two to four decimals with the current culture's separator.
            this.Descripcion = string.Format("{0:00}/{1} {2} {3:0.00##}", this.Mes, this.Anyo, this.Concepto == null ? string.Empty : this.Concepto.Descripcion, this.ImporteReducido ?? this.Importe);
        }
    }

    public enum TipoDiaYHoraEnum
    {
        Vacaciones,
        NoDisfrutadas
    }

    /// <summary>Days and hours of a kind (holidays, unused holidays, ...) in a month.</summary>
    public class VariacionDiaYHora : Variacion
    {
        public TipoDiaYHoraEnum Tipo { get; set; }
        /// <summary>
        /// TotalDias is nullable, so a variation can name a kind of day without giving a count.
        /// </summary>
        public decimal? TotalDias { get; set; }
    }
}
