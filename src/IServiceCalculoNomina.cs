/*
 * Declares a WCF service contract whose two operations both take a company, a worker and a start
 * and end date, and return a DocumentoType.
 */
using System;
using System.ServiceModel;
using Ralrolio.Evolution.Services.DataContract;

namespace WcfServiceLaboral
{
    [ServiceContract]
    public interface IServiceCalculoNomina
    {
        [OperationContract]
        DocumentoType CalculateNomina(EmpresaType empresaType, TrabajadorType trabajador, DateTime fechaInicio, DateTime fechaFin);

        [OperationContract]
        DocumentoType GetNomina(EmpresaType empresaType, TrabajadorType trabajador, DateTime fechaInicio, DateTime fechaFin);
    }
}
