using System;
using System.Collections.Generic;
using System.Linq;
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
        public decimal Dias { get; set; }
        public List<LineaNomina> Lineas { get; set; } = new List<LineaNomina>();
        public decimal TotalDevengado { get; set; }
        public decimal SeguridadSocial { get; set; }
        public decimal Irpf { get; set; }
        public decimal TotalDeducciones { get; set; }
        public decimal LiquidoPercibir { get; set; }
        public IList<ReciboPagaExtra> RecibosPagaExtra { get; set; } = new List<ReciboPagaExtra>();
        public ReciboFiniquito ReciboFiniquito { get; set; }

        public bool HasReciboFiniquito
        {
            get { return this.ReciboFiniquito != null; }
        }

        /// <summary>What the worker earns with this payslip: its gross and that of its receipts.</summary>
        public decimal TotalPercepciones
        {
            get { return this.TotalDevengado + this.RecibosPagaExtra.Sum(x => x.TotalDevengado) + (this.HasReciboFiniquito ? this.ReciboFiniquito.TotalDevengado : 0); }
        }

        /// <summary>The IRPF withheld from this payslip and its receipts.</summary>
        public decimal TotalRetencionesIrpf
        {
            get { return this.Irpf + this.RecibosPagaExtra.Sum(x => x.Irpf) + (this.HasReciboFiniquito ? this.ReciboFiniquito.Irpf : 0); }
        }
    }

    /// <summary>A line of the payslip: an accrual (devengo) or a deduction, with its amount.</summary>
    public class LineaNomina
    {
        public string Descripcion { get; set; }
        public decimal Importe { get; set; }
        public bool EsDeduccion { get; set; }
    }

    /// <summary>A receipt paid beside the payslip (an extra pay or the settlement).</summary>
    public class ReciboNomina
    {
        public string Descripcion { get; set; }
        public decimal TotalDevengado { get; set; }
        public decimal Irpf { get; set; }
        public decimal LiquidoPercibir { get; set; }
    }

    public class ReciboPagaExtra : ReciboNomina
    {
    }

    public class ReciboFiniquito : ReciboNomina
    {
    }
}
