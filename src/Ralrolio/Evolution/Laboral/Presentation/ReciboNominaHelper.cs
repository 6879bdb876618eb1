/*
 * Turns a calculated payslip DTO into a text report. Header lines for company, centre, worker and
 * period come first, then accrual lines, totals, deduction lines, net pay and one line for each
 * receipt, all under one title. An optional second titled section holds the contract-end notice.
 * The report is only built in memory, and the caller writes it out with ReportBase.ExportPDF.
 */
using System.Collections.Generic;
using Ralrolio.Evolution.Laboral.Application.Dto.Nominas;
using Ralrolio.Evolution.Reports;

namespace Ralrolio.Evolution.Laboral.Presentation.WPF.Helpers
{
    /// <summary>Lays out the payslip receipt of a calculated payslip.</summary>
    public class ReciboNominaHelper
    {
        /// <summary>
        /// The payslip (company, centro, worker, period, accruals, deductions, net pay and the
        /// receipts paid beside it) and, when asked, the notice of the contract's end with the
        /// settlement.
        /// </summary>
        public ReportBase GetReportNotificacionFinContratoFiniquitoNomina(NominaDto nomina, bool notificacionFinContrato)
        {
            var lineas = new List<string>
            {
                string.Format("Empresa: {0} {1}   CIF: {2}", nomina.CodigoEmpresa, nomina.NombreEmpresa, nomina.NifCifEmpresa),
                string.Format("Centro de trabajo: {0} {1}", nomina.CodigoCentroTrabajo, nomina.NombreCentroTrabajo),
                string.Format("Trabajador: {0} {1}   NIF: {2}   Ficha: {3}", nomina.CodigoTrabajador, nomina.NombreTrabajador, nomina.NifNieTrabajador, nomina.NumeroFicha),
                string.Format("Periodo: {0:dd/MM/yyyy} a {1:dd/MM/yyyy}   Días: {2:0.##}", nomina.FechaInicio, nomina.FechaFin, nomina.Dias),
                string.Empty,
                "DEVENGOS"
            };
            // The same Lineas list is walked twice, accruals first and deductions second, so each
            // line lands in exactly one section and keeps its list order.
            lineas.AddRange(Lineas(nomina, false));
            // The totals come from the DTO fields, not from summing the printed lines.
            lineas.Add(string.Format("TOTAL DEVENGADO: {0:0.00}", nomina.TotalDevengado));
            lineas.Add("DEDUCCIONES");
            lineas.AddRange(Lineas(nomina, true));
            lineas.Add(string.Format("TOTAL A DEDUCIR: {0:0.00}", nomina.TotalDeducciones));
            lineas.Add(string.Format("LÍQUIDO A PERCIBIR: {0:0.00}", nomina.LiquidoPercibir));
            foreach (var recibo in nomina.Recibos)
            {
                lineas.Add(string.Format("{0}: devengado {1:0.00}, IRPF {2:0.00}, líquido {3:0.00}", recibo.Descripcion, recibo.TotalDevengado, recibo.Irpf, recibo.LiquidoPercibir));
            }

            var report = new ReportBase();
            // CreateDocument starts an empty page list before any AddLines call.
            report.CreateDocument();
            // AddLines splits at 48 lines a page, so a long payslip continues onto more pages
            // under the same title.
            report.AddLines("RECIBO DE SALARIOS", lineas);
            if (notificacionFinContrato)
            {
                // The notice is a separate AddLines call, so it always starts on its own page
                // after the payslip pages.
                report.AddLines("NOTIFICACIÓN DE FIN DE CONTRATO Y FINIQUITO", new[]
                {
                    string.Format("{0} {1}, NIF {2}:", nomina.CodigoTrabajador, nomina.NombreTrabajador, nomina.NifNieTrabajador),
                    string.Format("{0} le notifica que su contrato finaliza el {1:dd/MM/yyyy}.", nomina.NombreEmpresa, nomina.FechaBajaContrato),
                    "Con el pago de esta nómina y de su finiquito quedan saldadas las cantidades que le corresponden."
                });
            }

            return report;
        }

        private static IEnumerable<string> Lineas(NominaDto nomina, bool deducciones)
        {
            foreach (var linea in nomina.Lineas)
            {
                if (linea.EsDeduccion == deducciones)
                {
                    // Amounts use the current culture's decimal separator, so 1234.5 prints as
                    // 1234.50 or 1234,50.
                    yield return string.Format("   {0}: {1:0.00}", linea.Descripcion, linea.Importe);
                }
            }
        }
    }
}
