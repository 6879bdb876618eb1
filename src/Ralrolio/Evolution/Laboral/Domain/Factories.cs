/*
 * Creates domain objects with their starting values. GrupoTarifaFactory keeps one shared table of
 * tariff groups per regime. TrabajadorFactory builds a worker tied to a company, a numbered fiche
 * seeded with calculation conditions and an IRPF key, an empty payment account record and a salary
 * concept variation for one month.
 */
using System;
using System.Collections.Generic;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Irpf;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;

namespace Ralrolio.Evolution.Laboral.Domain.Factories.Maestros
{
    /// <summary>The Social Security tariff groups of each regime.</summary>
    public static class GrupoTarifaFactory
    {
        /// <summary>
        /// Static and shared, so a change to a list is seen by every caller. Only the General
        /// regime has an entry; indexing with EmpleadosHogar or Agrario throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<RegimenEnum, IList<LimiteGrupoTarifa>> Limites = new Dictionary<RegimenEnum, IList<LimiteGrupoTarifa>>
        {
            {
                RegimenEnum.General, new List<LimiteGrupoTarifa>
                {
                    new LimiteGrupoTarifa { Codigo = 1, Descripcion = "Ingenieros y Licenciados. Personal de alta dirección" },
                    new LimiteGrupoTarifa { Codigo = 2, Descripcion = "Ingenieros Técnicos, Peritos y Ayudantes Titulados" },
                    new LimiteGrupoTarifa { Codigo = 3, Descripcion = "Jefes Administrativos y de Taller" },
                    new LimiteGrupoTarifa { Codigo = 4, Descripcion = "Ayudantes no Titulados" },
                    new LimiteGrupoTarifa { Codigo = 5, Descripcion = "Oficiales Administrativos" },
                    new LimiteGrupoTarifa { Codigo = 6, Descripcion = "Subalternos" },
                    new LimiteGrupoTarifa { Codigo = 7, Descripcion = "Auxiliares Administrativos" },
                    new LimiteGrupoTarifa { Codigo = 8, Descripcion = "Oficiales de primera y segunda" },
                    new LimiteGrupoTarifa { Codigo = 9, Descripcion = "Oficiales de tercera y Especialistas" },
                    new LimiteGrupoTarifa { Codigo = 10, Descripcion = "Peones" },
                    new LimiteGrupoTarifa { Codigo = 11, Descripcion = "Trabajadores menores de dieciocho años" }
                }
            }
        };
    }
}

namespace Ralrolio.Evolution.Laboral.Domain.Factories.Trabajadores
{
    public static class TrabajadorFactory
    {
        public static Trabajador CreateTrabajador(int empresaId)
        {
            // Only the company id is set; everything else keeps its default.
            return new Trabajador { EmpresaId = empresaId };
        }

        /// <summary>A new fiche with its parts created, the calculation conditions and the IRPF key.</summary>
        public static Ficha CreateFicha(int numero, IList<CondicionCalculoTrabajador> condicionesCalculo, ClavePercepcionIrpf clavePercepcionIrpf)
        {
            var ficha = new Ficha { Numero = numero };
            // A null list becomes an empty one, so code that walks the conditions, such as
            // CalculateCondicionesCalculo, never meets null here.
            ficha.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador = condicionesCalculo ?? new List<CondicionCalculoTrabajador>();
            ficha.DatosIrpf.WithClavePercepcionIrpf(clavePercepcionIrpf);
            return ficha;
        }

        public static DatosCCCPago CreateDatosCuentaPago()
        {
            return new DatosCCCPago();
        }

        public static VariacionConceptoSalarialTrabajador CreateVariacionConceptoSalarial(DateTime fecha, TipoConceptoSalarialEnum tipo)
        {
            // Only year and month are kept, so any day of a month gives the same period.
            return new VariacionConceptoSalarialTrabajador { Anyo = fecha.Year, Mes = fecha.Month, Tipo = tipo };
        }
    }
}
