// Stand-in for the payroll calculation engine, which would outgrow all its callers. It still
// computes from the worker's fiche: the days of the period inside the contract, the salary
// concepts (reduced when part time) prorated by days out of 30, hourly-price variations times
// the presence hours of the days worked, the worker's Social Security contributions and IRPF
// withholding; it stores the payslip as a Nomina entity so that the other operations find it.
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.Utils;
using Ralrolio.Evolution.Laboral.Application.Dto.Nominas;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Nominas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Nominas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;

namespace Stubs.Nominas
{
    public class NominasService : INominasService
    {
        private const decimal ContingenciasComunes = 4.70m;
        private const decimal Desempleo = 1.55m;
        private const decimal DesempleoDuracionDeterminada = 1.60m;
        private const decimal FormacionProfesional = 0.10m;

        private readonly IRepositoryFactory repositoryFactory;

        public NominasService(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// The payslip of the fiche (the one given, or else the one whose contract overlaps the
        /// period) for the part of the period inside its contract; null when no contract does.
        /// A payslip of the same fiche and period is calculated anew in its place.
        /// </summary>
        public NominaDto CrearNomina(int idTrabajador, DateTime fechaInicio, DateTime fechaFin, int? idFicha, bool calcularPagasExtra, bool calcularFiniquito, bool guardar, bool simulacion)
        {
            var trabajador = this.repositoryFactory.GetById<Trabajador>(idTrabajador);
            var ficha = trabajador.Fichas
                .Where(x => idFicha.HasValue ? x.Id == idFicha.Value : x.DatosContrato.FechaAlta <= fechaFin && (!x.DatosContrato.FechaBaja.HasValue || x.DatosContrato.FechaBaja >= fechaInicio))
                .OrderBy(x => x.DatosContrato.FechaAlta).LastOrDefault();
            if (ficha == null)
            {
                return null;
            }

            var contrato = ficha.DatosContrato;
            var desde = new[] { fechaInicio.Date, contrato.FechaAlta.Value.Date }.Max();
            var hasta = new[] { fechaFin.Date, (contrato.FechaBaja ?? fechaFin).Date }.Min();
            if (hasta < desde)
            {
                return null;
            }

            var diasTrabajados = Enumerable.Range(0, (hasta - desde).Days + 1).Select(x => desde.AddDays(x)).ToList();

            var nomina = this.repositoryFactory.GetAll<Nomina>().FirstOrDefault(x => x.Ficha == ficha && x.FechaInicio == fechaInicio && x.FechaFin == fechaFin) ?? new Nomina();
            nomina.Trabajador = trabajador;
            nomina.Ficha = ficha;
            nomina.Empresa = trabajador.Empresa.Empresa;
            nomina.NombreEmpresa = trabajador.Empresa.Empresa.Nombre;
            nomina.FechaInicio = fechaInicio;
            nomina.FechaFin = fechaFin;
            nomina.Dias = Math.Min(diasTrabajados.Count, 30);
            nomina.Lineas = new List<LineaNomina>();
            nomina.RecibosPagaExtra = new List<ReciboPagaExtra>();
            nomina.ReciboFiniquito = null;

            foreach (var concepto in ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador)
            {
                var importe = (concepto.ImporteReducido ?? concepto.ImporteInformado) * nomina.Dias / 30;
                Devengo(nomina, concepto.ConceptoSalarialMaestro.Descripcion, importe);
            }

            var variaciones = ficha.Variaciones.OfType<VariacionConceptoSalarialTrabajador>().Where(x => x.Clave == ClaveCalculoConceptoSalarial.CalculoDiasHoras).ToList();
            foreach (var variacion in variaciones)
            {
                var horas = diasTrabajados.Where(x => x.Year == variacion.Anyo && x.Month == variacion.Mes).Sum(x => HorasDePresencia(contrato, x));
                if (horas > 0)
                {
                    Devengo(nomina, string.Format("{0} ({1:0.##} h x {2:0.00})", variacion.Concepto == null ? "PRECIO HORA" : variacion.Concepto.Descripcion, horas, variacion.Importe), horas * variacion.Importe);
                }
            }

            nomina.TotalDevengado = nomina.Lineas.Sum(x => x.Importe);
            var desempleo = contrato.FechaBaja.HasValue ? DesempleoDuracionDeterminada : Desempleo;
            nomina.SeguridadSocial = Deduccion(nomina, "Contingencias comunes", ContingenciasComunes)
                + Deduccion(nomina, "Desempleo", desempleo)
                + Deduccion(nomina, "Formación profesional", FormacionProfesional);
            var porcentajeIrpf = ficha.DatosIrpf.PorcentajeAplicado ?? 0;
            nomina.Irpf = Deduccion(nomina, "Retención IRPF", porcentajeIrpf);
            nomina.TotalDeducciones = nomina.SeguridadSocial + nomina.Irpf;
            nomina.LiquidoPercibir = nomina.TotalDevengado - nomina.TotalDeducciones;

            if (calcularPagasExtra)
            {
                foreach (var paga in ficha.DatosConceptosSalariales.PagasExtraTrabajador.Where(x => diasTrabajados.Any(d => d.Month == x.MesDevengo)))
                {
                    var importe = paga.Importe * (ficha.DatosConceptosSalariales.PorcentajeReduccionSalarios ?? 100) / 100;
                    nomina.RecibosPagaExtra.Add(Recibo<ReciboPagaExtra>(paga.Descripcion, importe, porcentajeIrpf));
                }
            }

            if (calcularFiniquito && contrato.FechaBaja.HasValue && contrato.FechaBaja.Value.Date == hasta && ficha.DatosContrato.DatosBaja.CalcularFiniquitoDeFechaBaja)
            {
                var vacaciones = ficha.Variaciones.OfType<VariacionDiaYHora>().Where(x => x.Tipo == TipoDiaYHoraEnum.NoDisfrutadas && x.Anyo == hasta.Year && x.Mes == hasta.Month).Sum(x => x.TotalDias ?? 0);
                var salarioDia = ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador.Sum(x => x.ImporteReducido ?? x.ImporteInformado) / 30;
                nomina.ReciboFiniquito = Recibo<ReciboFiniquito>(string.Format("FINIQUITO ({0:0.##} días de vacaciones no disfrutadas)", vacaciones), vacaciones * salarioDia, porcentajeIrpf);
            }

            if (guardar && !simulacion)
            {
                this.repositoryFactory.SaveOrUpdate(nomina);
            }

            return ToDto(nomina);
        }

        /// <summary>The stored payslips of the worker that overlap the period, the earliest first.</summary>
        public IEnumerable<NominaDto> ObtenerNominasDelPeriodo(DateTime fechaInicio, DateTime fechaFin, int idTrabajador)
        {
            return this.repositoryFactory.GetAll<Nomina>()
                .Where(x => x.Trabajador.Id == idTrabajador && x.FechaInicio <= fechaFin && x.FechaFin >= fechaInicio)
                .OrderBy(x => x.FechaInicio).ToList().Select(ToDto);
        }

        private static decimal HorasDePresencia(DatosContrato contrato, DateTime dia)
        {
            var horas = new[] { contrato.HorasDePresenciaDomingo, contrato.HorasDePresenciaLunes, contrato.HorasDePresenciaMartes, contrato.HorasDePresenciaMiercoles, contrato.HorasDePresenciaJueves, contrato.HorasDePresenciaViernes, contrato.HorasDePresenciaSabado };
            return horas[(int)dia.DayOfWeek] ?? 0;
        }

        private static void Devengo(Nomina nomina, string descripcion, decimal importe)
        {
            nomina.Lineas.Add(new LineaNomina { Descripcion = descripcion, Importe = importe.Redondear(2) });
        }

        private static decimal Deduccion(Nomina nomina, string descripcion, decimal porcentaje)
        {
            var importe = (nomina.TotalDevengado * porcentaje / 100).Redondear(2);
            nomina.Lineas.Add(new LineaNomina { Descripcion = string.Format("{0} ({1:0.00} %)", descripcion, porcentaje), Importe = importe, EsDeduccion = true });
            return importe;
        }

        private static T Recibo<T>(string descripcion, decimal importe, decimal porcentajeIrpf) where T : ReciboNomina, new()
        {
            var irpf = (importe * porcentajeIrpf / 100).Redondear(2);
            return new T { Descripcion = descripcion, TotalDevengado = importe.Redondear(2), Irpf = irpf, LiquidoPercibir = importe.Redondear(2) - irpf };
        }

        private static NominaDto ToDto(Nomina nomina)
        {
            var ficha = nomina.Ficha;
            var dto = new NominaDto
            {
                IdFicha = ficha.Id,
                FechaInicio = nomina.FechaInicio,
                FechaFin = nomina.FechaFin,
                NifCifEmpresa = nomina.Empresa.NifCif,
                CodigoEmpresa = nomina.Empresa.Codigo,
                NombreEmpresa = nomina.NombreEmpresa,
                CodigoCentroTrabajo = ficha.DatosIdentificacion.CentroTrabajo.Codigo,
                NombreCentroTrabajo = ficha.DatosIdentificacion.CentroTrabajo.Nombre,
                CodigoTrabajador = nomina.Trabajador.CodigoTrabajador,
                NombreTrabajador = nomina.Trabajador.NombreCompleto,
                NifNieTrabajador = nomina.Trabajador.NifCif,
                NumeroFicha = ficha.Numero,
                FechaBajaContrato = ficha.DatosContrato.FechaBaja,
                Dias = nomina.Dias,
                Lineas = nomina.Lineas,
                TotalDevengado = nomina.TotalDevengado,
                TotalDeducciones = nomina.TotalDeducciones,
                LiquidoPercibir = nomina.LiquidoPercibir
            };
            dto.Recibos.AddRange(nomina.RecibosPagaExtra);
            if (nomina.HasReciboFiniquito)
            {
                dto.Recibos.Add(nomina.ReciboFiniquito);
            }

            return dto;
        }
    }
}
