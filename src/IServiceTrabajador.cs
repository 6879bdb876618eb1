/*
 * Declares a WCF service contract for reading companies, centres, agreements, workers and
 * reference lists, and for saving one TrabajadorType. Most lookups come in pairs, one taking plain
 * string codes and the other the matching data-contract object. Besides the WCF attributes, the
 * interface extends IServiceBase, IDbContextScoped, ITransientDependency and ILifetimeDependency,
 * so any implementation must satisfy those as well.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Ralrolio.Core.Infraestructure.CrossCutting.Dependency;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Services.DataContract;
using Ralrolio.Evolution.Services.ServiceHostFactory;

namespace WcfServiceLaboral
{
    /// <summary>
    /// WCF does not accept two operations with the same name in one contract, so each lookup
    /// variant carries its own method name instead of being an overload.
    /// </summary>
    [ServiceContract]
    public interface IServiceTrabajador : IServiceBase, IDbContextScoped, ITransientDependency, ILifetimeDependency
    {
        [OperationContract]
        IList<EmpresaType> GetEmpresas();

        [OperationContract]
        IList<CentroType> GetCentrosByCodigoEmpresa(string codigoEmpresa);

        [OperationContract]
        IList<CentroType> GetCentrosByEmpresaType(EmpresaType empresa);

        /// <summary>
        /// Needs both a company code and a centre code as strings; the next operation takes the
        /// same pair as EmpresaType and CentroType.
        /// </summary>
        [OperationContract]
        IList<ConvenioType> GetConveniosByCodigoEmpresaCodigoCentro(string codigoEmpresa, string codigoCentro);

        [OperationContract]
        IList<ConvenioType> GetConveniosByEmpresaTypeCentroType(EmpresaType empresa, CentroType centro);

        [OperationContract]
        CuentaBancoType GetCuentaBancoPagoNominaByCodigoEmpresaCodigoCentro(string codigoEmpresa, string codigoCentro);

        [OperationContract]
        CuentaBancoType GetCuentaBancoPagoNominaByEmpresaTypeCentroType(EmpresaType empresa, CentroType centro);

        [OperationContract]
        IList<TrabajadorType> GetTrabajadoresByCodigoEmpresa(string codigoEmpresa);

        [OperationContract]
        IList<TrabajadorType> GetTrabajadoresByEmpresa(EmpresaType empresa);

        [OperationContract]
        TrabajadorType GetTrabajadorByCodigoEmpresaByCodigoTrabajador(string codigoEmpresa, string codigoTrabajador);

        [OperationContract]
        TrabajadorType GetTrabajadorByEmpresaCodigoTrabajador(EmpresaType empresa, string codigoTrabajador);

        /// <summary>
        /// Finds a worker by NIF/CIF instead of by worker code, again in a string form and an
        /// EmpresaType form.
        /// </summary>
        [OperationContract]
        TrabajadorType GetTrabajadorByCodigoEmpresaNifCifTrabajador(string codigoEmpresa, string nifCifTrabajador);

        [OperationContract]
        TrabajadorType GetTrabajadorByEmpresaNifCifTrabajador(EmpresaType empresa, string nifCifTrabajador);

        [OperationContract]
        IList<CodigoCNOType> GetCodigosCNO();

        [OperationContract]
        IList<CodigoCNOType> GetCodigosCNOByCodigoGrupo(string codigoGrupo);

        /// <summary>
        /// Returns string-to-string pairs instead of CodigoCNOType items.
        /// </summary>
        [OperationContract]
        Dictionary<string, string> GetGruposCodigosCNO();

        [OperationContract]
        IList<TipoViaType> GetTiposVias();

        [OperationContract]
        IList<ProvinciaType> GetProvincias();

        [OperationContract]
        IList<PoblacionType> GetPoblaciones();

        [OperationContract]
        IList<PoblacionType> GetPoblacionesByCodigoProvincia(string codigoProvincia);

        /// <summary>
        /// Same lookup as the one above, but keyed by an int id instead of a string code.
        /// </summary>
        [OperationContract]
        IList<PoblacionType> GetPoblacionesByIdProvincia(int idProvincia);

        /// <summary>
        /// Filters by the same RegimenEnum that GetTarifasByRegimen takes.
        /// </summary>
        [OperationContract]
        IList<ContratoType> GetContratos(RegimenEnum regimen);

        [OperationContract]
        IList<CategoriaType> GetCategorias(ConvenioType convenio);

        [OperationContract]
        IList<TarifaType> GetTarifasByRegimen(RegimenEnum regimen);

        /// <summary>
        /// The centre can be given as an int id here or as a CentroType in the next operation.
        /// </summary>
        [OperationContract]
        IList<TarifaType> GetTarifasByCentroId(int idCentro);

        [OperationContract]
        IList<TarifaType> GetTarifasByCentro(CentroType centro);

        [OperationContract]
        IList<PaisType> GetPaises();

        /// <summary>
        /// The dictionary is keyed by the TipoNivelFormativo enum, with a string per value.
        /// </summary>
        [OperationContract]
        Dictionary<TipoNivelFormativo, string> GetTiposNivelFormativo();

        /// <summary>
        /// Unlike the Get operations, it takes a TrabajadorType and returns one.
        /// </summary>
        [OperationContract]
        TrabajadorType SaveOrUpdateContratacion(TrabajadorType trabajador);
    }
}
