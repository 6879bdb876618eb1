/*
 * Master data of the labour domain. It holds the enums for regimes, education levels, payroll
 * concepts and salary concept kinds. It also holds small entities for occupation codes, contract
 * types, tariff groups, job posts, salary concepts, calculation conditions and leave causes. They
 * carry codes and descriptions only, and other code matches them by those codes.
 */
using System.ComponentModel;
using Ralrolio.Core.Domain.Entities;

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Maestros
{
    /// <summary>Social Security regime of a workplace.</summary>
    public enum RegimenEnum
    {
        General,
        EmpleadosHogar,
        Agrario
    }

    /// <summary>
    /// Values are explicit and not consecutive, so store or convert by value, not by position. The
    /// Description attribute holds the display text, read through System.ComponentModel.
    /// </summary>
    public enum TipoNivelFormativo
    {
        [Description("Sin estudios")]
        SinEstudios = 0,
        [Description("Estudios primarios")]
        Primarios = 10,
        [Description("Educación secundaria obligatoria")]
        Secundaria = 23,
        [Description("Bachillerato")]
        Bachillerato = 32,
        [Description("Formación profesional de grado medio")]
        FormacionProfesionalMedio = 33,
        [Description("Formación profesional de grado superior")]
        FormacionProfesionalSuperior = 51,
        [Description("Grado universitario")]
        Universitario = 61
    }

    /// <summary>
    /// Values are set explicitly, so reordering the members does not change what they convert to.
    /// </summary>
    public enum ConceptosNominaEnum
    {
        SalarioBase = 1,
        PluriempleoPrecioHora = 99
    }

    public enum TipoConceptoSalarialEnum
    {
        Fijo,
        Adicional
    }

    public enum ClaveCalculoConceptoSalarial
    {
        ImporteFijo,
        CalculoDias,
        CalculoDiasHoras
    }

    public class GrupoCNO : Entity
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
    }

    public class CodigoCNO : Entity
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public GrupoCNO GrupoCNO { get; set; }
    }

    public class Contrato : Entity
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Two separate flags, so a contract type can allow full time, part time or both.
        /// </summary>
        public bool TiempoCompleto { get; set; }
        public bool TiempoParcial { get; set; }
    }

    /// <summary>A Social Security tariff (contribution) group.</summary>
    public class LimiteGrupoTarifa
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
    }

    public class PuestoTrabajo : Entity
    {
        public string Descripcion { get; set; }
    }

    /// <summary>A salary concept of the agreement (its master code).</summary>
    public class ConceptoSalarial : Entity
    {
        /// <summary>
        /// ConvenioService compares this to match a category's concept with the one already on the
        /// fiche.
        /// </summary>
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
    }

    /// <summary>A calculation condition of the payroll ("03", "04", "05", ...).</summary>
    public class CondicionCalculo : Entity
    {
        /// <summary>
        /// Text, so leading zeros count: TrabajadorService matches "03", "04" and "05" exactly.
        /// </summary>
        public string Codigo { get; set; }
    }

    public enum TipoCausaBajaCendarEnum
    {
        /// <summary>
        /// The number in the member name repeats its value.
        /// </summary>
        _93_FinDeContratoTemporalODeDuracionDeterminada = 93
    }

    public class TipoCausaBajaCendar : Entity
    {
        public TipoCausaBajaCendarEnum Value { get; set; }
    }

    public enum TipoCausaBajaCertEmpresaEnum
    {
        _11_TerminacionDeContratoMotivadaPorConclusiónOCeseEnLaActividadObjetoDelContratoDawFijoDeObra = 11
    }

    public class TipoCausaBajaCertEmpresa : Entity
    {
        public TipoCausaBajaCertEmpresaEnum Value { get; set; }
    }
}
