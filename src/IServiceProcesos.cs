/*
 * Declares a WCF service contract of twelve operations, eleven of which return a DocumentoType.
 * Seven of them take a nifCifAsesoria string, a worker and a CertificadoDigitalType, and the first
 * five of those also take an EmpresaType. GetCertificadosDigitales is the one operation that
 * returns a list instead, of the CertificadoDigitalType the other seven take. The last four
 * operations need no certificate at all.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Ralrolio.Evolution.Services.DataContract;

namespace WcfServiceLaboral
{
    [ServiceContract]
    public interface IServiceProcesos
    {
        [OperationContract]
        IList<CertificadoDigitalType> GetCertificadosDigitales();

        [OperationContract]
        DocumentoType GetContrato(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        [OperationContract]
        DocumentoType RegisterContratoTrabajo(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        /// <summary>
        /// Same parameters as the registration operations around it, plus the TipoAltaBajaEnumType
        /// value.
        /// </summary>
        [OperationContract]
        DocumentoType RegisterAltaBajaContratacionTrabajador(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType, TipoAltaBajaEnumType tipo);

        [OperationContract]
        DocumentoType RegisterModificacionAltaContratacionTrabajador(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        [OperationContract]
        DocumentoType RegisterCertificadoEmpresaCese(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        /// <summary>
        /// Unlike RegisterCertificadoEmpresaCese above, this one and the next take no EmpresaType,
        /// only the worker.
        /// </summary>
        [OperationContract]
        DocumentoType GetCertificadoEmpresaCese(string nifCifAsesoria, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        [OperationContract]
        DocumentoType GetInfoRegisterCertificadoEmpresaCese(string nifCifAsesoria, TrabajadorType trabajadorType,
            CertificadoDigitalType certificadoDigitalType);

        /// <summary>
        /// The year arrives as a plain int in ejercicio, and noResidente is a flag.
        /// </summary>
        [OperationContract]
        DocumentoType GetCertificadoRetencionTrabajador(TrabajadorType trabajadorType, bool noResidente, int ejercicio);

        /// <summary>
        /// Takes a whole list of workers rather than one, plus two separate dates.
        /// </summary>
        [OperationContract]
        DocumentoType GetPagoTransferenciaSEPA(IList<TrabajadorType> trabajadores, DateTime periodo, DateTime fechaPago);

        [OperationContract]
        DocumentoType GetListadoResumenNomina(EmpresaType empresa, IList<TrabajadorType> trabajadores, DateTime periodo);

        /// <summary>
        /// Takes only the company, with no worker list or date.
        /// </summary>
        [OperationContract]
        DocumentoType GetListadoRetenciones(EmpresaType empresa);
    }
}
