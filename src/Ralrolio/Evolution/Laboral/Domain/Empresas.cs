/*
 * Domain data for a company's labour side. EmpresaLaboral ties an Empresa to its workplaces, and
 * each Centro carries its Social Security setup, collective agreements, bank accounts and yearly
 * calendars. The Convenios namespace holds each agreement's categories; ConvenioService copies
 * their salary concepts, extra pays and seniority percentage onto a worker's fiche. Collections
 * and the Social Security setup start as empty instances, so a new entity can be filled without
 * null checks.
 */
using System.Collections.Generic;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Evolution.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Empresas
{
    /// <summary>The labour data of a company: its main workplace and the others.</summary>
    public class EmpresaLaboral : Entity
    {
        public Empresa Empresa { get; set; }
        public Centro MainCentro { get; set; }
        public IList<Centro> Centros { get; set; } = new List<Centro>();

        public override string ToString()
        {
            // A record with no linked company shows as an empty string instead of throwing.
            return this.Empresa == null ? string.Empty : this.Empresa.ToString();
        }
    }

    public class Centro : Entity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public ConfiguracionSeguridadSocial ConfiguracionSeguridadSocial { get; set; } = new ConfiguracionSeguridadSocial();
        public IList<ConvenioEmpresa> Convenios { get; set; } = new List<ConvenioEmpresa>();
        public IList<CuentaBancoCentro> CuentasBanco { get; set; } = new List<CuentaBancoCentro>();
        public IList<DatoCalendario> DatosCalendarios { get; set; } = new List<DatoCalendario>();
    }

    public class ConfiguracionSeguridadSocial
    {
        /// <summary>
        /// Nullable, so a workplace can exist before its regime is chosen.
        /// </summary>
        public RegimenEnum? RegimenLaboral { get; set; }
        public string CodigoCuentaCotizacion { get; set; }
    }

    public enum TipoCuentaCentroEnum
    {
        CuentaSueldosSalarios,
        CuentaConcentradoraNominas,
        CuentaSeguridadSocial
    }

    public class CuentaBancoCentro : Entity
    {
        /// <summary>
        /// Tells a workplace's accounts apart by use: salaries, payroll concentration or Social
        /// Security.
        /// </summary>
        public TipoCuentaCentroEnum TipoCuenta { get; set; }
        public string IBAN { get; set; }
        public string CodigoSwift { get; set; }
    }

    public class Calendario
    {
        public int Anyo { get; set; }
    }

    /// <summary>The workplace's calendar of one year: working days a week and hours a day.</summary>
    public class DatoCalendario
    {
        public Calendario Calendario { get; set; }
        public decimal DiasTrabajo { get; set; }
        public decimal HorasTrabajo { get; set; }
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios
{
    public class ConvenioEmpresa : Entity
    {
        public string Codigo { get; set; }
        /// <summary>
        /// Kept as text here, while the category's Anyo is a number.
        /// </summary>
        public string Anyo { get; set; }
        public IList<CategoriaConvenio> Categorias { get; set; } = new List<CategoriaConvenio>();
        public IList<ConceptoSalarial> ConceptosSalariales { get; set; } = new List<ConceptoSalarial>();
    }

    public class CategoriaConvenio : Entity
    {
        public int Codigo { get; set; }
        public int Anyo { get; set; }
        public PuestoTrabajo PuestoTrabajo { get; set; }
        public Contrato Contrato { get; set; }
        public LimiteGrupoTarifa GrupoTarifa { get; set; }
        /// <summary>
        /// Null when the category states no working days or hours.
        /// </summary>
        public decimal? DiasTrabajo { get; set; }
        public decimal? HorasTrabajo { get; set; }
        public IList<ConceptoSalarialCategoria> ConceptosSalariales { get; set; } = new List<ConceptoSalarialCategoria>();
        public IList<PagaExtraCategoria> PagasExtra { get; set; } = new List<PagaExtraCategoria>();
        /// <summary>
        /// CopiarDatosAntiguedadCategoriaConvenio copies this to the fiche as it is, null included.
        /// </summary>
        public decimal? PorcentajeAntiguedad { get; set; }
    }

    /// <summary>A salary concept of a category with the amount the agreement states.</summary>
    public class ConceptoSalarialCategoria
    {
        /// <summary>
        /// Its Codigo is the key that matches a concept already on the fiche when the concepts are
        /// copied.
        /// </summary>
        public ConceptoSalarial Concepto { get; set; }
        public decimal Importe { get; set; }
    }

    public class PagaExtraCategoria
    {
        public string Descripcion { get; set; }
        /// <summary>
        /// The month is the key that matches a pay already on the fiche. If a category has two pays
        /// in the same month, the first is added and the second finds that entry, so at most it
        /// overwrites its amount.
        /// </summary>
        public int MesDevengo { get; set; }
        public decimal Importe { get; set; }
    }
}
