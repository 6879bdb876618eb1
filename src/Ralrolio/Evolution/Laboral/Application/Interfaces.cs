/*
 * Contracts of the labour application services, grouped by area: payroll, workers, collective
 * agreements, certificates, contracts, listings and the NetContrata gateway. Interfaces that
 * extend IRepositoryFactoryConsumer take their store through WithRepositoryFactory instead of
 * through the constructor. A caller therefore hands one over before the other members run, as
 * MovimientoAfiliacionService shows. ICertificadoEmpresaService and IContratoTrabajoService work
 * only on what they are passed and on files.
 */
using System;
using System.Collections.Generic;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Application.Dto.Bancos;
using Ralrolio.Evolution.Laboral.Application.Dto.Certificados;
using Ralrolio.Evolution.Laboral.Application.Dto.Contratos;
using Ralrolio.Evolution.Laboral.Application.Dto.Listados;
using Ralrolio.Evolution.Laboral.Application.Dto.Nominas;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Movimientos;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
using Ralrolio.Evolution.Laboral.Domain.Enums.Contratos;
using Ralrolio.Evolution.Laboral.Domain.Enums.Listados;

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Nominas
{
    /// <summary>The payroll engine: calculates and stores payslips, and finds the stored ones.</summary>
    public interface INominasService
    {
        NominaDto CrearNomina(int idTrabajador, DateTime fechaInicio, DateTime fechaFin, int? idFicha, bool calcularPagasExtra, bool calcularFiniquito, bool guardar, bool simulacion);

        /// <summary>
        /// Takes the period bounds and one worker's Id, and may yield several payslips.
        /// </summary>
        IEnumerable<NominaDto> ObtenerNominasDelPeriodo(DateTime fechaInicio, DateTime fechaFin, int idTrabajador);
    }

    /// <summary>Declared only: nothing resolves it (the property that would is never read).</summary>
    public interface ICalculoNominasService
    {
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores
{
    public interface ITrabajadorService : IRepositoryFactoryConsumer
    {
        /// <summary>
        /// Takes the company's Id and returns the code as text.
        /// </summary>
        string GetNextCodigoTrabajador(int empresaId);

        IList<CondicionCalculoTrabajador> GetCondicionesCalculoTrabajador();

        void ActualizarDescripcionFicha(string trabajador, string empresa, Ficha ficha);

        void CalculateCondicionesCalculo(Ficha ficha);

        void UpdateIdentificadorContrato(int idFicha, string identificadorContrato);

        /// <summary>
        /// This overload also carries the communication date, as a string rather than a DateTime.
        /// </summary>
        void UpdateIdentificadorContrato(int idFicha, string identificadorContrato, string fechaComunicacion);
    }

    public interface IMovimientoAfiliacionService : IRepositoryFactoryConsumer
    {
        /// <summary>
        /// Only the worker, the fiche and the movement type are required; every other argument
        /// defaults to null.
        /// </summary>
        MovimientoAfiliacionDto CrearMovimientoAfiliacion(int idTrabajador, int idFicha, TipoMovimientoAfiliacionEnum tipo, DateTime? fechaReal = null, DateTime? fechaEfecto = null, string situacion = null, string observaciones = null, decimal? diasVacacionesNoDisfrutadas = null);
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas
{
    public interface IConvenioService : IRepositoryFactoryConsumer
    {
        /// <summary>
        /// Both copy methods take the fiche and the agreement category, followed by the same three
        /// boolean options.
        /// </summary>
        void CopiarDatosCSCategoriaConvenio(Ficha ficha, CategoriaConvenio categoria, bool soloNuevos, bool conservarImportes, bool sustituir);

        void CopiarPagasExtraCategoriaDelConvenio(Ficha ficha, CategoriaConvenio categoria, bool soloNuevas, bool conservarImportes, bool sustituir);

        void CopiarDatosAntiguedadCategoriaConvenio(Ficha ficha);
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Certificados
{
    public interface ICertificadoEmpresaService
    {
        /// <summary>
        /// The caller chooses the output path, and nothing is returned.
        /// </summary>
        void GenerarCertificadoEmpresaXml(List<CertificadoEmpresaDto> certificados, string fichero);
    }

    public interface IDeclaracionService : IRepositoryFactoryConsumer
    {
        /// <summary>
        /// Both print methods take the workers, a file name and the fiscal year, and return a
        /// string.
        /// </summary>
        string ImprimirCertificadoRetenciones(List<TrabajadorListadoDto> trabajadores, string fichero, int ejercicio);

        string ImprimirCertificadoRetencionesNoResidentes(List<TrabajadorListadoDto> trabajadores, string fichero, int ejercicio);
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Contratos
{
    public interface IContratoTrabajoService
    {
        ContratoTrabajoDto GetDatosContrato(Trabajador trabajador, Ficha ficha);

        /// <summary>
        /// Takes the modalities on offer and returns the subset allowed for the contract;
        /// SetModalidadContrato then takes that result.
        /// </summary>
        Dictionary<ModalidadContratoEnum, string> GetModalidadesContrato(ContratoTrabajoDto contrato, Dictionary<ModalidadContratoEnum, string> modalidades);

        void SetModalidadContrato(int codigoContrato, ContratoTrabajoDto contrato, Dictionary<ModalidadContratoEnum, string> modalidades);

        /// <summary>
        /// Takes a folder, not a file name, and returns the path of the file it writes.
        /// </summary>
        string GenerarContratoTrabajoXml(List<ContratoTrabajoDto> contratos, string carpeta);
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Listados
{
    public interface IListadoService
    {
        string GetXMLTransferenciasNorma34SEPA(DateTime fechaPago, List<TrabajadorListadoDto> trabajadores, CuentaBancoDto cuentaOrdenante, MetodoPagoNorma34SEPAEnum metodoPago, string concepto);

        /// <summary>
        /// The six trailing opcion flags are positional and unnamed, so each call site must pass
        /// them in declaration order.
        /// </summary>
        IList<ResumenNominaDto> GetDatosResumenNominaDinamico(List<TrabajadorListadoDto> trabajadores, List<CentroListadoDto> centros, bool incluirDevengos, bool incluirDeducciones, bool incluirTotales, bool incluirBases, bool incluirCostes, TipoImportesDiasEnum tipoImportesDias, bool agruparPorCentro, DateTime fechaInicio, DateTime fechaFin, ModoSalidaEnum modoSalida, TipoSecuencia1Enum secuencia, bool opcion1, bool opcion2, bool opcion3, bool opcion4, bool opcion5, bool opcion6);
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Interfaces.NetContrata
{
    /// <summary>The NetContrata gateway to Contrat@, Sistema RED and Certific@2.</summary>
    public interface INetContrataService
    {
        /// <summary>
        /// Every argument after the certificate serial is optional, and the result is typed object,
        /// so the caller casts it.
        /// </summary>
        object Execute(string nifCifAsesoria, string serial, MovimientoAfiliacionDto movimiento = null, object datosAdicionales = null, OpcionesNetContrataEnum? opcion = null, string fichero = null, TrabajadorDto trabajador = null, FichaDto ficha = null, object parametro1 = null, object parametro2 = null, CertificadoEmpresaDto certificadoEmpresa = null);

        /// <summary>
        /// Chooses the gateway option from a contract's data.
        /// </summary>
        OpcionesNetContrataEnum GetOpcion(ContratoTrabajoDto contrato);

        /// <summary>
        /// Generic over the type to be read from the response XML text.
        /// </summary>
        T GetRespuestaNetContrata<T>(string xml);
    }
}

namespace Ralrolio.Evolution.Application.Services.Interfaces
{
    /// <summary>Declared only: nothing resolves it (the property that would is never read).</summary>
    public interface ICertificadoDigitalService : IRepositoryFactoryConsumer
    {
    }
}
