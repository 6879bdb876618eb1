using System;
using Ralrolio.Evolution.Laboral.Application.Dto.Nominas;
using Ralrolio.Evolution.Reports;

namespace Ralrolio.Evolution.Laboral.Presentation.WPF.Helpers
{
    /// <summary>Lays out the payslip receipt of a calculated payslip.</summary>
    public class ReciboNominaHelper
    {
        public ReportBase GetReportNotificacionFinContratoFiniquitoNomina(NominaDto nomina, bool notificacionFinContrato)
        {
            throw new NotImplementedException();
        }
    }
}
