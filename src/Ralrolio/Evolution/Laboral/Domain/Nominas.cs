using System;
using System.Collections.Generic;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Evolution.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;

namespace Ralrolio.Evolution.Laboral.Domain.Entities.Nominas
{
    /// <summary>A calculated payslip of a worker's fiche for a period.</summary>
    public class Nomina : Entity
    {
        public Trabajador Trabajador { get; set; }
        public Ficha Ficha { get; set; }
        public Empresa Empresa { get; set; }
        public string NombreEmpresa { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public decimal LiquidoPercibir { get; set; }
        public IList<ReciboPagaExtra> RecibosPagaExtra { get; set; } = new List<ReciboPagaExtra>();
        public ReciboFiniquito ReciboFiniquito { get; set; }

        public bool HasReciboFiniquito
        {
            get { return this.ReciboFiniquito != null; }
        }
    }

    public class ReciboPagaExtra
    {
        public decimal LiquidoPercibir { get; set; }
    }

    public class ReciboFiniquito
    {
        public decimal LiquidoPercibir { get; set; }
    }
}
