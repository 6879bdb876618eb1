/*
 * Exposes read operations for companies, work centres, agreements, bank accounts, workers and
 * master tables, each turned into a transfer type through the base TypeAdapter, plus a hiring
 * operation that saves a worker with one contract record (ficha). Master lists are loaded on first
 * use and kept in instance fields for the life of the object, so repeated calls reuse one
 * repository read. SaveOrUpdateContratacion checks the company, creates or loads the worker
 * entity, fills and validates it through FillTrabajador and FillFicha, saves it and projects the
 * saved entity back to the caller. FillFicha's steps share state on the ficha, so later steps read
 * what earlier ones set: the centre and category, the part-time coefficient, the reduction
 * percentage and the dates. Validation stops at the first problem by throwing a plain Exception
 * with a Spanish message, before anything reaches SaveOrUpdate. The Prueba methods build a fixed
 * sample worker and send it through the same save path.
 */
using Ralrolio.Core.Application.Interfaces.Mappers;
using Ralrolio.Core.Application.Dto;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Core.Infraestructure.CrossCutting.Dependency;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
using Ralrolio.Core.Infraestructure.Utils;
using Ralrolio.Evolution.Application.Dto.Maestros;
using Ralrolio.Evolution.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Presentation.WPF.Dto.Nominas;
using Ralrolio.Evolution.Services.DataContract;
using Ralrolio.Evolution.Services.ServiceHostFactory;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores;
using Ralrolio.Evolution.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas;
using Ralrolio.Core.Infraestructure.Utils.Cloning;
using Ralrolio.Evolution.Laboral.Domain.Factories.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Factories.Trabajadores;
using Ralrolio.Evolution.Domain.Entities.Bancos;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.ConceptosSalariales;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;
using Ralrolio.Evolution.Laboral.Application.Dto.Empresas.Convenios;
using Ralrolio.Core.Application.Dto.Collections;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Irpf;

namespace WcfServiceLaboral
{
	/// <summary>
	/// Nothing in this class clears the cached fields, so repository changes made after a list's
	/// first read are not seen by the same instance.
	/// </summary>
	public class ServiceTrabajador : Ralrolio.Evolution.Services.ServiceHostFactory.ServiceBase, IServiceTrabajador
	{

		#region Properties

		/// <summary>
		/// Stays null until TrabajadorService is first read.
		/// </summary>
		private Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores.ITrabajadorService trabajadorService;
		/// <summary>
		/// Resolves the service from the container on first access and binds it to this service's
		/// RepositoryFactory, so its queries and the ones here share one factory; later reads
		/// return that same instance.
		/// </summary>
		private Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores.ITrabajadorService TrabajadorService
		{
			get
			{
				if (trabajadorService == null)
				{
					trabajadorService = ContainerBootstrapper.Resolve<Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores.ITrabajadorService>();
					trabajadorService.WithRepositoryFactory(base.RepositoryFactory);
				}
				return trabajadorService;
			}
		}

		/// <summary>
		/// Stays null until ConvenioService is first read.
		/// </summary>
		private Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas.IConvenioService convenioService;
		/// <summary>
		/// Resolved and bound to the base RepositoryFactory on first use, like TrabajadorService;
		/// the salary concept, extra pay and seniority steps of FillFicha are its callers.
		/// </summary>
		private Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas.IConvenioService ConvenioService
		{
			get
			{
				if (convenioService == null)
				{
					convenioService = ContainerBootstrapper.Resolve<Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas.IConvenioService>();
					convenioService.WithRepositoryFactory(base.RepositoryFactory);
				}
				return convenioService;
			}
		}

        /// <summary>
        /// Stays null until Paises is first read.
        /// </summary>
        private IList<Pais> paises;
        /// <summary>
        /// Loads every country once with GetAll and ToList; GetPaises and the nationality lookup in
        /// FillTrabajador both read this list.
        /// </summary>
        private IList<Pais> Paises
        {
            get
            {
				if (paises == null)
				{
					paises = base.RepositoryFactory.GetAll<Pais>().ToList();
				}
				return paises;
            }
        }

        /// <summary>
        /// Stays null until CodigosCNO is first read.
        /// </summary>
        private IList<CodigoCNO> codigosCNO;
        /// <summary>
        /// Full list of CNO codes, loaded once; the CNO getters and FillDatosIdentificacion search
        /// it in memory.
        /// </summary>
        private IList<CodigoCNO> CodigosCNO
        {
            get
            {
                if (codigosCNO == null)
                {
					codigosCNO = base.RepositoryFactory.GetAll<CodigoCNO>().ToList();
                }
                return codigosCNO;
            }
        }

		/// <summary>
		/// Stays null until GruposCNO is first read.
		/// </summary>
		private IList<GrupoCNO> grupoCodigosCNO;
		/// <summary>
		/// CNO groups, loaded once and used only by GetGruposCodigosCNO.
		/// </summary>
		private IList<GrupoCNO> GruposCNO
		{
			get
			{
				if (grupoCodigosCNO == null)
				{
					grupoCodigosCNO = base.RepositoryFactory.GetAll<GrupoCNO>().ToList();
				}
				return grupoCodigosCNO;
			}
		}

		/// <summary>
		/// Stays null until TiposVia is first read.
		/// </summary>
		private IList<TipoVia> tiposVia;
		/// <summary>
		/// Street types loaded once; FillDomicilio resolves the caller's street type against this
		/// list by Codigo.
		/// </summary>
		private IList<TipoVia> TiposVia
		{
			get
			{
				if (tiposVia == null)
				{
					tiposVia = base.RepositoryFactory.GetAll<TipoVia>().ToList();
				}
				return tiposVia;
			}
		}

		/// <summary>
		/// Stays null until Provincias is first read.
		/// </summary>
		private IList<Provincia> provincias;
		/// <summary>
		/// Provinces loaded once; FillDomicilio resolves the province by Codigo here.
		/// </summary>
		private IList<Provincia> Provincias
		{
			get
			{
				if (provincias == null)
				{
					provincias = base.RepositoryFactory.GetAll<Provincia>().ToList();
				}
				return provincias;
			}
		}

		/// <summary>
		/// Stays null until Poblaciones is first read.
		/// </summary>
		private IList<Poblacion> poblaciones;
		/// <summary>
		/// Towns loaded once; the province-filtered getters filter this in-memory list, and
		/// FillDomicilio matches towns by Codigo alone.
		/// </summary>
		private IList<Poblacion> Poblaciones
		{
			get
			{
				if (poblaciones == null)
				{
					poblaciones = base.RepositoryFactory.GetAll<Poblacion>().ToList();
				}
				return poblaciones;
			}
		}

		/// <summary>
		/// Stays null until Contratos is first read.
		/// </summary>
		private IList<Contrato> contratos;
		/// <summary>
		/// Contract types loaded once for GetContratos.
		/// </summary>
		private IList<Contrato> Contratos
		{
			get
			{
				if (contratos == null)
				{
					contratos = base.RepositoryFactory.GetAll<Contrato>().ToList();
				}
				return contratos;
			}
		}

		/// <summary>
		/// Stays null until Bancos is first read.
		/// </summary>
		private IList<Ralrolio.Evolution.Domain.Entities.Bancos.Banco> bancos;
		/// <summary>
		/// Banks loaded once; FillCCCPago finds the worker's bank here by the bank code cut from
		/// the IBAN.
		/// </summary>
		private IList<Ralrolio.Evolution.Domain.Entities.Bancos.Banco> Bancos
		{
			get
			{
				if (bancos == null)
				{
					bancos = base.RepositoryFactory.GetAll<Ralrolio.Evolution.Domain.Entities.Bancos.Banco>().ToList();
				}
				return bancos;
			}
		}

		/// <summary>
		/// Stays null until TiposDocumento is first read.
		/// </summary>
		private IList<TipoDocumentoNif> tiposDocumento;
		/// <summary>
		/// Identity document types; FillTrabajador picks one by the enum value derived from the
		/// NIF/CIF.
		/// </summary>
		private IList<TipoDocumentoNif> TiposDocumento
		{
			get
			{
				if (tiposDocumento == null)
				{
					tiposDocumento = base.RepositoryFactory.GetAll<TipoDocumentoNif>().ToList();
				}
				return tiposDocumento;
			}
		}

		/// <summary>
		/// Stays null until ClavesPercepcionIrpf is first read.
		/// </summary>
		private IList<ClavePercepcionIrpf> clavesPercepcionIrpf;
		/// <summary>
		/// IRPF payment keys loaded once; CrearFicha and FillDatosIRPF pick keys from it by Codigo.
		/// </summary>
		private IList<ClavePercepcionIrpf> ClavesPercepcionIrpf
		{
			get
			{
				if (clavesPercepcionIrpf == null)
				{
					clavesPercepcionIrpf = base.RepositoryFactory.GetAll<ClavePercepcionIrpf>().ToList();
				}
				return clavesPercepcionIrpf;
			}
		}

		/// <summary>
		/// Stays null until SubClavesPercepcionIrpf is first read.
		/// </summary>
		private IList<SubClavePercepcionIrpf> subClavesPercepcionIrpf;
		/// <summary>
		/// IRPF payment sub-keys, read only in the non-resident branch of FillDatosIRPF.
		/// </summary>
		private IList<SubClavePercepcionIrpf> SubClavesPercepcionIrpf
		{
			get
			{
				if (subClavesPercepcionIrpf == null)
				{
					subClavesPercepcionIrpf = base.RepositoryFactory.GetAll<SubClavePercepcionIrpf>().ToList();
				}
				return subClavesPercepcionIrpf;
			}
		}

		/// <summary>
		/// Stays null until TiposNivelFormativo is first read.
		/// </summary>
		private Dictionary<TipoNivelFormativo, String> tiposNivelFormativo;
		/// <summary>
		/// Unlike the other caches, this one comes from the enum's translated values and not from
		/// the repository.
		/// </summary>
		private Dictionary<TipoNivelFormativo, String> TiposNivelFormativo
		{
			get
			{
				if (tiposNivelFormativo == null)
				{
					tiposNivelFormativo = EnumExtensions.GetTranslatedValues<TipoNivelFormativo>(false);
				}
				return tiposNivelFormativo;
			}
		}

		/// <summary>
		/// Stays null until TiposCausaBajaCendar is first read.
		/// </summary>
		private IList<TipoCausaBajaCendar> tiposCausaBajaCendar;
		/// <summary>
		/// Leave cause codes; SetValuesByDefault picks the default CENDAR cause from this list.
		/// </summary>
		private IList<TipoCausaBajaCendar> TiposCausaBajaCendar
		{
			get
			{
				if (tiposCausaBajaCendar == null)
				{
					tiposCausaBajaCendar = base.RepositoryFactory.GetAll<TipoCausaBajaCendar>().ToList();
				}
				return tiposCausaBajaCendar;
			}
		}

		/// <summary>
		/// Stays null until TiposCausaCertEmpresa is first read.
		/// </summary>
		private IList<TipoCausaBajaCertEmpresa> tiposCausaCertEmpresa;
		/// <summary>
		/// Company-certificate leave causes; SetValuesByDefault picks its default from here.
		/// </summary>
		private IList<TipoCausaBajaCertEmpresa> TiposCausaCertEmpresa
		{
			get
			{
				if (tiposCausaCertEmpresa == null)
				{
					tiposCausaCertEmpresa = base.RepositoryFactory.GetAll<TipoCausaBajaCertEmpresa>().ToList();
				}
				return tiposCausaCertEmpresa;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Does no work; every dependency is obtained lazily through the properties above.
		/// </summary>
		public ServiceTrabajador()
		{
		}

		#endregion

		#region IServiceTrabajador members

		/// <summary>
		/// Projects every labour company with the base TypeAdapter, with no filter or ordering.
		/// </summary>
		public IList<EmpresaType> GetEmpresas()
		{
			var lista = this.RepositoryFactory.GetAll<EmpresaLaboral>().ProjectedAsCollection<EmpresaLaboral, EmpresaType>(base.TypeAdapter);
			return lista;
		}

		/// <summary>
		/// Each company whose base Empresa has the given code contributes its main centre followed
		/// by its other centres, so the main centre comes first in the result; an unknown code
		/// matches no company and so yields no centres.
		/// </summary>
		public IList<CentroType> GetCentrosByCodigoEmpresa(String codigoEmpresa)
		{
			var lista = RepositoryFactory.GetAll<EmpresaLaboral>()
				.Where(x => x.Empresa.Codigo == codigoEmpresa)
				.SelectMany(x => new List<Centro>() { x.MainCentro }.Concat(x.Centros))
				.ProjectedAsCollection<Centro, CentroType>(TypeAdapter);

            return lista;
        }

		/// <summary>
		/// Reads only empresa.Codigo, so a null empresa throws before any query runs.
		/// </summary>
		public IList<CentroType> GetCentrosByEmpresaType(EmpresaType empresa)
		{
			var lista = GetCentrosByCodigoEmpresa(empresa.Codigo);
			return lista;
		}

		/// <summary>
		/// Narrows the company's centres (main centre included) to the one with the given code,
		/// then flattens that centre's agreements into one list.
		/// </summary>
		public IList<ConvenioType> GetConveniosByCodigoEmpresaCodigoCentro(String codigoEmpresa, String codigoCentro)
		{
			var lista = RepositoryFactory.GetAll<EmpresaLaboral>()
				.Where(x => x.Empresa.Codigo == codigoEmpresa)
				.SelectMany(x => new List<Centro>() { x.MainCentro }.Concat(x.Centros))
				.Where(x => x.Codigo == codigoCentro)
				.SelectMany(x => x.Convenios)
				.ProjectedAsCollection<ConvenioEmpresa, ConvenioType>(TypeAdapter);

			return lista;
        }

		/// <summary>
		/// Delegates using only the two codes, so other fields of the DTOs are ignored.
		/// </summary>
		public IList<ConvenioType> GetConveniosByEmpresaTypeCentroType(EmpresaType empresa, CentroType centro)
		{
			var lista = GetConveniosByCodigoEmpresaCodigoCentro(empresa.Codigo, centro.Codigo);
			return lista;
		}

		/// <summary>
		/// Walks company, then centre, then the centre's accounts and keeps the first one typed as
		/// salaries account or payroll concentrator account; when a centre has both types, their
		/// order in CuentasBanco decides which is returned.
		/// </summary>
		public CuentaBancoType GetCuentaBancoPagoNominaByCodigoEmpresaCodigoCentro(String codigoEmpresa, String codigoCentro)
		{
			var result = RepositoryFactory.GetAll<EmpresaLaboral>()
				.Where(x => x.Empresa.Codigo == codigoEmpresa)
				.SelectMany(x => new List<Centro>() { x.MainCentro }.Concat(x.Centros))
				.Where(x => x.Codigo == codigoCentro)
				.SelectMany(x => x.CuentasBanco)
				.Where(x => x.TipoCuenta == TipoCuentaCentroEnum.CuentaSueldosSalarios || x.TipoCuenta == TipoCuentaCentroEnum.CuentaConcentradoraNominas)
				.FirstOrDefault();

			var cuentaBancoType = result.ProjectedAs<CuentaBancoType>();
			return cuentaBancoType;
		}

		/// <summary>
		/// Delegates using only the company and centre codes.
		/// </summary>
		public CuentaBancoType GetCuentaBancoPagoNominaByEmpresaTypeCentroType(EmpresaType empresa, CentroType centro)
		{
			var cuentaBancoType = GetCuentaBancoPagoNominaByCodigoEmpresaCodigoCentro(empresa.Codigo, centro.Codigo);
			return cuentaBancoType;
		}

		/// <summary>
		/// The worker's Empresa is the labour company, whose own Empresa holds the code, hence the
		/// double hop in the filter.
		/// </summary>
		public IList<TrabajadorType> GetTrabajadoresByCodigoEmpresa(String codigoEmpresa)
		{
			var trabajadores = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>()
				.Where(x => x.Empresa.Empresa.Codigo == codigoEmpresa)
				.ProjectedAsCollection<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador, TrabajadorType>(TypeAdapter);

			return trabajadores;
		}

		public IList<TrabajadorType> GetTrabajadoresByEmpresa(EmpresaType empresa)
		{
			var trabajadores = GetTrabajadoresByCodigoEmpresa(empresa.Codigo);
			return trabajadores;
		}

		/// <summary>
		/// Both the worker code and the company code must match; when nothing matches, null is
		/// returned and no projection is made.
		/// </summary>
		public TrabajadorType GetTrabajadorByCodigoEmpresaByCodigoTrabajador(String codigoEmpresa, String codigoTrabajador)
        {
			var trabajador = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>()
				.Where(x => x.CodigoTrabajador == codigoTrabajador && x.Empresa.Empresa.Codigo == codigoEmpresa)
				.FirstOrDefault();

            TrabajadorType trabajadorType = null;
            if (trabajador != null)
            {
                trabajadorType = trabajador.ProjectedAs<TrabajadorType>(TypeAdapter);
            }

            return trabajadorType;
        }

        /// <summary>
        /// Delegates using only empresa.Codigo.
        /// </summary>
        public TrabajadorType GetTrabajadorByEmpresaCodigoTrabajador(EmpresaType empresa, String codigoTrabajador)
        {
            var trabajador = GetTrabajadorByCodigoEmpresaByCodigoTrabajador(empresa.Codigo, codigoTrabajador);
            return trabajador;
        }

		/// <summary>
		/// Matches the NIF/CIF exactly as given, with no upper-casing, while FillTrabajador stores
		/// it upper-cased; if several workers in the company share it, the first one found is
		/// returned.
		/// </summary>
		public TrabajadorType GetTrabajadorByCodigoEmpresaNifCifTrabajador(String codigoEmpresa, String nifCifTrabajador)
        {
			var trabajador = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>()
				.Where(x => x.NifCif == nifCifTrabajador && x.Empresa.Empresa.Codigo == codigoEmpresa)
				.FirstOrDefault();

			TrabajadorType trabajadorType = null;
			if (trabajador != null)
			{
				trabajadorType = trabajador.ProjectedAs<TrabajadorType>(TypeAdapter);
			}

			return trabajadorType;
        }

		/// <summary>
		/// Delegates using only empresa.Codigo.
		/// </summary>
		public TrabajadorType GetTrabajadorByEmpresaNifCifTrabajador(EmpresaType empresa, String nifCifTrabajador)
		{
			var trabajador = GetTrabajadorByCodigoEmpresaNifCifTrabajador(empresa.Codigo, nifCifTrabajador);
			return trabajador;
		}

        #region Maestros members

        /// <summary>
        /// Sorts the projected copies by Descripcion on each call, leaving the cached entity list
        /// in its load order.
        /// </summary>
        public IList<CodigoCNOType> GetCodigosCNO()
		{
			var codigos = CodigosCNO.ProjectedAsCollection<CodigoCNO, CodigoCNOType>(base.TypeAdapter).ToList().OrderBy(x => x.Descripcion).ToList();
			return codigos;
		}
		/// <summary>
		/// Filters the cached entities by group code before projecting, so each CodigoCNO needs a
		/// GrupoCNO or the filter throws.
		/// </summary>
		public IList<CodigoCNOType> GetCodigosCNOByCodigoGrupo(String codigoGrupo)
		{
			var codigos = CodigosCNO.ToList().Where(x => x.GrupoCNO.Codigo == codigoGrupo).ToList().ProjectedAsCollection<CodigoCNO, CodigoCNOType>(base.TypeAdapter).ToList().OrderBy(x => x.Descripcion).ToList();
			return codigos;
		}

		/// <summary>
		/// ToDictionary throws on a repeated group Codigo; the OrderBy only sets insertion order,
		/// and Dictionary does not promise to keep that order.
		/// </summary>
		public Dictionary<String, String> GetGruposCodigosCNO()
		{
			var grupos = GruposCNO.OrderBy(x => x.Descripcion).ToDictionary(x => x.Codigo, x => x.Descripcion);
			return grupos;
		}

		/// <summary>
		/// Returned in repository load order, unsorted.
		/// </summary>
		public IList<TipoViaType> GetTiposVias()
		{
			var result = TiposVia.ProjectedAsCollection<TipoVia, TipoViaType>(base.TypeAdapter);
			return result;
		}

		/// <summary>
		/// Projected, then sorted by Nombre.
		/// </summary>
		public IList<ProvinciaType> GetProvincias()
		{
			var result = Provincias.ProjectedAsCollection<Provincia, ProvinciaType>(base.TypeAdapter).ToList().OrderBy(x => x.Nombre).ToList();
			return result;
		}

		/// <summary>
		/// Every town, projected and sorted by Nombre.
		/// </summary>
		public IList<PoblacionType> GetPoblaciones()
		{
			var result = Poblaciones.ProjectedAsCollection<Poblacion, PoblacionType>(base.TypeAdapter).ToList().OrderBy(x => x.Nombre).ToList();
			return result;
		}

		/// <summary>
		/// Filters by the province's Codigo on the cached entities, then projects and sorts by
		/// Nombre.
		/// </summary>
		public IList<PoblacionType> GetPoblacionesByCodigoProvincia(String codigoProvincia)
		{
			var result = Poblaciones.Where(x => x.Provincia.Codigo == codigoProvincia).ToList().ProjectedAsCollection<Poblacion, PoblacionType>(base.TypeAdapter).ToList().OrderBy(x => x.Nombre).ToList();
			return result;
		}

		/// <summary>
		/// Same as the code-based filter but matches the province Id.
		/// </summary>
		public IList<PoblacionType> GetPoblacionesByIdProvincia(int idProvincia)
		{
			var result = Poblaciones.Where(x => x.Provincia.Id == idProvincia).ToList().ProjectedAsCollection<Poblacion, PoblacionType>(base.TypeAdapter).ToList().OrderBy(x => x.Nombre).ToList();
			return result;
		}

		/// <summary>
		/// Projects the whole cached contract list.
		/// </summary>
		public IList<ContratoType> GetContratos(RegimenEnum regimen)
		{
			var result = Contratos.ProjectedAsCollection<Contrato, ContratoType>(base.TypeAdapter);
			return result;
		}

		/// <summary>
		/// Works only on the categories carried in the DTO with no repository access, sorted by
		/// Codigo.
		/// </summary>
		public IList<CategoriaType> GetCategorias(ConvenioType convenio)
		{
			var categorias = convenio.Categorias.OrderBy(x => x.Codigo).ToList();

			return categorias;
		}

		/// <summary>
		/// Reads the limits stored for the regime in the factory's Limites table and projects each
		/// one into a TarifaType.
		/// </summary>
		public IList<TarifaType> GetTarifasByRegimen(RegimenEnum regimen)
		{
			var limites = GrupoTarifaFactory.Limites[regimen];

			var tarifas = limites.ProjectedAsCollection<LimiteGrupoTarifa, TarifaType>(base.TypeAdapter);
			return tarifas;
		}

		/// <summary>
		/// Uses the regime carried on the centre DTO.
		/// </summary>
		public IList<TarifaType> GetTarifasByCentro(CentroType centro)
		{
			var tarifas = GetTarifasByRegimen(centro.Regimen);
			return tarifas;
		}

		/// <summary>
		/// Loads the centre by Id together with its Social Security configuration and reads the
		/// regime from there; a missing centre or an unset regime ends in an exception instead of
		/// an empty list.
		/// </summary>
		public IList<TarifaType> GetTarifasByCentroId(int idCentro)
		{
			var centro = RepositoryFactory.GetById<Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Centro>(idCentro, x => x.ConfiguracionSeguridadSocial);
			if (centro != null && centro.ConfiguracionSeguridadSocial.RegimenLaboral != null)
			{
				var regimen = centro.ConfiguracionSeguridadSocial.RegimenLaboral.Value;
				var tarifas = GetTarifasByRegimen(regimen);
				return tarifas;
			}
			else
			{
				throw new Exception("El centro debe tener informado un régimen laboral");
			}
		}
		/// <summary>
		/// Projected, then sorted by Nombre.
		/// </summary>
		public IList<PaisType> GetPaises()
        {
			var paises = Paises.ProjectedAsCollection<Pais, PaisType>(base.TypeAdapter).ToList().OrderBy(x => x.Nombre).ToList();
			return paises;
		}

		/// <summary>
		/// Hands back the cached translation dictionary itself.
		/// </summary>
		public Dictionary<TipoNivelFormativo, string> GetTiposNivelFormativo()
		{
			return this.TiposNivelFormativo;
		}

		#endregion

		#endregion

		#region Contratacion

		/// <summary>
		/// Checks the base Empresa table; CrearTrabajador still needs a matching EmpresaLaboral for
		/// the same code.
		/// </summary>
		private bool ExisteEmpresa(String codigoEmpresa)
		{
			return RepositoryFactory.GetAll<Empresa>().Any(x => x.Codigo == codigoEmpresa);
		}

		/// <summary>
		/// Returns false without querying when the worker, its code, its company or the company
		/// code is missing or empty.
		/// </summary>
		private bool ExisteTrabajador(TrabajadorType trabajador)
		{
			bool resultado = false;
			if (trabajador != null && !String.IsNullOrEmpty(trabajador.Codigo) && trabajador.Empresa != null && !String.IsNullOrEmpty(trabajador.Empresa.Codigo))
			{
				resultado = RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>().Any(x => x.CodigoTrabajador == trabajador.Codigo && x.Empresa.Empresa.Codigo == trabajador.Empresa.Codigo);
			}
			return resultado;
		}

		/// <summary>
		/// Returns null when no labour company has the code.
		/// </summary>
		private EmpresaLaboral GetEmpresaLaboralEntity(String codigoEmpresa)
		{
			var result = base.RepositoryFactory.GetAll<EmpresaLaboral>().Where(x => x.Empresa.Codigo == codigoEmpresa).FirstOrDefault();
			return result;
		}

		/// <summary>
		/// Returns null when no worker matches both codes.
		/// </summary>
		private Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador GetTrabajadorEntity(String codigoEmpresa, String codigoTrabajador)
		{
			var result = base.RepositoryFactory.GetAll<Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador>()
				.Where(x => x.CodigoTrabajador == codigoTrabajador && x.Empresa.Empresa.Codigo == codigoEmpresa).FirstOrDefault();
			return result;
		}

		/// <summary>
		/// A null DTO throws at once; otherwise the company must exist before anything else runs. A
		/// new worker gets a fresh entity, and an existing one is loaded by company and worker
		/// code; if none is found the entity is null and FillTrabajador fails on its first
		/// assignment. The return value is the saved entity projected back, so the caller receives
		/// the generated worker code and ficha number.
		/// </summary>
		public TrabajadorType SaveOrUpdateContratacion(TrabajadorType trabajadorType)
		{
            Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador trabajador = null;

			if (trabajadorType != null)
			{
				if (trabajadorType.Empresa == null || String.IsNullOrEmpty(trabajadorType.Empresa.Codigo) || !ExisteEmpresa(trabajadorType.Empresa.Codigo))
				{
					throw new Exception("No existe la empresa");
				}

				if (trabajadorType.IsNew)
				{
					trabajador = CrearTrabajador(trabajadorType);
				}
				else
				{
					trabajador = GetTrabajadorEntity(trabajadorType.Empresa.Codigo, trabajadorType.Codigo);
				}                

				// Every validation is in the fill step, so any exception stops the call before
				// SaveOrUpdate.
				FillTrabajador(trabajador, trabajadorType);
				base.RepositoryFactory.SaveOrUpdate(trabajador);
				trabajadorType = trabajador.ProjectedAs<TrabajadorType>(base.TypeAdapter);
			}
            else if (trabajadorType == null)
            {
                throw new Exception("Null reference exception. Trabajador is null");
            }

			return trabajadorType;
		}

        /// <summary>
        /// Builds the worker from the labour company's Id and also sets the Empresa navigation,
        /// because later steps read Empresa.MainCentro, Empresa.Centros and EmpresaId.
        /// </summary>
        private Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador CrearTrabajador(TrabajadorType trabajadorType)
		{
            var empresa = GetEmpresaLaboralEntity(trabajadorType.Empresa.Codigo);
            var trabajador = TrabajadorFactory.CreateTrabajador(empresa.Id);
			trabajador.Empresa = empresa;

			return trabajador;
		}

		/// <summary>
		/// A new worker code is asked from TrabajadorService for the company only when the DTO is
		/// new; an existing worker keeps its code. Name, first surname and NIF/CIF are upper-cased
		/// before the empty check, and the second surname may be empty.
		/// </summary>
		private void FillTrabajador(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador trabajadorEntity, TrabajadorType trabajadorType)
		{
            if (trabajadorType.IsNew) { trabajadorEntity.CodigoTrabajador = TrabajadorService.GetNextCodigoTrabajador(trabajadorEntity.EmpresaId); }

			trabajadorEntity.Nombre = trabajadorType.Nombre.Safe().ToUpper();
			if (String.IsNullOrEmpty(trabajadorEntity.Nombre))
			{
				throw new Exception("El nombre es obligatorio");
			}

			trabajadorEntity.Apellido = trabajadorType.Apellido.Safe().ToUpper();
			if (String.IsNullOrEmpty(trabajadorEntity.Apellido))
			{
				throw new Exception("El apellido es obligatorio");
			}

			trabajadorEntity.SegundoApellido = trabajadorType.SegundoApellido.Safe().ToUpper();

			trabajadorEntity.NifCif = trabajadorType.NifCif.Safe().ToUpper();
			if (String.IsNullOrEmpty(trabajadorEntity.NifCif))
			{
				throw new Exception("El NIF/CIF es obligatorio");
			}

			trabajadorEntity.FechaNacimiento = trabajadorType.FechaNacimiento;
			if (!trabajadorEntity.FechaNacimiento.HasValue)
			{
				throw new Exception("La fecha de nacimiento es obligatoria");
			}

			// Derives the document type from the NIF/CIF just stored, so it must stay after that
			// assignment; when no cached type matches, TipoDocumento stays null and nothing is
			// thrown.
			var tipoDocumento = trabajadorEntity.GetTipoIdentificacion().GetEnumByIntValue<TipoDocumentoNifEnum>();
			trabajadorEntity.TipoDocumento = this.TiposDocumento.FirstOrDefault(x => x.Value == tipoDocumento);

			// Nationality is found by matching the DTO's CodigoPais to Pais.Codigo; the sample
			// worker uses 724.
			trabajadorEntity.Nacionalidad = this.Paises.Where(x => x.Codigo == trabajadorType.CodigoPais).FirstOrDefault();
			if (trabajadorEntity.Nacionalidad == null)
			{
				throw new Exception("La nacionalidad es obligatoria");
			}

			// The NAF is copied as given, with no upper-casing.
			trabajadorEntity.NAF = trabajadorType.NAF;
			if (String.IsNullOrEmpty(trabajadorEntity.NAF))
			{
				throw new Exception("El nº de afiliación (NAF) es obligatorio");
			}

			Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha = null;

			// Only the ficha with the latest FechaAlta among those sent is handled, and the rest
			// are ignored; a null Fichas list or a ficha without DatosContrato throws inside the
			// ordering.
			var fichaType = trabajadorType.Fichas.OrderBy(x => x.DatosContrato.FechaAlta).LastOrDefault();
			if (fichaType != null)
			{
				if (fichaType.IsNew)
				{
					ficha = CrearFicha(trabajadorEntity, trabajadorType, fichaType);
				}
				else
				{
					// An existing ficha is found by Numero among the worker's stored fichas; if
					// none matches it is null and FillFicha fails on it.
					ficha = trabajadorEntity.Fichas.Where(x => x.Numero == fichaType.Numero).FirstOrDefault();
				}
				this.FillFicha(trabajadorEntity, ficha, fichaType);
				// Id 0 means the ficha has not been stored yet, so only newly created fichas are
				// attached, and only after they have been filled and validated.
				if (ficha.Id == 0) { trabajadorEntity.AddFicha(ficha); }
			}
			else 
			{
				throw new Exception("Null reference exception. Ficha is null");
			}
		}

        /// <summary>
        /// Numbers the new ficha one above the highest existing number, or 1 when there are none;
        /// existing fichas numbered 1 and 3 give 4. It starts with the IRPF payment key whose
        /// Codigo is "A" and the worker calculation conditions from TrabajadorService.
        /// </summary>
        private Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha CrearFicha(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador trabajadorEntity, TrabajadorType trabajadorType, FichaType fichaType)
		{
			int numero = trabajadorEntity.Fichas.Count == 0 ? 1 : trabajadorEntity.Fichas.OrderBy(x => x.Numero).Last().Numero + 1;
			var condicionesCalculo = TrabajadorService.GetCondicionesCalculoTrabajador();
			var clavePercepcionIrpf = ClavesPercepcionIrpf.FirstOrDefault(x => x.Codigo == "A");
			var ficha = TrabajadorFactory.CreateFicha(numero, condicionesCalculo, clavePercepcionIrpf);
			return ficha;
		}

		/// <summary>
		/// Identification must run before the contract step, which reads the centre and category it
		/// sets. The contract step must precede salary concepts, which use the part-time
		/// coefficient. Variations follow concepts because they read the concepts and the reduction
		/// percentage. Defaults run last because they read the dates and contract and end by
		/// recalculating the conditions.
		/// </summary>
		private void FillFicha(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador trabajadorEntity, Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha fichaEntity, FichaType fichaType)
		{
			FillDatosIRPF(fichaEntity, fichaType);
			FillDatosIdentificacion(trabajadorEntity, fichaEntity.DatosIdentificacion, fichaType.DatosIdentificacion);
			FillDatosContrato(fichaEntity, fichaType.DatosContrato);
			FillDatosConceptosSalariales(fichaEntity);
			FillDatosPagasExtra(fichaEntity);
			FillDatosParametros(fichaEntity, fichaType.FormasPago);
			FillDatosAntiguedad(fichaEntity);
			FillVariaciones(fichaEntity, fichaType);
			// The description is built from the worker's and the company's ToString text.
			TrabajadorService.ActualizarDescripcionFicha(trabajadorEntity.ToString(), trabajadorEntity.Empresa.ToString(), fichaEntity);
            SetValuesByDefault(fichaEntity);
		}

		/// <summary>
		/// A resident gets the key with Codigo "A" and its sub-key cleared; a non-resident gets key
		/// "20" among those flagged for non-residents and sub-key "01". A failed lookup passes null
		/// on without an exception.
		/// </summary>
		private void FillDatosIRPF(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha fichaEntity, FichaType fichaType)
		{
			fichaEntity.DatosIrpf.TrabajadorNoResidente = fichaType.NoResidente;

			if (!fichaType.NoResidente)
			{
                fichaEntity.DatosIrpf.WithClavePercepcionIrpf(ClavesPercepcionIrpf.FirstOrDefault(x => x.Codigo == "A"));
				fichaEntity.DatosIrpf.WithSubClavePercepcionIrpf(null);
			}
			else
			{
				fichaEntity.DatosIrpf.WithClavePercepcionIrpf(ClavesPercepcionIrpf.FirstOrDefault(x => x.Codigo == "20" && x.TrabajadorNoResidente));
				fichaEntity.DatosIrpf.WithSubClavePercepcionIrpf(SubClavesPercepcionIrpf.FirstOrDefault(x => x.Codigo == "01"));
			}
		}

		/// <summary>
		/// Resolves a chain in which each level is searched only inside the one above it: the
		/// centre among the company's centres, the agreement among that centre's agreements by code
		/// and year, and the category in that agreement by code and year. A category from another
		/// agreement is therefore not found.
		/// </summary>
		private void FillDatosIdentificacion(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Trabajador trabajador, Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.DatosIdentificacion datosIdentificacion, DatosIdentificacionType datosIdentificacionType)
		{
			if (datosIdentificacionType == null)
			{
				throw new Exception("Null reference exception. DatosIdentificacion is null");
			}

			// Main centre first, then the others, the same set the centre getters return.
			var listaCentros = new List<Centro>() { trabajador.Empresa.MainCentro }.Concat(trabajador.Empresa.Centros);

			// The address is filled first, so address errors are reported before any centre or
			// agreement error.
			FillDomicilio(datosIdentificacion.Domicilio, datosIdentificacionType.Domicilio);
			datosIdentificacion.Sexo = datosIdentificacionType.TipoSexo;

			if (datosIdentificacionType.CentroTrabajo == null)
			{
				throw new Exception("El centro de trabajo es obligatorio");
			}
			datosIdentificacion.CentroTrabajo = listaCentros.Where(x => x.Codigo == datosIdentificacionType.CentroTrabajo.Codigo).FirstOrDefault();
			if (datosIdentificacion.CentroTrabajo != null)
			{

				if (datosIdentificacionType.ConvenioColectivo == null)
				{
					throw new Exception("El convenio colectivo es obligatorio");
				}
				datosIdentificacion.ConvenioColectivo = datosIdentificacion.CentroTrabajo.Convenios.FirstOrDefault(x => x.Codigo == datosIdentificacionType.ConvenioColectivo.Codigo && x.Anyo == datosIdentificacionType.ConvenioColectivo.Anyo);
				if (datosIdentificacion.ConvenioColectivo != null)
				{

					if (datosIdentificacionType.CategoriaConvenio == null)
					{
						throw new Exception("La categoría es obligatoria");
					}
					datosIdentificacion.CategoriaConvenio = datosIdentificacion.ConvenioColectivo.Categorias.FirstOrDefault(x => x.Codigo == datosIdentificacionType.CategoriaConvenio.Codigo && x.Anyo == datosIdentificacionType.CategoriaConvenio.Anyo);
					if (datosIdentificacion.CategoriaConvenio == null)
					{
						throw new Exception("Categoría no encontrada. La categoría es obligatoria");
					}

					// The job description text comes from the category's position; when the
					// category has none, the previous text is kept.
					datosIdentificacion.PuestoDeTrabajo = datosIdentificacion.CategoriaConvenio.PuestoTrabajo;
					datosIdentificacion.PuestoTrabajo = datosIdentificacion.PuestoDeTrabajo != null ? datosIdentificacion.PuestoDeTrabajo.Descripcion : datosIdentificacion.PuestoTrabajo;
				}
				else
				{
					throw new Exception("Convenio colectivo no encontrado. El convenio colectivo es obligatorio");
				}
			}
			else
			{
				throw new Exception("Centro de trabajo no encontrado. El centro de trabajo es obligatorio");
			}

			if (datosIdentificacionType.CodigoCNO == null)
			{
				throw new Exception("El código CNO es obligatorio");
			}
			// The CNO code must match on both its own code and its group code.
			datosIdentificacion.CodigoCNO = CodigosCNO.FirstOrDefault(x => x.Codigo == datosIdentificacionType.CodigoCNO.Codigo && x.GrupoCNO.Codigo == datosIdentificacionType.CodigoCNO.CodigoGrupo);
			if (datosIdentificacion.CodigoCNO == null)
			{
				throw new Exception("Código CNO no encontrado. El código CNO es obligatorio");
			}
		}

		/// <summary>
		/// Each reference is checked on the DTO, then resolved by Codigo against the cached lists,
		/// then checked again so an unknown code also throws. Staircase, floor, door and postcode
		/// are copied as given and never validated or upper-cased, and the town is not checked
		/// against the province.
		/// </summary>
		private void FillDomicilio(Domicilio domicilio, DomicilioType domicilioType)
		{
			if (domicilioType == null)
			{
				throw new Exception("Null reference exception. Domicilio is null");
			}

			if (domicilioType.TipoVia == null)
			{
				throw new Exception("El tipo de vía del domicilio es obligatorio");
			}
			domicilio.WithTipoVia(TiposVia.FirstOrDefault(x => x.Codigo == domicilioType.TipoVia.Codigo));
			if (domicilio.TipoVia == null)
			{
				throw new Exception("Tipo vía no encontrada. El tipo de vía del domicilio es obligatorio");
			}

			domicilio.NombreVia = domicilioType.NombreVia.Safe().ToUpper();
			if (String.IsNullOrEmpty(domicilio.NombreVia))
			{
				throw new Exception("El nombre de la vía del domicilio es obligatorio");
			}

			domicilio.Numero = domicilioType.Numero.Safe().ToUpper();
			if(String.IsNullOrEmpty(domicilio.Numero))
			{
				throw new Exception("El número del domicilio es obligatorio");
			}

			domicilio.Escalera = domicilioType.Escalera;

			domicilio.Piso = domicilioType.Piso;

			domicilio.Puerta = domicilioType.Puerta;

			if (domicilioType.Provincia == null)
			{
				throw new Exception("La provincia del domicilio es obligatoria");
			}
			domicilio.WithProvincia(Provincias.FirstOrDefault(x => x.Codigo == domicilioType.Provincia.Codigo));
			if (domicilio.Provincia == null)
			{
				throw new Exception("Provincia no encontrada. La provincia del domicilio es obligatoria");
			}

			if (domicilioType.Poblacion == null)
			{
				throw new Exception("La población del domicilio es obligatoria");
			}
			domicilio.WithPoblacion(Poblaciones.FirstOrDefault(x => x.Codigo == domicilioType.Poblacion.Codigo));
			if (domicilio.Poblacion == null)
			{
				throw new Exception("Población no encontrada. La población del domicilio es obligatoria");
			}
			domicilio.CodigoPostal = domicilioType.CodigoPostal;
		}

		/// <summary>
		/// Needs CentroTrabajo and CategoriaConvenio already set by FillDatosIdentificacion. The
		/// contract type and tariff group come from the category, not from the caller.
		/// </summary>
		private void FillDatosContrato(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha, DatosContratoType datosContratoType)
		{
			if (datosContratoType == null)
			{
				throw new Exception("Null reference exception. DatosContrato is null");
			}            

			var datosContrato = ficha.DatosContrato;
			var centro = ficha.DatosIdentificacion.CentroTrabajo;
			var categoria = ficha.DatosIdentificacion.CategoriaConvenio;
		
			datosContrato.Contrato = categoria.Contrato;
			if (datosContrato.Contrato == null) { throw new Exception("Debe informar en la categoría del convenio un contrato"); }

			datosContrato.Tarifa = categoria.GrupoTarifa;
			if (datosContrato.Tarifa == null) { throw new Exception("Debe informar en la categoría del convenio un grupo de tarifa"); }

			// The start date is moved to the start of its day, and seniority starts on that date.
			datosContrato.FechaAlta = datosContratoType.FechaAlta.StartOfDay();			
			datosContrato.FechaAntiguedad = datosContrato.FechaAlta;
			if (!datosContrato.FechaAlta.HasValue || datosContrato.FechaAlta.Value == DateTime.MinValue) { throw new Exception("La fecha de alta del trabajador es obligatoria"); }

			// This check reads the leave date already on the entity, before the next line replaces
			// it with the caller's value.
			if (datosContrato.FechaBaja.HasValue && datosContrato.FechaBaja.Value == DateTime.MinValue) { throw new Exception("La fecha de baja del trabajador es obligatoria"); }
			// The caller's leave date is moved to the end of its day, and a null value clears it.
			datosContrato.FechaBaja = datosContratoType.FechaBaja?.EndOfDay();
			// Start and leave on the same day pass, because the start is at the beginning of the
			// day and the leave at its end; this is the case PruebaUpdateContratacion sends.
			if (datosContrato.FechaAlta.HasValue && datosContrato.FechaBaja.HasValue && datosContrato.FechaAlta.Value > datosContrato.FechaBaja.Value) { throw new Exception("La fecha de baja debe ser posterior a la fecha de alta"); }

			datosContrato.HorasDePresenciaLunes = datosContratoType.HorasDePresenciaLunes;
			datosContrato.HorasDePresenciaMartes = datosContratoType.HorasDePresenciaMartes;
			datosContrato.HorasDePresenciaMiercoles = datosContratoType.HorasDePresenciaMiercoles;
			datosContrato.HorasDePresenciaJueves = datosContratoType.HorasDePresenciaJueves;
			datosContrato.HorasDePresenciaViernes = datosContratoType.HorasDePresenciaViernes;
			datosContrato.HorasDePresenciaSabado = datosContratoType.HorasDePresenciaSabado;
			datosContrato.HorasDePresenciaDomingo = datosContratoType.HorasDePresenciaDomingo;
			// With no weekly figure sent and only Thursday at 4 hours, as in the sample, the
			// weekly hours come to 4.
			datosContrato.HorasTrabajoSemana = datosContratoType.HorasTrabajoSemana ?? new[] { datosContrato.HorasDePresenciaLunes, datosContrato.HorasDePresenciaMartes, datosContrato.HorasDePresenciaMiercoles, datosContrato.HorasDePresenciaJueves, datosContrato.HorasDePresenciaViernes, datosContrato.HorasDePresenciaSabado, datosContrato.HorasDePresenciaDomingo }.Sum();
            // Total hours are the weekly figure sent by the caller or, when it sends none, the sum
            // of the per-day hours set above. With neither, the check on the next line fails.
            datosContrato.TotalHoras = datosContrato.HorasTrabajoSemana;
			if (datosContrato.TotalHoras == null || datosContrato.TotalHoras == 0) { throw new Exception("Es obligatorio informar las horas de presencia al menos un día de la semana"); }
            // The centre must have a calendar for the year of the start date.
            var datoCalendario = centro.DatosCalendarios.FirstOrDefault(x => x.Calendario.Anyo == datosContrato.FechaAlta.Value.Year);
			if (datoCalendario == null) { throw new Exception($"Debe informar un calendario del {datosContrato.FechaAlta.Value.Year} en el centro de trabajo"); }
            // Working days per week come from the category when above 0, else from the calendar
            // when above 0, else 5.
            datosContrato.DiasTrabajoSemana = (categoria?.DiasTrabajo != null && categoria?.DiasTrabajo > 0) ? categoria.DiasTrabajo : (datoCalendario.DiasTrabajo > 0) ? datoCalendario.DiasTrabajo : 5;
			// Daily hours are weekly hours spread over the working days; 4 weekly hours over 5
			// days gives 0.8.
			datosContrato.HorasTrabajoDia = datosContrato.HorasTrabajoSemana / datosContrato.DiasTrabajoSemana;
            // A full-time day comes from the category when it has a value, else from the calendar,
            // and a value of 0 becomes 8.
            var horasTrabajoDia = (categoria?.HorasTrabajo != null) ? categoria.HorasTrabajo : datoCalendario.HorasTrabajo;
			horasTrabajoDia = horasTrabajoDia == 0 ? 8m : horasTrabajoDia;
			// The part-time coefficient is in thousandths of full time: 4 weekly hours with an
			// 8-hour day over 5 days gives 4 * 1000 / 8 / 5 = 100, and 40 hours gives 1000.
			datosContrato.CoeficienteTiempoParcial = datosContrato.HorasTrabajoSemana * 1000m / horasTrabajoDia / datosContrato.DiasTrabajoSemana;
            // Part time only when the coefficient lies strictly between 0 and 1000; exactly 1000
            // or above counts as full time.
            datosContrato.ContratoTiempoParcial = (datosContrato.CoeficienteTiempoParcial > 0 && datosContrato.CoeficienteTiempoParcial< 1000) ? (datosContrato.CoeficienteTiempoParcial != null) : false;
			datosContrato.DatosContratoAfiliacion.NivelFormativo = datosContratoType.NivelFormativo;
		}
		
		/// <summary>
		/// The reduction percentage is the coefficient divided by 10, so 100 thousandths gives 10,
		/// and a full-time contract gets null. The category's salary concepts are copied by
		/// ConvenioService before the reduced amounts are recalculated on them.
		/// </summary>
		private void FillDatosConceptosSalariales(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha)
		{
			var datosConceptosSalariales = ficha.DatosConceptosSalariales;
			
			datosConceptosSalariales.PorcentajeReduccionSalarios = (ficha.DatosContrato.ContratoTiempoParcial && ficha.DatosContrato.CoeficienteTiempoParcial != null && ficha.DatosContrato.CoeficienteTiempoParcial > 0) ? ficha.DatosContrato.CoeficienteTiempoParcial / 10 : null;

			ConvenioService.CopiarDatosCSCategoriaConvenio(ficha, ficha.DatosIdentificacion.CategoriaConvenio, false, false, true);

			UpdateImporteReducidoConceptos(ficha.DatosConceptosSalariales.PorcentajeReduccionSalarios, ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador);
		}

		/// <summary>
		/// Each reduced amount is the informed amount times the percentage over 100, rounded to 3
		/// decimals; 1200 at 10 gives 120.000. A null or zero percentage clears every reduced
		/// amount.
		/// </summary>
		private void UpdateImporteReducidoConceptos(decimal? porcentajeReduccion, IList<ConceptoSalarialTrabajador> conceptos)
		{
			foreach (var concepto in conceptos)
			{
				if (porcentajeReduccion.HasValue && porcentajeReduccion.Value > 0)
				{
					concepto.ImporteReducido = (concepto.ImporteInformado * porcentajeReduccion.Value / 100).Redondear(3);
				}
				else
				{
					concepto.ImporteReducido = null;
				}
			}
		}

		/// <summary>
		/// Extra payments are copied from the category by ConvenioService.
		/// </summary>
		private void FillDatosPagasExtra(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha)
		{
			ConvenioService.CopiarPagasExtraCategoriaDelConvenio(ficha, ficha.DatosIdentificacion.CategoriaConvenio, false, false, true);
		}

		/// <summary>
		/// Seniority data is taken from the agreement's category through ConvenioService.
		/// </summary>
		private void FillDatosAntiguedad(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha)
		{
            ConvenioService.CopiarDatosAntiguedadCategoriaConvenio(ficha);
		}
		
		/// <summary>
		/// Transfer payment needs both a centre account and a worker account; for any other payment
		/// type, accounts are still stored when sent but are not required.
		/// </summary>
		private void FillDatosParametros(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha, FormasPagoType formasPagoType)
		{
			if (formasPagoType == null)
			{
				throw new Exception("Null reference exception. FormasPago is null");
			}

			var datosParametros = ficha.DatosParametros;
			var centro = ficha.DatosIdentificacion.CentroTrabajo;
			var datosFormasPago = datosParametros.FormasPago;
            // Only the transfer payment form is mapped here. Any other value leaves
            // the entity payment form null, which skips the final transfer checks at the end of
            // this method.
            datosFormasPago.FormaDePago = (formasPagoType.FormaPago != FormaPagoEnumType.TRANSFERENCIA) ? null : FormaPagoTrabajador.Transferencia;
			
			if (formasPagoType.FormaPago == FormaPagoEnumType.TRANSFERENCIA)
			{
                if (formasPagoType.CuentaPagoCentro == null || String.IsNullOrEmpty(formasPagoType.CuentaPagoCentro.CodigoCuenta))
                {
					throw new Exception("Es obligatorio informar la cuenta de banco del centro si la forma de pago es por transferencia");
				}
			}

			// The centre account is matched by IBAN against the centre's stored accounts, so a
			// code not on the centre gives null here and the transfer check at the end throws.
			datosParametros.FormasPago.CuentaPagoCentro = formasPagoType.CuentaPagoCentro != null ? centro.CuentasBanco.Where(x => x.IBAN == formasPagoType.CuentaPagoCentro.CodigoCuenta).FirstOrDefault() : null;

			// Only the first worker account sent is used.
			var cuentaTrabajador = formasPagoType.CuentasTrabajador == null ? null : formasPagoType.CuentasTrabajador.FirstOrDefault();

			if (formasPagoType.FormaPago == FormaPagoEnumType.TRANSFERENCIA)
			{
				if(cuentaTrabajador == null || String.IsNullOrEmpty(cuentaTrabajador.CodigoCuenta))
				{
					throw new Exception("Es obligatorio informar la cuenta de banco del trabajador si la forma de pago es por transferencia");
				}
			}

			if (cuentaTrabajador != null)
			{
				// The first stored payment account is rewritten only when its IBAN differs from
				// the one sent; when none is stored, a new one is created, filled and added.
				var cccPago = datosParametros.FormasPago.DatosCCCPago.FirstOrDefault();
				if (cccPago != null)
				{
					if (cccPago.CodigoIban != cuentaTrabajador.CodigoCuenta)
					{
						FillCCCPago(cuentaTrabajador, cccPago);
					}
				}
				else
				{
					cccPago = TrabajadorFactory.CreateDatosCuentaPago();
					FillCCCPago(cuentaTrabajador, cccPago);
					datosParametros.FormasPago.DatosCCCPago.Add(cccPago);
				}
			}

			// These final checks cover a centre account that was sent but not found among the
			// centre's accounts.
			if (datosParametros.FormasPago.FormaDePago.HasValue)
			{
				if (datosParametros.FormasPago.FormaDePago.Value == FormaPagoTrabajador.Transferencia)
				{
					if (datosParametros.FormasPago.CuentaPagoCentro == null) { throw new Exception("Cuenta del centro no encontrada. Es obligatorio informar la cuenta de banco del centro si la forma de pago es por transferencia"); }
					if (cuentaTrabajador == null || (cuentaTrabajador != null && String.IsNullOrEmpty(cuentaTrabajador.CodigoCuenta))) { throw new Exception("Es obligatorio informar la cuenta de banco del trabajador si la forma de pago es por transferencia"); }
				}
			}			
		}

        /// <summary>
        /// The IBAN is stored upper-cased, and the 20 characters after the country code and check
        /// digits are stored as the account code. The first 4 of those characters are the bank code
        /// used to find the bank; when no bank matches, SWIFT and Banco keep their previous values.
        /// </summary>
        private void FillCCCPago(CuentaBancoType cuentaTrabajadorType, DatosCCCPago cccPago)
        {
            cccPago.CodigoCuenta = cuentaTrabajadorType.CodigoCuenta.SubstringSafe(4, 20);
            cccPago.CodigoIban = cuentaTrabajadorType.CodigoCuenta.Safe().ToUpper();
            cccPago.Importe = 100;
            var banco = Bancos.Where( x => x.Codigo == cuentaTrabajadorType.CodigoCuenta.SubstringSafe(4,4)).FirstOrDefault();
            if (banco != null)
            {
                cccPago.CodigoSwift = banco.SWIFTBIC;
                cccPago.Banco = banco;
            }
        }


        /// <summary>
        /// A ficha needs either salary concepts from the category or a price per hour above 0. A
        /// price is written as a variation for the start month, using the code of the first salary
        /// concept or, when there is none, the PluriempleoPrecioHora concept. No variation is made
        /// when the price equals the first concept's informed amount.
        /// </summary>
        private void FillVariaciones(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha ficha, FichaType fichaType)
		{
            if ((ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador == null || ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador.Count == 0) && (fichaType.PrecioHora == null || fichaType.PrecioHora == 0))
            {
                throw new Exception("Es obligatorio que en la categoria del trabajador tenga informado conceptos salariales o que se indique en el trabajador un precio hora");
            }
            else
            {
                var conceptoSalarialTrabajador = ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador.FirstOrDefault();
                int codigoConceptoVariacion = conceptoSalarialTrabajador != null ? conceptoSalarialTrabajador.ConceptoSalarialMaestro.Codigo : ConceptosNominaEnum.PluriempleoPrecioHora.GetIntValue();
				
                if (fichaType.PrecioHora != null && fichaType.PrecioHora > 0)
                {
                    if (conceptoSalarialTrabajador == null || (conceptoSalarialTrabajador != null && fichaType.PrecioHora != conceptoSalarialTrabajador.ImporteInformado))
                    {
                        // An existing variation for the same year, month and concept is reused, so
                        // saving again updates it instead of creating another.
                        VariacionConceptoSalarialTrabajador variacion = ficha.Variaciones == null ? null : ficha.Variaciones.ToList().OfType<VariacionConceptoSalarialTrabajador>().ToList().FirstOrDefault(x => x.Anyo == ficha.DatosContrato.FechaAlta.Value.Year && x.Mes == ficha.DatosContrato.FechaAlta.Value.Month && x.Concepto.Codigo == codigoConceptoVariacion);
                        if (variacion == null)
                        {
                            variacion = TrabajadorFactory.CreateVariacionConceptoSalarial(ficha.DatosContrato.FechaAlta.Value, TipoConceptoSalarialEnum.Adicional);
                            // A new variation takes its concept from the agreement's salary
                            // concepts by code.
                            variacion.Concepto = ficha.DatosIdentificacion.ConvenioColectivo.ConceptosSalariales.FirstOrDefault(x => x.Codigo == codigoConceptoVariacion);
                        }
                        variacion.Clave = ClaveCalculoConceptoSalarial.CalculoDiasHoras;
                        variacion.Importe = fichaType.PrecioHora.Value;
                        // With a price of 15 and a reduction of 10, the reduced amount is 15 * 10
                        // / 100 = 1.500; with no reduction the reduced amount is left as it was.
                        if (ficha.DatosConceptosSalariales.PorcentajeReduccionSalarios != null && ficha.DatosConceptosSalariales.PorcentajeReduccionSalarios > 0) { variacion.ImporteReducido = (variacion.Importe * (ficha.DatosConceptosSalariales.PorcentajeReduccionSalarios.Value) / 100).Redondear(3); }
                        variacion.ActualizarDescripcion();
                        ficha.AddVariacion(variacion);
                    }
                }

            }
                
		}

        /// <summary>
        /// These defaults are written on every save, new or existing ficha, and replace whatever
        /// the ficha held. The two date-dependent checks run before CalculateCondicionesCalculo so
        /// it sees the flags they set.
        /// </summary>
        private void SetValuesByDefault(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha fichaEntity)
		{
            fichaEntity.RazonDuplicacion = RazonDuplicacionEnum.Ninguna;  //Nueva ficha. Sin duplicidad
			fichaEntity.DatosContrato.DiasDePresenciaLunes = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaMartes = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaMiercoles = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaJueves = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaViernes = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaSabado = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosContrato.DiasDePresenciaDomingo = TipoDiaPresencia.ParaServicios;  //Para Servicios
			fichaEntity.DatosIrpf.SituacionLaboral = SituacionLaboral.SituacionLaboralPrincipal_PrimerEmpleo;  //Situación principal (primer empleo)
			fichaEntity.DatosIrpf.SituacionFamiliar = SituacionFamiliar.ContribuyenteMenoresAscendientes;  //Contribuyente menor de 65 y ascendientes descendentes en su conjunto
            fichaEntity.DatosContrato.DatosBaja.CalcularFiniquitoDeFechaBaja = true;
			fichaEntity.DatosContrato.DatosBaja.ImprimirCartaDeFiniquitos = true;
			fichaEntity.DatosContrato.DatosBaja.IncluirNominaEnCartaFiniquito = true;
			fichaEntity.DatosContrato.DatosBaja.Causa = "Baja por fin de contrato temporal o duración determinada";  //Baja por fin de contrato temporal o duración determinada
            // The default CENDAR cause is picked from the cached list by enum value, and is null
            // if that value is not present.
            var datosCENDAR = TiposCausaBajaCendar.FirstOrDefault(x => x.Value == TipoCausaBajaCendarEnum._93_FinDeContratoTemporalODeDuracionDeterminada);  //Fin de contrato temporal o de duración determinada (93)
            fichaEntity.DatosContrato.DatosBaja.CodigoCENDAR = datosCENDAR;
			var datosBajaCertificadoEmpresa = TiposCausaCertEmpresa.FirstOrDefault(x => x.Value == TipoCausaBajaCertEmpresaEnum._11_TerminacionDeContratoMotivadaPorConclusiónOCeseEnLaActividadObjetoDelContratoDawFijoDeObra);  //Terminación de contrato motivada por la conclusión o cesa en la actividad objeto del contrato (DAW. Fijo de obra).
			fichaEntity.DatosContrato.DatosBaja.CodigoBajaCertificadoEmpresa = datosBajaCertificadoEmpresa;
			fichaEntity.DatosContrato.DatosBaja.SelDiasPorAnyo = DiasPorAnyo._30;  //30
            fichaEntity.DatosContrato.DatosBaja.SetNumDiasPorAnyoNumMaxMens();
			fichaEntity.DatosContrato.DatosBaja.FechaCalculoParaIndemnizacion = FechasCalculoParaIndemnizacion.FechaBaja;  //Asociada a la causa de baja
			fichaEntity.DatosContrato.DatosBaja.FormaCalculoIndemnizacion = FormasCalculoIndemnizacion.AniosNaturales;  //Por años naturales
            SetCheckCotizacionContratosObraEventual(fichaEntity);
            SetCheckSituacionLaboralDuracionInferiorAnyo(fichaEntity);
			TrabajadorService.CalculateCondicionesCalculo(fichaEntity);
		}

		/// <summary>
		/// Runs only when both dates are set. Calculation condition "05" is switched on when the
		/// contract lasts under 7 days, and is cleared back to null only if it was true. When the
		/// contract is full time, "03" is set and "04" cleared; when it is only part time, the
		/// reverse; when it is neither, both are cleared. Full time wins if both flags are true,
		/// because that branch returns first.
		/// </summary>
		private void SetCheckCotizacionContratosObraEventual(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha fichaEntity)
		{
			if (fichaEntity.DatosContrato.FechaAlta != null && fichaEntity.DatosContrato.FechaBaja != null)
			{
				var aplicarConceptos = fichaEntity.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.FirstOrDefault(x => x.CondicionCalculo.Codigo == "05");
				decimal duracionEnDias = ((DateTime)fichaEntity.DatosContrato.FechaAlta).StartOfDay().TotalDays(((DateTime)fichaEntity.DatosContrato.FechaBaja).EndOfDay());
				if (duracionEnDias < 7 || duracionEnDias < 6 && fichaEntity.DatosContrato.FechaAlta.Value.Year >= 2019)
				{
					if (aplicarConceptos.IsApplied == null || !(bool)aplicarConceptos.IsApplied)
					{
						aplicarConceptos.IsApplied = true;
					}
				}
				else
				{
					if (aplicarConceptos.IsApplied == true)
					{
						aplicarConceptos.IsApplied = null;
					}
				}

				if (fichaEntity.DatosContrato.Contrato != null)
				{
					var obraServicioDeterminado = fichaEntity.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.FirstOrDefault(x => x.CondicionCalculo.Codigo == "03");
					var eventual = fichaEntity.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.FirstOrDefault(x => x.CondicionCalculo.Codigo == "04");
					if (fichaEntity.DatosContrato.Contrato.TiempoCompleto || fichaEntity.DatosContrato.Contrato.TiempoParcial)
					{


						if (fichaEntity.DatosContrato.Contrato.TiempoCompleto)
						{
							obraServicioDeterminado.IsApplied = true;
							eventual.IsApplied = null;
							return;
						}
						if (fichaEntity.DatosContrato.Contrato.TiempoParcial)
						{
							obraServicioDeterminado.IsApplied = null;
							eventual.IsApplied = true;
							return;
						}
					}

					obraServicioDeterminado.IsApplied = null;
					eventual.IsApplied = null;

				}
			}
		}

        /// <summary>
        /// The short-duration flag is set when the leave date falls before the same time one year
        /// after the start. A leave on the day before the anniversary counts as short, and one on
        /// the anniversary does not, because the comparison is strictly greater than. A short
        /// contract also gets minimum and applied percentages of 2. With no leave date, or a longer
        /// contract, only the general situation is set, and the other flags are cleared.
        /// </summary>
        private void SetCheckSituacionLaboralDuracionInferiorAnyo(Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Ficha fichaEntity)
		{
            if (fichaEntity.DatosContrato.FechaAlta != null && fichaEntity.DatosContrato.FechaBaja != null)
            {
                if (fichaEntity.DatosContrato.FechaAlta.Value.EndOfDay().AddYears(1) > fichaEntity.DatosContrato.FechaBaja.Value.EndOfDay())
                {
                    fichaEntity.DatosIrpf.SituacionLaboralDuracionInferiorAnyo = true;
                    fichaEntity.DatosIrpf.SituacionLaboralGeneral = false;
                    fichaEntity.DatosIrpf.SituacionLaboralEspecialCaracterDependiente = false;
                    fichaEntity.DatosIrpf.SituacionLaboralEsporadicaPeonadasJornales = false;

                    fichaEntity.DatosIrpf.PorcentajeMinimoPactado = 2;
                    fichaEntity.DatosIrpf.PorcentajeAplicado = 2;
                }
                else
                {
                    fichaEntity.DatosIrpf.SituacionLaboralGeneral = true;
                    fichaEntity.DatosIrpf.SituacionLaboralDuracionInferiorAnyo = false;
                    fichaEntity.DatosIrpf.SituacionLaboralEspecialCaracterDependiente = false;
                    fichaEntity.DatosIrpf.SituacionLaboralEsporadicaPeonadasJornales = false;
                }

            }
            else
            {
                fichaEntity.DatosIrpf.SituacionLaboralGeneral = true;
                fichaEntity.DatosIrpf.SituacionLaboralDuracionInferiorAnyo = false;
                fichaEntity.DatosIrpf.SituacionLaboralEspecialCaracterDependiente = false;
                fichaEntity.DatosIrpf.SituacionLaboralEsporadicaPeonadasJornales = false;
            }
		}


		#region pruebasContratacion
		/// <summary>
		/// Builds the fixed sample worker and sends it through the same save path as any caller.
		/// </summary>
		public TrabajadorType PruebaNewContratacion()
		{
            var trabajador = CrearTrabajador();
			trabajador = this.SaveOrUpdateContratacion(trabajador);
			return trabajador;
		}

		/// <summary>
		/// The sample has a fixed company code, nationality 724, a price per hour of 15 and hours
		/// only on Thursday, so its weekly hours come from the per-day sum.
		/// </summary>
		private TrabajadorType CrearTrabajador()
		{
			var trabajador = new TrabajadorType();

			trabajador.Empresa = new EmpresaType() { Codigo = "EJ1" };

			trabajador.CodigoPais = 724;
			trabajador.Nombre = "NOMBRE";
			trabajador.Apellido = "APELLIDO";
			trabajador.SegundoApellido = "SEGUNDO";
			trabajador.NifCif = "00000000T";
			trabajador.NAF = "280000000000";
            trabajador.FechaNacimiento = new DateTime(1984, 1, 7);

			var ficha = new FichaType();

			ficha.PrecioHora = 15;

			PruebaFillDatosIdentificacion(ficha);
			PruebaFillDatosContrato(ficha);
			PruebaFillDatosFormasPago(ficha);

			trabajador.Fichas.Add(ficha);

			return trabajador;
		}

		/// <summary>
		/// The address references are fetched by literal codes through the public getters; any code
		/// not found leaves null, and FillDomicilio then throws.
		/// </summary>
		private void PruebaFillDatosIdentificacion(FichaType ficha)
		{
			ficha.DatosIdentificacion = new DatosIdentificacionType();
			ficha.DatosIdentificacion.TipoSexo = TipoSexo.Mujer;
			ficha.DatosIdentificacion.Domicilio = new DomicilioType();
			ficha.DatosIdentificacion.Domicilio.TipoVia = GetTiposVias().FirstOrDefault(x => x.Codigo == "CALLE");
			ficha.DatosIdentificacion.Domicilio.NombreVia = "EJEMPLO";
			ficha.DatosIdentificacion.Domicilio.Numero = "1";
			ficha.DatosIdentificacion.Domicilio.Poblacion = GetPoblaciones().FirstOrDefault(x => x.Codigo == "28092");
			ficha.DatosIdentificacion.Domicilio.Provincia = GetProvincias().FirstOrDefault(x => x.Codigo == "28");
			ficha.DatosIdentificacion.CentroTrabajo = new CentroType() { Codigo = "0" };
			ficha.DatosIdentificacion.ConvenioColectivo = new ConvenioType() { Codigo = "0", Anyo = "2019" };
			ficha.DatosIdentificacion.CategoriaConvenio = new CategoriaType() { Codigo = 1, Anyo = 2019 };
			ficha.DatosIdentificacion.CodigoCNO = new CodigoCNOType() { Codigo = "5120", CodigoGrupo = "51" };
		}

		/// <summary>
		/// The start date is today, so the centre must have a calendar for the current year.
		/// </summary>
		private static void PruebaFillDatosContrato(FichaType ficha)
		{
			ficha.DatosContrato = new DatosContratoType();
			ficha.DatosContrato.FechaAlta = DateTime.Now.StartOfDay();
			ficha.DatosContrato.HorasDePresenciaJueves = 4;
		}

		/// <summary>
		/// Sends transfer payment with one centre account and one worker account; the centre
		/// account must exist on the centre by IBAN, or FillDatosParametros throws.
		/// </summary>
		private static void PruebaFillDatosFormasPago(FichaType ficha)
		{
			ficha.FormasPago = new FormasPagoType();
			ficha.FormasPago.FormaPago = FormaPagoEnumType.TRANSFERENCIA;// con 0 es transferencia
			ficha.FormasPago.CuentaPagoCentro = new CuentaBancoType() { CodigoCuenta = "ES0000000000000000000001" };
			ficha.FormasPago.CuentasTrabajador.Add(new CuentaBancoTrabajadorType() { CodigoCuenta = "ES0000000000000000000002" });
		}

        /// <summary>
        /// Reuses the sample with worker code "8", ficha number 1 and a leave date equal to the
        /// start date, which makes the contract short for both date-dependent checks.
        /// </summary>
        public TrabajadorType PruebaUpdateContratacion()
		{
			var trabajador = CrearTrabajador();

			trabajador.Codigo = "8";
			trabajador.Fichas[0].Numero = 1;

			trabajador.Fichas[0].DatosContrato.FechaBaja = trabajador.Fichas[0].DatosContrato.FechaAlta;

			trabajador = this.SaveOrUpdateContratacion(trabajador);
            
			return trabajador;
		}

        /// <summary>
        /// Reuses the sample with worker code "8" and a fixed start date; since only the latest
        /// ficha by start date is handled, this single ficha is the one filled.
        /// </summary>
        public TrabajadorType PruebaAddContratacion()
        {
			var trabajador = CrearTrabajador();

			trabajador.Codigo = "8";

			trabajador.Fichas[0].DatosContrato.FechaAlta = new DateTime(2021, 11, 4);

			trabajador = this.SaveOrUpdateContratacion(trabajador);

			return trabajador;
		}

        #endregion

        #endregion
    }
}
