/*
 * Exposes service operations that look up a company's worker and contract record in the
 * repository, check the request, build a contract, afiliación movement or company certificate,
 * send it through INetContrataService, and return the resulting document as bytes in a
 * DocumentoType. Most operations catch exceptions and report them through DocumentoType.Error
 * instead of throwing. The collaborating services are resolved lazily from the Unity container,
 * and several are bound to this instance's RepositoryFactory so that they share its data access.
 * When ConfigManager.IsTesting() is true, the external calls are replaced by stored sample answers
 * read from Resource and parsed the same way.
 */
namespace WcfServiceLaboral
{
    using Ralrolio.Evolution.Application.Dto.Bancos;
    using Ralrolio.Evolution.Application.Dto.Security;
    using Ralrolio.Evolution.Application.Services.Interfaces;
    using Ralrolio.Evolution.Domain.Entities.Authentication;
    using Ralrolio.Evolution.Domain.Entities.Empresas;
    using Ralrolio.Evolution.Laboral.Application.Dto.Certificados;
    using Ralrolio.Evolution.Laboral.Application.Dto.Contratos;
    using Ralrolio.Evolution.Laboral.Application.Dto.Empresas;
    using Ralrolio.Evolution.Laboral.Application.Dto.Listados;
    using Ralrolio.Evolution.Laboral.Application.Dto.NetContrata;
    using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores;
    using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Movimientos;
    using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Variaciones.DocumentosINSS;
    using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Certificados;
    using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Contratos;
    using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Listados;
    using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.NetContrata;
    using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores;
    using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas;
    using Ralrolio.Evolution.Laboral.Domain.Entities.Nominas;
    using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
    using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
    using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;
    using Ralrolio.Evolution.Laboral.Domain.Enums.Certificados;
    using Ralrolio.Evolution.Laboral.Domain.Enums.Contratos;
    using Ralrolio.Evolution.Laboral.Domain.Enums.Listados;
    using Ralrolio.Evolution.Laboral.Domain.XML.NetContrata;
    using Ralrolio.Evolution.Reports;
    using Ralrolio.Evolution.Services.DataContract;
    using Ralrolio.Core.Infraestructure.CrossCutting.Configuration;
    using Ralrolio.Core.Infraestructure.CrossCutting.Unity;
    using Ralrolio.Core.Infraestructure.Utils;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Ralrolio.Core.Application.Dto;
    using Ralrolio.Evolution.Services.ServiceHostFactory;

    /// <summary>
    /// Implements IServiceProcesos on ServiceBase, using its RepositoryFactory and TypeAdapter; an
    /// instance keeps its resolved services and its certificate list for its whole lifetime.
    /// </summary>
    public class ServiceProcesos : ServiceBase, IServiceProcesos
    {
        /// <summary>
        /// Backing fields for the lazily resolved properties below; each stays null until its
        /// property is first read and then holds the same instance for the rest of this object's
        /// life.
        /// </summary>
        private INetContrataService netContrataService;
        private ICertificadoDigitalService certificadoDigitalService;
        private IContratoTrabajoService contratoTrabajoService;
        private IMovimientoAfiliacionService movimientoAfiliacionService;
        private ICertificadoEmpresaService certificadoEmpresaService;
        private IDeclaracionService declaracionService;
        /// <summary>
        /// Cache of every Certificado row, filled once by the Certificados property, so later
        /// database changes are not seen by this instance.
        /// </summary>
        private IList<Certificado> certificados;
        private ITrabajadorService trabajadorService;
        private IListadoService listadoService;

        #region Servicios
        /// <summary>
        /// Resolves INetContrataService on first use and reuses it afterwards; unlike some of the
        /// other services, it is not bound to RepositoryFactory here.
        /// </summary>
        private INetContrataService NetContrataService
        {
            get
            {
                if (this.netContrataService == null)
                {
                    this.netContrataService = ContainerBootstrapper.Resolve<INetContrataService>();
                }

                return this.netContrataService;
            }
        }

        private ICertificadoDigitalService CertificadoDigitalService
        {
            get
            {
                if (this.certificadoDigitalService == null)
                {
                    this.certificadoDigitalService = ContainerBootstrapper.Resolve<ICertificadoDigitalService>();
                    // The service is bound to this instance's RepositoryFactory once, right after
                    // resolving, so every later call goes to the same repositories as the queries
                    // in this class.
                    this.certificadoDigitalService.WithRepositoryFactory(this.RepositoryFactory);
                }

                return this.certificadoDigitalService;
            }
        }

        /// <summary>
        /// Resolved on first use without a RepositoryFactory binding.
        /// </summary>
        private IContratoTrabajoService ContratoTrabajoService
        {
            get
            {
                if (this.contratoTrabajoService == null)
                {
                    this.contratoTrabajoService = ContainerBootstrapper.Resolve<IContratoTrabajoService>();
                }

                return this.contratoTrabajoService;
            }
        }

        private IMovimientoAfiliacionService MovimientoAfiliacionService
        {
            get
            {
                if (this.movimientoAfiliacionService == null)
                {
                    this.movimientoAfiliacionService = ContainerBootstrapper.Resolve<IMovimientoAfiliacionService>();
                    // Bound once to this instance's RepositoryFactory, so that movements created
                    // here go through the same repositories this class reads from.
                    this.movimientoAfiliacionService.WithRepositoryFactory(this.RepositoryFactory);
                }

                return this.movimientoAfiliacionService;
            }
        }

        private ICertificadoEmpresaService CertificadoEmpresaService
        {
            get
            {
                if (this.certificadoEmpresaService == null)
                {
                    this.certificadoEmpresaService = ContainerBootstrapper.Resolve<ICertificadoEmpresaService>();
                }

                return this.certificadoEmpresaService;
            }
        }

        private IDeclaracionService DeclaracionService
        {
            get
            {
                if (this.declaracionService == null)
                {
                    this.declaracionService = ContainerBootstrapper.Resolve<IDeclaracionService>();
                    // Bound once to RepositoryFactory, the same way as the other repository-aware
                    // services.
                    this.declaracionService.WithRepositoryFactory(this.RepositoryFactory);
                }

                return this.declaracionService;
            }
        }

        private IList<Certificado> Certificados
        {
            get
            {
                if (this.certificados == null)
                {
                    // ToList materialises every certificate, so repeated reads of the property do
                    // not query the repository again.
                    this.certificados = this.RepositoryFactory.GetAll<Certificado>().ToList();
                }

                return this.certificados;
            }
        }

        private ITrabajadorService TrabajadorService
        {
            get
            {
                if (this.trabajadorService == null)
                {
                    this.trabajadorService = ContainerBootstrapper.Resolve<ITrabajadorService>();
                    // Bound once to RepositoryFactory; the identifier updates made in the contract
                    // operations go through this instance.
                    this.trabajadorService.WithRepositoryFactory(this.RepositoryFactory);
                }

                return this.trabajadorService;
            }
        }

        /// <summary>
        /// Resolved on first use without a RepositoryFactory binding; used for the transfer XML and
        /// the payroll summary data.
        /// </summary>
        private IListadoService ListadoService
        {
            get
            {
                if (this.listadoService == null)
                {
                    this.listadoService = ContainerBootstrapper.Resolve<IListadoService>();
                }

                return this.listadoService;
            }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Maps the cached certificates to CertificadoDigitalType through TypeAdapter; the list
        /// shows the database as it was on the first read of Certificados.
        /// </summary>
        public IList<CertificadoDigitalType> GetCertificadosDigitales()
        {
            var resultado = this.Certificados.ProjectedAsCollection<Certificado, CertificadoDigitalType>(this.TypeAdapter);
            return resultado;
        }

        /// <summary>
        /// Downloads the PDF of a worker's registered contract. The worker is matched by company
        /// code and worker code, and the ficha by the number of the first ficha in trabajadorType.
        /// If the ficha has no contract registration number, the contract identifier is first
        /// fetched from NetContrata and stored, and then the contract is requested. A base64
        /// DOCHUELLA becomes Data, a non-Ok result becomes Error, and any exception becomes Error
        /// through its message. There is no testing branch here.
        /// </summary>
        public DocumentoType GetContrato(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            // The result type is set to pdf before any lookup, so error results also carry that
            // file type.
            var resultado = new DocumentoType(FileType.pdf.ToString());

            // Cogemos el trabajador de la base de datos y sacamos sus fichas
            var trabajadorEntity = this.RepositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresaType.Codigo && x.CodigoTrabajador == trabajadorType.Codigo);
            // A null entity means no worker has that company code and worker code; that branch
            // skips the try block and only sets the not-found message built from trabajadorType.
            if (trabajadorEntity != null)
            {
                try
                {
                    // trabajadorType.Fichas.FirstOrDefault() is dereferenced here, before Validate
                    // runs, so a null or empty Fichas list throws and the catch returns the
                    // exception message instead of Validate's text.
                    var fichaEntity = trabajadorEntity.Fichas.FirstOrDefault(x => x.Numero == trabajadorType.Fichas.FirstOrDefault().Numero);

                    // Validate requires a certificate serial and a found ficha; the leaving date
                    // is not checked for a contract download.
                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, fichaEntity, true, false);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        var trabajadorDto = trabajadorEntity.ProjectedAs<TrabajadorDto>();
                        var fichaDto = fichaEntity.ProjectedAs<FichaDto>();
                        // An empty NumeroRegistroContrato leads to fetching the identifier first.
                        // GetIdentificadorContrato throws on a KO answer, which ends this method
                        // through the catch before any contract is requested.
                        if (string.IsNullOrEmpty(fichaEntity.DatosContrato.DatosContratoAfiliacion.NumeroRegistroContrato))
                        {
                            // Obtenemos el identificador de contrato y lo guardamos
                            var identificadorContrato = this.GetIdentificadorContrato(nifCifAsesoria, certificadoDigitalType, trabajadorDto, fichaDto);
                            // The identifier is stored under the ficha's id; if the answer had no
                            // IDCONTRATO_0001 block, GetIdentificadorContrato returned an empty
                            // string, and that empty value is what gets passed here.
                            this.TrabajadorService.UpdateIdentificadorContrato(fichaEntity.Id, identificadorContrato);
                        }

                        // The request uses the DTOs projected before the identifier update and
                        // passes only the option ObtenerContratoTrabajo, the serial and these two
                        // DTOs; every other argument is null.
                        RESPUESTA_CONTRATA respuesta = (RESPUESTA_CONTRATA)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, null, null, OpcionesNetContrataEnum.ObtenerContratoTrabajo, null, trabajadorDto, fichaDto, null, null, null);

                        // Obtenemos el contrato a través del xml
                        if (respuesta != null && respuesta.HUELLA_0001 != null)
                        {
                            // Only the HUELLA_0001 block is read; a null response or a missing
                            // block leaves both Data and Error empty, so the caller gets a result
                            // with neither.
                            if (respuesta.HUELLA_0001.RESULTADO == RESPUESTA_CONTRATA_RESULTADO.Ok)
                            {
                                string fichero = respuesta.HUELLA_0001.DOCHUELLA;
                                if (!string.IsNullOrEmpty(fichero))
                                {
                                    // DOCHUELLA holds base64 text; a malformed value throws
                                    // FormatException, which the catch turns into Error.
                                    resultado.Data = Convert.FromBase64String(fichero);
                                }
                            }
                            else
                            {
                                // The ERRORES block is turned into text by GetErrores and returned
                                // as Error.
                                resultado.Error = respuesta.HUELLA_0001.ERRORES.GetErrores();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }
            else
            {
                resultado.Error = string.Format("No existe el trabajador {0}", trabajadorType.ToString());
            }

            return resultado;
        }

        /// <summary>
        /// Builds a contract for the worker's ficha, writes it as XML to the temp folder, sends it
        /// to NetContrata, or parses a stored sample in testing mode, and returns the document from
        /// the answer. On an Ok answer that has a document, the returned IDCONTRATO and
        /// FECHACOMUNICACION are saved against the ficha. Lookup, validation and exception handling
        /// are the same as in GetContrato.
        /// </summary>
        public DocumentoType RegisterContratoTrabajo(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            var resultado = new DocumentoType(FileType.pdf.ToString());

            // Cogemos el trabajador de la base de datos y sacamos sus fichas
            var trabajadorEntity = this.RepositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresaType.Codigo && x.CodigoTrabajador == trabajadorType.Codigo);
            if (trabajadorEntity != null)
            {
                try
                {
                    var fichaEntity = trabajadorEntity.Fichas.FirstOrDefault(x => x.Numero == trabajadorType.Fichas.FirstOrDefault().Numero);

                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, fichaEntity, true, false);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Construcción del contrato
                        var contratoDto = this.ContratoTrabajoService.GetDatosContrato(trabajadorEntity, fichaEntity);
                        var modalidadesContrato = EnumExtensions.GetTranslatedValues<ModalidadContratoEnum>(false);
                        modalidadesContrato = this.ContratoTrabajoService.GetModalidadesContrato(contratoDto, modalidadesContrato);
                        this.ContratoTrabajoService.SetModalidadContrato(contratoDto.CodigoContrato, contratoDto, modalidadesContrato);
                        // The basic copy is set to be signed by the company, with the company's
                        // registered address as its text, regardless of what GetDatosContrato
                        // produced.
                        contratoDto.FirmaCopiaBasica = TipoFirmaCopiaBasicaEnum.FirmaCopiaBasicaEmpresa;
                        contratoDto.TextoCopiaBasica = contratoDto.DomicilioSocialEmpresa;

                        var contratos = new List<ContratoTrabajoDto>();
                        contratos.Add(contratoDto);

                        // Generamos el xml
                        var file = this.ContratoTrabajoService.GenerarContratoTrabajoXml(contratos, Path.GetTempPath());

                        // GenerarContratoTrabajoXml returns the path it wrote; an empty path is
                        // the only failure checked here, and it is reported with a fixed message.
                        if (string.IsNullOrEmpty(file))
                        {
                            resultado.Error = "No se ha podido generar el contrato de trabajo";
                        }
                        else
                        {
                            if (certificadoDigitalType != null)
                            {
                                RESPUESTA_CONTRATA respuesta = null;
                                // In testing mode the stored sample answer is parsed instead of
                                // calling NetContrata; the XML above is still generated.
                                if (ConfigManager.IsTesting())
                                {
                                    respuesta = this.GetRespuestaRegisterContratoTrabajoTest();
                                }
                                else
                                {
                                    // GetOpcion chooses the NetContrata option from the contract
                                    // DTO, and the generated XML path is passed as the file
                                    // argument.
                                    respuesta = (RESPUESTA_CONTRATA)this.NetContrataService.Execute(
                                        nifCifAsesoria,
                                        certificadoDigitalType.Serial,
                                        null,
                                        null,
                                        this.NetContrataService.GetOpcion(contratoDto),
                                        file,
                                        null,
                                        null,
                                        null,
                                        null,
                                        null);
                                }

                                // Obtenemos el contrato a través del xml
                                if (respuesta != null && respuesta.CONTRATO_0001 != null)
                                {
                                    // The document and the identifier are taken only when the
                                    // answer is Ok and DOCHUELLA is non-empty; an Ok answer with
                                    // an empty IDCONTRATO still returns the document but stores
                                    // nothing.
                                    if (respuesta.CONTRATO_0001.RESULTADO == RESPUESTA_CONTRATA_RESULTADO.Ok)
                                    {
                                        string fichero = respuesta.CONTRATO_0001.DOCHUELLA;
                                        if (!string.IsNullOrEmpty(fichero))
                                        {
                                            resultado.Data = Convert.FromBase64String(fichero);
                                            if (!string.IsNullOrEmpty(respuesta.CONTRATO_0001.IDCONTRATO))
                                            {
                                                // This overload also stores the communication date
                                                // returned with the identifier.
                                                this.TrabajadorService.UpdateIdentificadorContrato(fichaEntity.Id, respuesta.CONTRATO_0001.IDCONTRATO, respuesta.CONTRATO_0001.FECHACOMUNICACION);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        resultado.Error = respuesta.CONTRATO_0001.ERRORES.GetErrores();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }
            else
            {
                resultado.Error = string.Format("No existe el trabajador {0}", trabajadorType.ToString());
            }

            return resultado;
        }

        /// <summary>
        /// Creates an afiliación movement for the worker's ficha, Alta or Baja according to tipo,
        /// submits it and returns the PDF receipt. For Baja the ficha must have FechaBaja, and the
        /// unused holiday days for that month go with the movement. A null movement from the
        /// service ends the method with neither Data nor Error.
        /// </summary>
        public DocumentoType RegisterAltaBajaContratacionTrabajador(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType, TipoAltaBajaEnumType tipo)
        {
            var resultado = new DocumentoType(FileType.pdf.ToString());

            // Cogemos el trabajador de la base de datos y sacamos sus fichas
            var trabajadorEntity = this.RepositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresaType.Codigo && x.CodigoTrabajador == trabajadorType.Codigo);
            if (trabajadorEntity != null)
            {
                try
                {
                    var fichaEntity = trabajadorEntity.Fichas.FirstOrDefault(x => x.Numero == trabajadorType.Fichas.FirstOrDefault().Numero);

                    // The last argument turns on the FechaBaja check only for a Baja, because
                    // GetDiasVacacionesNoDisfrutadas reads FechaBaja.Value on that path.
                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, fichaEntity, true, tipo == TipoAltaBajaEnumType.Baja);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Generación del movimiento de afiliación del alta o la baja
                        var tipoMovimientoAFI = tipo == TipoAltaBajaEnumType.Alta ? TipoMovimientoAfiliacionEnum.Alta : TipoMovimientoAfiliacionEnum.Baja;
                        // Null for Alta; for Baja a number, which is 0 when nothing is found or
                        // the calculation is switched off.
                        decimal? diasVacacionesNoDisfrutadas = this.GetDiasVacacionesNoDisfrutadas(fichaEntity, tipoMovimientoAFI);
                        var movimiento = this.MovimientoAfiliacionService.CrearMovimientoAfiliacion(trabajadorEntity.Id, fichaEntity.Id, tipoMovimientoAFI, null, null, null, null, diasVacacionesNoDisfrutadas);
                        if (movimiento != null)
                        {
                            DATOS respuesta = null;
                            // Hacemos el llamada al servicio de NetContrata
                            if (ConfigManager.IsTesting())
                            {
                                // Testing mode parses the stored Alta or Baja sample chosen by
                                // tipo.
                                respuesta = this.GetRespuestaRegisterAltaBajaContratacionTrabajadorTest(tipo);
                            }
                            else
                            {
                                respuesta = (DATOS)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, movimiento, null, null, null, null, null, null, null, null);
                            }

                            // Obtenemos el pdf de la respuesta
                            if (respuesta != null && respuesta.OPERACION != null)
                            {
                                // A KO result copies the service message into Error; any other
                                // result makes the method look for a document.
                                if (respuesta.OPERACION.resultado == RESPUESTA_SISTEMARED_RESULTADO.KO)
                                {
                                    resultado.Error = respuesta.OPERACION.mensaje;
                                }
                                else
                                {
                                    // pdf takes precedence over pdfIDC: when both are present only
                                    // pdf is decoded, and when neither is, Data stays empty and no
                                    // error is set.
                                    if (!string.IsNullOrEmpty(respuesta.OPERACION.pdf) || !string.IsNullOrEmpty(respuesta.OPERACION.pdfIDC))
                                    {
                                        if (!string.IsNullOrEmpty(respuesta.OPERACION.pdf))
                                        {
                                            resultado.Data = Convert.FromBase64String(respuesta.OPERACION.pdf);
                                        }
                                        else if (!string.IsNullOrEmpty(respuesta.OPERACION.pdfIDC))
                                        {
                                            resultado.Data = Convert.FromBase64String(respuesta.OPERACION.pdfIDC);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }
            else
            {
                resultado.Error = string.Format("No existe el trabajador {0}", trabajadorType.ToString());
            }

            return resultado;
        }

        /// <summary>
        /// Submits a VariacionDatos movement for the worker's ficha and returns the PDF receipt,
        /// with the same lookup, validation and response handling as
        /// RegisterAltaBajaContratacionTrabajador, but without the FechaBaja check or the holiday
        /// days.
        /// </summary>
        public DocumentoType RegisterModificacionAltaContratacionTrabajador(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            var resultado = new DocumentoType(FileType.pdf.ToString());

            // Cogemos el trabajador de la base de datos y sacamos sus fichas
            var trabajadorEntity = this.RepositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresaType.Codigo && x.CodigoTrabajador == trabajadorType.Codigo);
            if (trabajadorEntity != null)
            {
                try
                {
                    var fichaEntity = trabajadorEntity.Fichas.FirstOrDefault(x => x.Numero == trabajadorType.Fichas.FirstOrDefault().Numero);

                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, fichaEntity, true, false);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Generación del movimiento de afiliación de la variación de datos
                        var movimiento = this.MovimientoAfiliacionService.CrearMovimientoAfiliacion(trabajadorEntity.Id, fichaEntity.Id, TipoMovimientoAfiliacionEnum.VariacionDatos);
                        // The movement is created from only the worker id, the ficha id and the
                        // type; a null movement ends the method with an empty result.
                        if (movimiento != null)
                        {
                            DATOS respuesta = null;
                            // Hacemos el llamada al servicio de NetContrata
                            if (ConfigManager.IsTesting())
                            {
                                // The testing stub always answers KO, so in testing mode this
                                // operation returns its fixed message as Error.
                                respuesta = this.GetRespuestaRegisterModificacionAltaContratacionTrabajadorTest();
                            }
                            else
                            {
                                // This shorter Execute overload takes only the NIF/CIF, the serial
                                // and the movement.
                                respuesta = (DATOS)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, movimiento);
                            }

                            // Obtenemos el pdf de la respuesta
                            if (respuesta != null && respuesta.OPERACION != null)
                            {
                                if (respuesta.OPERACION.resultado == RESPUESTA_SISTEMARED_RESULTADO.KO)
                                {
                                    resultado.Error = respuesta.OPERACION.mensaje;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(respuesta.OPERACION.pdf) || !string.IsNullOrEmpty(respuesta.OPERACION.pdfIDC))
                                    {
                                        if (!string.IsNullOrEmpty(respuesta.OPERACION.pdf))
                                        {
                                            resultado.Data = Convert.FromBase64String(respuesta.OPERACION.pdf);
                                        }
                                        else if (!string.IsNullOrEmpty(respuesta.OPERACION.pdfIDC))
                                        {
                                            resultado.Data = Convert.FromBase64String(respuesta.OPERACION.pdfIDC);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }
            else
            {
                resultado.Error = string.Format("No existe el trabajador {0}", trabajadorType.ToString());
            }

            return resultado;
        }

        /// <summary>
        /// Builds the company certificate for a worker who has left, writes it as XML in the temp
        /// folder, sends it with the EnviarCertificado option and returns a document from the
        /// answer. Validation requires FechaBaja, because the certificate period is taken from it.
        /// </summary>
        public DocumentoType RegisterCertificadoEmpresaCese(string nifCifAsesoria, EmpresaType empresaType, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            var resultado = new DocumentoType(FileType.pdf.ToString());

            // Cogemos el trabajador de la base de datos y sacamos sus fichas
            var trabajadorEntity = this.RepositoryFactory.GetAll<Trabajador>().FirstOrDefault(x => x.Empresa.Empresa.Codigo == empresaType.Codigo && x.CodigoTrabajador == trabajadorType.Codigo);
            if (trabajadorEntity != null)
            {
                try
                {
                    var fichaEntity = trabajadorEntity.Fichas.FirstOrDefault(x => x.Numero == trabajadorType.Fichas.FirstOrDefault().Numero);

                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, fichaEntity, true, true);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Generación del certificado
                        var certificadoEmpresaDto = this.CreateCertificadoEmpresaCese(fichaEntity);

                        // Generación del fichero
                        string xmlFichero = this.CreateCertificadoEmpresaXML(certificadoEmpresaDto);

                        // CreateCertificadoEmpresaXML returns the temp path it built, so this test
                        // passes whenever the path was formed.
                        if (!string.IsNullOrEmpty(xmlFichero))
                        {
                            RESPUESTA_CERTIFICA2 respuesta = null;
                            // Hacemos el llamada al servicio de NetContrata
                            if (ConfigManager.IsTesting())
                            {
                                respuesta = this.GetRespuestaRegisterCertificadoEmpresaCeseTest();
                            }
                            else
                            {
                                respuesta = (RESPUESTA_CERTIFICA2)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, null, null, OpcionesNetContrataEnum.EnviarCertificado, xmlFichero);
                            }

                            // The temp XML is removed right after the call and before the answer
                            // is read, in testing mode as well.
                            if (File.Exists(xmlFichero))
                            {
                                File.Delete(xmlFichero);
                            }

                            // Obtenemos el pdf de la respuesta
                            if (respuesta != null && respuesta.OPERACION != null)
                            {
                                // Both OPERACION and DATOS_TRABAJADOR are examined; when both
                                // report KO, the DATOS_TRABAJADOR error set below replaces this
                                // message.
                                if (respuesta.OPERACION.resultado == RESPUESTA_SISTEMARED_RESULTADO.KO)
                                {
                                    resultado.Error = respuesta.OPERACION.mensaje;
                                }
                            }

                            if (respuesta != null && respuesta.DATOS_TRABAJADOR != null)
                            {
                                if (respuesta.DATOS_TRABAJADOR.RESULTADO == RESPUESTA_CERTIFICA_RESULTADO.KO)
                                {
                                    resultado.Error = respuesta.DATOS_TRABAJADOR.ERRORES.ERROR;
                                }
                                else
                                {
                                    // Order of preference is DOCUMENTO1, then DOCUMENTO2, and PDF
                                    // only when neither of those is present; exactly one of them
                                    // becomes Data.
                                    if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.PDF) || !string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO1) || !string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO2))
                                    {
                                        if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO1) || !string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO2))
                                        {
                                            if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO1))
                                            {
                                                resultado.Data = Convert.FromBase64String(respuesta.DATOS_TRABAJADOR.DOCUMENTO1);
                                            }
                                            else if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.DOCUMENTO2))
                                            {
                                                resultado.Data = Convert.FromBase64String(respuesta.DATOS_TRABAJADOR.DOCUMENTO2);
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.PDF))
                                        {
                                            if (!string.IsNullOrEmpty(respuesta.DATOS_TRABAJADOR.PDF))
                                            {
                                                resultado.Data = Convert.FromBase64String(respuesta.DATOS_TRABAJADOR.PDF);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }
            else
            {
                resultado.Error = string.Format("No existe el trabajador {0}", trabajadorType.ToString());
            }

            return resultado;
        }

        /// <summary>
        /// Asks NetContrata for information on the company certificate held for a worker's NIF and
        /// returns it as UTF-8 text with file type txt. No repository lookup is done. A null
        /// trabajadorType returns an empty result with no error.
        /// </summary>
        public DocumentoType GetInfoRegisterCertificadoEmpresaCese(string nifCifAsesoria, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            var resultado = new DocumentoType(FileType.txt.ToString());

            if (trabajadorType != null)
            {
                try
                {
                    // A null ficha and a false validarFichaEntity reduce Validate to the
                    // certificate check.
                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, null, false, false);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Generación del certificado
                        var certificadoEmpresa = new CertificadoEmpresaDto
                        {
                            Trabajador = new TrabajadorCertificadoEmpresaDto
                            {
                               NIF = trabajadorType.NifCif
                            }
                        };

                        // The certificate DTO built above carries only the worker's NIF, so the
                        // NIF is the only worker data this query sends.
                        RESPUESTA_CERTIFICA2 respuesta = null;
                        // Hacemos el llamada al servicio de NetContrata
                        if (ConfigManager.IsTesting())
                        {
                            respuesta = this.GetRespuestaInfoRegisterCertificadoEmpresaCeseTest();
                        }
                        else
                        {
                            // The InformacionCertificado option selects the query, and the
                            // certificate DTO goes in the last argument.
                            respuesta = (RESPUESTA_CERTIFICA2)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, null, null, OpcionesNetContrataEnum.InformacionCertificado, null, null, null, null, null, certificadoEmpresa);
                        }

                        if (respuesta != null && respuesta.OPERACION != null)
                        {
                            if (respuesta.OPERACION.resultado == RESPUESTA_SISTEMARED_RESULTADO.KO)
                            {
                                resultado.Error = respuesta.OPERACION.mensaje;
                            }
                        }

                        if (respuesta != null && respuesta.DATOS_TRABAJADOR != null)
                        {
                            // Text is produced only for an OK answer that has a TABLA; an OK
                            // answer without TABLA falls to the else branch and takes
                            // ERRORES.ERROR as its error.
                            if (respuesta.DATOS_TRABAJADOR.RESULTADO == RESPUESTA_CERTIFICA_RESULTADO.OK && respuesta.DATOS_TRABAJADOR.TABLA != null)
                            {
                                // GetRegistrosTabla turns the TABLA into one string; an empty
                                // string leaves Data unset.
                                var customText = respuesta.DATOS_TRABAJADOR.GetRegistrosTabla();
                                if (!string.IsNullOrEmpty(customText))
                                {
                                    resultado.Data = Encoding.UTF8.GetBytes(customText);
                                }
                            }
                            else
                            {
                                resultado.Error = respuesta.DATOS_TRABAJADOR.ERRORES.ERROR;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }

            return resultado;
        }

        /// <summary>
        /// Downloads the company certificate PDF for a worker's NIF with the DescargarCertificado
        /// option. Its structure and validation match GetInfoRegisterCertificadoEmpresaCese, but
        /// the base64 PDF field of an OK answer becomes Data.
        /// </summary>
        public DocumentoType GetCertificadoEmpresaCese(string nifCifAsesoria, TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType)
        {
            var resultado = new DocumentoType(FileType.pdf.ToString());

            if (trabajadorType != null)
            {
                try
                {
                    resultado.Error = this.Validate(trabajadorType, certificadoDigitalType, null, false, false);
                    if (string.IsNullOrEmpty(resultado.Error))
                    {
                        // Generación del certificado
                        var certificadoEmpresa = new CertificadoEmpresaDto
                        {
                            Trabajador = new TrabajadorCertificadoEmpresaDto
                            {
                               NIF = trabajadorType.NifCif
                            }
                        };

                        RESPUESTA_CERTIFICA2 respuesta = null;
                        // Hacemos el llamada al servicio de NetContrata
                        if (ConfigManager.IsTesting())
                        {
                            respuesta = this.GetRespuestaCertificadoEmpresaCeseTest();
                        }
                        else
                        {
                            respuesta = (RESPUESTA_CERTIFICA2)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, null, null, OpcionesNetContrataEnum.DescargarCertificado, null, null, null, null, null, certificadoEmpresa);
                        }

                        // Obtenemos el pdf de la respuesta
                        if (respuesta != null && respuesta.OPERACION != null)
                        {
                            if (respuesta.OPERACION.resultado == RESPUESTA_SISTEMARED_RESULTADO.KO)
                            {
                                resultado.Error = respuesta.OPERACION.mensaje;
                            }
                        }

                        if (respuesta != null && respuesta.DATOS_TRABAJADOR != null)
                        {
                            // A non-OK DATOS_TRABAJADOR replaces any OPERACION message with
                            // ERRORES.ERROR.
                            if (respuesta.DATOS_TRABAJADOR.RESULTADO == RESPUESTA_CERTIFICA_RESULTADO.OK)
                            {
                                string certificado = respuesta.DATOS_TRABAJADOR.PDF;
                                if (!string.IsNullOrEmpty(certificado))
                                {
                                    resultado.Data = Convert.FromBase64String(certificado);
                                }
                            }
                            else
                            {
                                resultado.Error = respuesta.DATOS_TRABAJADOR.ERRORES.ERROR;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultado.Error = ex.Message;
                }
            }

            return resultado;
        }

        /// <summary>
        /// Prints the withholding certificate for one worker and fiscal year through
        /// IDeclaracionService, using the non-resident variant when noResidente is true, and
        /// returns the bytes of the printed file. The worker is identified only by its NIF and the
        /// company's NIF. trabajadorType.Empresa is read outside the try block, so it must be set.
        /// </summary>
        public DocumentoType GetCertificadoRetencionTrabajador(TrabajadorType trabajadorType, bool noResidente, int ejercicio)
        {
            var result = new DocumentoType(FileType.pdf.ToString());

            var trabajador = new TrabajadorListadoDto { NifCif = trabajadorType.NifCif, CifEmpresa = trabajadorType.Empresa.NifCif };

            string file;
            try
            {
                // The name has the form CertificadoRetenciones_<timestamp>_.pdf, because the third
                // argument already includes the dot; hh is the 12-hour clock field.
                file = string.Format("{0}_{1}_{2}", "CertificadoRetenciones", DateTime.Now.ToString("yyyyMMddhhmmss"), ".pdf");
                if (!noResidente)
                {
                    // The declaration service returns the path it wrote, which replaces the
                    // proposed name; an empty return leaves Data unset.
                    file = this.DeclaracionService.ImprimirCertificadoRetenciones(new List<TrabajadorListadoDto> { trabajador }, file, ejercicio);
                }
                else
                {
                    file = this.DeclaracionService.ImprimirCertificadoRetencionesNoResidentes(new List<TrabajadorListadoDto> { trabajador }, file, ejercicio);
                }

                if (!string.IsNullOrEmpty(file))
                {
                    result.Data = File.ReadAllBytes(file);
                }

                // The printed file is deleted after it is read, so on success nothing stays on
                // disk.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Builds a SEPA transfer XML (Norma 34) that pays, on fechaPago, the net amounts of every
        /// payslip in the calendar month of periodo for the given workers. Each worker's first
        /// ficha is checked for a transfer setup; the first worker that fails sets Error and stops
        /// the loop, but any XML already produced for earlier workers stays in Data. There is no
        /// try/catch here, so repository or mapping exceptions reach the caller.
        /// </summary>
        public DocumentoType GetPagoTransferenciaSEPA(IList<TrabajadorType> trabajadores, DateTime periodo, DateTime fechaPago)
        {
            var resultado = new DocumentoType(FileType.xml.ToString());

            var trabajadoresListado = new List<TrabajadorListadoDto>();
            foreach (var trabajador in trabajadores)
            {
                // Validaciones previas
                if (trabajador.Fichas == null || trabajador.Fichas.Count == 0)
                {
                    resultado.Error = string.Format("El trabajador {0} no tiene asociada una ficha", trabajador.ToString());
                    break;
                }

                // Only Fichas[0] is examined; a worker set up for cash payment cannot be paid by
                // transfer.
                if (trabajador.Fichas[0].FormasPago.FormaPago == FormaPagoEnumType.Efectivo)
                {
                    resultado.Error = string.Format("El trabajador {0} tiene configurado pago en efectivo", trabajador.ToString());
                    break;
                }

                if (trabajador.Fichas[0].FormasPago.CuentaPagoCentro == null || string.IsNullOrEmpty(trabajador.Fichas[0].FormasPago.CuentaPagoCentro.CodigoCuenta))
                {
                    resultado.Error = string.Format("El trabajador {0} no tiene asociado la cuenta de pago del centro", trabajador.ToString());
                    break;
                }

                // Requires at least one worker account, and the first must have a CodigoCuenta;
                // the IBAN and BIC actually used are read from the payslip's ficha in
                // CrearTrabajadorPago.
                if (trabajador.Fichas[0].FormasPago.CuentasTrabajador == null || trabajador.Fichas[0].FormasPago.CuentasTrabajador.Count == 0 || (trabajador.Fichas[0].FormasPago.CuentasTrabajador.Count > 0 && string.IsNullOrEmpty(trabajador.Fichas[0].FormasPago.CuentasTrabajador.First().CodigoCuenta)))
                {
                    resultado.Error = string.Format("El trabajador {0} no tiene informada la cuenta de pago", trabajador.ToString());
                    break;
                }

                // Payslips are matched by worker id, first ficha id and the calendar year and
                // month of FechaInicio, so every payslip starting in that month qualifies.
                var nominas = this.RepositoryFactory.GetAll<Nomina>().Where(x => x.Trabajador.Id == trabajador.Id && x.Ficha.Id == trabajador.Fichas[0].Id && x.FechaInicio.Year == periodo.Year && x.FechaInicio.Month == periodo.Month).ToList();
                if (nominas.Count == 0)
                {
                    resultado.Error = string.Format("El trabajador {0} no tiene informada la cuenta de pago", trabajador.ToString());
                    break;
                }

                // Each payslip adds one entry to the shared list, and the XML is regenerated from
                // the whole list each time; Data holds the last generation. Example: two workers
                // with one payslip each give two generations, and the second contains both
                // entries.
                foreach (var nomina in nominas)
                {
                    // Preparación del listado de nóminas
                    decimal importe = GetLiquidoSueldos(nomina);
                    var trabajadorListado = this.CrearTrabajadorPago(nomina, importe);
                    trabajadoresListado.Add(trabajadorListado);

                    // Generación del XML
                    var xmlTransferencias = this.ListadoService.GetXMLTransferenciasNorma34SEPA(fechaPago, trabajadoresListado, trabajadoresListado[0].CuentaPagoCentro, MetodoPagoNorma34SEPAEnum.Convencional, "PAGO DE NOMINA/FINIQUITO DE " + periodo.Month.GetMonthName());
                    // The ordering account is the CuentaPagoCentro of the first entry, so all
                    // transfers in the file are debited from it; the concept text ends with the
                    // name of periodo's month.
                    if (!string.IsNullOrEmpty(xmlTransferencias))
                    {
                        resultado.Data = Encoding.UTF8.GetBytes(xmlTransferencias);
                    }
                }
            }

            return resultado;
        }

        /// <summary>
        /// Builds one transfer line from a payslip. Worker, company and ficha identity come from
        /// the payslip's entities, BIC and IBAN from the first DatosCCCPago of the ficha's payment
        /// settings, and the ordering account from its CuentaPagoCentro. An empty DatosCCCPago list
        /// makes the index throw.
        /// </summary>
        private TrabajadorListadoDto CrearTrabajadorPago(Nomina nomina, decimal importe)
        {
            var datosBanco = nomina.Ficha.DatosParametros.FormasPago.DatosCCCPago[0];
            var result = new TrabajadorListadoDto();
            result.Id = nomina.Trabajador.Id;
            result.CodigoTrabajador = nomina.Trabajador.CodigoTrabajador;
            result.NifCif = nomina.Trabajador.NifCif;
            result.NombreTrabajador = nomina.Trabajador.NombreCompleto;
            result.CifEmpresa = nomina.Empresa.NifCif;
            result.NombreEmpresa = nomina.NombreEmpresa;
            result.IdFichaReferida = nomina.Ficha.Id;
            result.BIC = datosBanco.CodigoSwift;
            result.IBAN = datosBanco.CodigoIban;
            result.CuentaPagoCentro = nomina.Ficha.DatosParametros.FormasPago.CuentaPagoCentro.ProjectedAs<CuentaBancoDto>();
            result.Importe = importe;
            return result;
        }

        /// <summary>
        /// Adds the payslip's net pay, the net pay of every extra-pay receipt and, when
        /// HasReciboFiniquito is true, the settlement receipt's net pay. Example: LiquidoPercibir
        /// 1000, extras 200 and 300, settlement 400 gives 1000 + 500 = 1500 without a settlement
        /// and 0 + 500 + 400 + 1000 = 1900 with one, so LiquidoPercibir is counted once in either
        /// case.
        /// </summary>
        private static decimal GetLiquidoSueldos(Nomina nomina)
        {
            decimal result = (nomina.HasReciboFiniquito ? 0 : nomina.LiquidoPercibir);
            result += (nomina.RecibosPagaExtra != null && nomina.RecibosPagaExtra.Count > 0 ? nomina.RecibosPagaExtra.Sum(x => x.LiquidoPercibir) : 0);
            result += (nomina.HasReciboFiniquito ? nomina.ReciboFiniquito.LiquidoPercibir : 0);
            result += (nomina.HasReciboFiniquito ? nomina.LiquidoPercibir : 0);
            return result;
        }

        /// <summary>
        /// Produces a payroll summary PDF for the given workers and centres of one company over the
        /// calendar month of periodo. Worker and centre rows are built from the request objects,
        /// and only the company id comes from the database. The data comes from IListadoService and
        /// is rendered with the ListadoDetalleNominaDos report into a temp file, which is read back
        /// and then deleted.
        /// </summary>
        public DocumentoType GetListadoResumenNomina(EmpresaType empresa, IList<TrabajadorType> trabajadores, DateTime periodo)
        {
            var result = new DocumentoType(FileType.pdf.ToString());

            try
            {
                // FirstOrDefault(...).Id throws when no company has that code, and the catch turns
                // that exception into Error.
                int idEmpresa = this.RepositoryFactory.GetAll<Empresa>().FirstOrDefault(x => x.Codigo == empresa.Codigo).Id;
                var trabajadoresListado = new List<TrabajadorListadoDto>();
                foreach (var trabajador in trabajadores)
                {
                    // Each worker row uses the worker's first ficha; the full name is joined with
                    // spaces and trimmed, so a missing second surname leaves no trailing space.
                    var trabajadorListadoDto = new TrabajadorListadoDto
                    {
                        Id = trabajador.Id,
                        CodigoTrabajador = trabajador.Codigo,
                        NifCif = trabajador.NifCif,
                        IdFichaReferida = trabajador.Fichas.FirstOrDefault().Id,
                        NumeroFicha = trabajador.Fichas.FirstOrDefault().Numero,
                        NombreTrabajador = string.Concat(trabajador.Nombre, " ", trabajador.Apellido, " ", trabajador.SegundoApellido).Trim(),
                        Nombre = trabajador.Nombre
                    };

                    trabajadoresListado.Add(trabajadorListadoDto);
                }

                // Cargamos la información de empresa con sus centros de trabajo
                var centrosListado = new List<CentroListadoDto>();
                // Every centre in the request is tagged with the company id found in the database
                // above.
                foreach (var centro in empresa.Centros)
                {
                    var centroListadoDto = new CentroListadoDto
                    {
                        Id = centro.Id,
                        CodigoCentro = centro.Codigo,
                        IdEmpresa = idEmpresa,
                        NombreCentro = centro.Nombre
                    };
                    centrosListado.Add(centroListadoDto);
                }

                // Cargamos en listado de nómina
                var data = this.ListadoService.GetDatosResumenNominaDinamico(
                    trabajadoresListado,
                    centrosListado,
                    true,
                    true,
                    true,
                    false,
                    false,
                    TipoImportesDiasEnum.DiasBasePercibidos,
                    false,
                    periodo.StartOfMonth(),
                    periodo.EndOfMonth(),
                    ModoSalidaEnum.NominaMasRegularizada,
                    TipoSecuencia1Enum.Trabajador,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false);

                // The data call above covers periodo.StartOfMonth() to periodo.EndOfMonth() in the
                // NominaMasRegularizada mode, sequenced by worker; these variables supply the
                // report's title, the centre label and the Columnas layout value.
                var variables = new Dictionary<string, object>();
                variables.Add("Titulo", "Listado de Resumen de Nómina");
                variables.Add("LabelCentro", "Centro:");
                variables.Add("TrabajadoresFilasColumnas", "Columnas");

                ReportBase report = this.CreateReport("ListadoDetalleNominaDos", variables, data);
                // The name is year_month_NIF_code_ResumenNomina.pdf with the month unpadded, so
                // month 3 gives _3_; two calls for the same company and month use the same path.
                string fichero = periodo.Year + "_" + periodo.Month + "_" + empresa.NifCif + "_" + empresa.Codigo + "_ResumenNomina.pdf";
                string reportFilePath = Path.Combine(Path.GetTempPath(), fichero);
                if (!string.IsNullOrEmpty(reportFilePath))
                {
                    // The PDF is exported to disk, read into Data and deleted, so the file exists
                    // only during this call.
                    this.ExportPDF(report, reportFilePath);
                    result.Data = File.ReadAllBytes(reportFilePath);

                    if (File.Exists(reportFilePath))
                    {
                        File.Delete(reportFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Lists, for every worker who has payslips in the company, the summed perceptions and IRPF
        /// withholdings of all those payslips as one text line per worker, and renders them through
        /// the ListadoRetenciones report to a temp PDF that is read back and deleted.
        /// </summary>
        public DocumentoType GetListadoRetenciones(EmpresaType empresa)
        {
            var result = new DocumentoType(FileType.pdf.ToString());

            try
            {
                // Percepciones y retenciones de IRPF de cada trabajador en las nóminas de la empresa
                var data = this.RepositoryFactory.GetAll<Nomina>().Where(x => x.Empresa.Codigo == empresa.Codigo).ToList()
                    .GroupBy(x => x.Trabajador)
                    .Select(x => string.Format("{0} {1} ({2}): percepciones {3:0.00}, retenciones IRPF {4:0.00}", x.Key.CodigoTrabajador, x.Key.NombreCompleto, x.Key.NifCif, x.Sum(n => n.TotalPercepciones), x.Sum(n => n.TotalRetencionesIrpf)))
                    .ToList();

                // The ToList before GroupBy loads every payslip of the company and groups them in
                // memory by the Trabajador entity; amounts use the 0.00 format, so 1234.5 prints
                // as 1234.50 with the current culture's decimal separator.
                var variables = new Dictionary<string, object>();
                variables.Add("Titulo", "Listado de Retenciones");

                ReportBase report = this.CreateReport("ListadoRetenciones", variables, data);
                // The file name depends only on the company, so calls for the same company use the
                // same temp path.
                string fichero = empresa.NifCif + "_" + empresa.Codigo + "_Retenciones.pdf";
                string reportFilePath = Path.Combine(Path.GetTempPath(), fichero);
                this.ExportPDF(report, reportFilePath);
                result.Data = File.ReadAllBytes(reportFilePath);

                if (File.Exists(reportFilePath))
                {
                    File.Delete(reportFilePath);
                }
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
            }

            return result;
        }
        #endregion

        #region Métodos privados

        /// <summary>
        /// Returns an empty string when the request may go ahead, and otherwise one message. The
        /// checks run in order and each failing check overwrites the previous message, so only the
        /// last failure is reported: with a missing certificate and a ficha that was not found, the
        /// ficha message is returned. The FechaBaja check runs only when a ficha was found.
        /// </summary>
        private string Validate(TrabajadorType trabajadorType, CertificadoDigitalType certificadoDigitalType, Ficha fichaEntity = null, bool validarFichaEntity = true, bool validarFechaBaja = false)
        {
            string resultado = string.Empty;

            // Validar certificado
            if (certificadoDigitalType == null || string.IsNullOrEmpty(certificadoDigitalType.Serial))
            {
                resultado = "Es obligatorio que seleccione un certificado digital con un serial válido";
            }

            // When validarFichaEntity is true, trabajadorType must not be null; the empty-Fichas
            // message is overwritten by the next check whenever fichaEntity is null as well.
            if (validarFichaEntity)
            {
                // Cogemos el trabajador de la base de datos y sacamos sus fichas
                if (trabajadorType.Fichas == null || trabajadorType.Fichas.Count == 0)
                {
                    resultado = string.Format("El trabajador {0} no tiene asignada una ficha", trabajadorType.ToString());
                }
            }

            if (validarFichaEntity && fichaEntity == null)
            {
                resultado = string.Format("No se ha podido encotrar la ficha del trabajador {0}", trabajadorType.ToString());
            }

            // Only the presence of FechaBaja is checked, not its value.
            if (validarFechaBaja && fichaEntity != null)
            {
                // Validar fecha de baja en caso de que sea el medio
                if (!fichaEntity.DatosContrato.FechaBaja.HasValue)
                {
                    resultado = string.Format("La fecha de baja es obligatoria del trabajador {0}", trabajadorType.ToString());
                }
            }

            return resultado;
        }

        /// <summary>
        /// Returns null for any movement other than Baja. For Baja it returns 0 when the ficha's
        /// leaving data turns the calculation off; otherwise it returns the TotalDias of the first
        /// NoDisfrutadas VariacionDiaYHora whose Anyo and Mes match FechaBaja, or 0 when there is
        /// none. Example: FechaBaja in month 6 and a NoDisfrutadas variation for that year with Mes
        /// 6 and TotalDias 2.5 gives 2.5. FechaBaja.Value is read unchecked, because Validate
        /// required it for Baja.
        /// </summary>
        private decimal? GetDiasVacacionesNoDisfrutadas(Ficha fichaEntity, TipoMovimientoAfiliacionEnum tipoMovimientoAFI)
        {
            decimal? resultado = null;

            if (tipoMovimientoAFI == TipoMovimientoAfiliacionEnum.Baja)
            {
                // Calculo de los días de vacaciones pendiente
                if (fichaEntity.DatosContrato.DatosBaja.NoCalcularVacacionesNoDisfrutadas)
                {
                    resultado = 0;
                }
                else
                {
                    var variaciones = fichaEntity.Variaciones.OfType<VariacionDiaYHora>().ToList();
                    var vacacionesNoDisfrutadas = variaciones.Where(x => x.Anyo == fichaEntity.DatosContrato.FechaBaja.Value.Year && x.Mes == fichaEntity.DatosContrato.FechaBaja.Value.Month && x.Tipo == TipoDiaYHoraEnum.NoDisfrutadas).FirstOrDefault();
                    if (vacacionesNoDisfrutadas != null)
                    {
                        resultado = vacacionesNoDisfrutadas.TotalDias;
                    }
                    else
                    {
                        resultado = 0;
                    }
                }
            }

            return resultado;
        }

        /// <summary>
        /// Fills a certificate DTO for the A30Bonificados model, with the period set to FechaBaja
        /// and bases computed SinSumasFijas. The worker's NIF comes from the Trabajador whose
        /// Fichas contain this ficha; First throws if no worker matches.
        /// </summary>
        private Ralrolio.Evolution.Laboral.Application.Dto.Certificados.CertificadoEmpresaDto CreateCertificadoEmpresaCese(Ficha fichaEntity)
        {
            var datosCertificadoEmpresa = new CertificadoEmpresaDto().WithDiasCertificado(TipoModeloCertificadoEmpresaEnum.A30Bonificados);
            datosCertificadoEmpresa.Periodo = fichaEntity.DatosContrato.FechaBaja;
            datosCertificadoEmpresa.CalculoBases = TipoCalculoBasesCertificadoEmpresaEnum.SinSumasFijas;
            datosCertificadoEmpresa.Trabajador = new TrabajadorCertificadoEmpresaDto { NIF = this.RepositoryFactory.GetAll<Trabajador>().First(x => x.Fichas.Contains(fichaEntity)).NifCif };

            return datosCertificadoEmpresa;
        }

        /// <summary>
        /// Wraps the single DTO in a list, asks ICertificadoEmpresaService to write it to a temp
        /// file named CertificadoEmpresa_ plus a ddMMyyyyhhmmss stamp and .xml, and returns that
        /// path; the caller deletes the file after sending.
        /// </summary>
        private string CreateCertificadoEmpresaXML(Ralrolio.Evolution.Laboral.Application.Dto.Certificados.CertificadoEmpresaDto datosCertificadoEmpresa)
        {
            string reportFilePath = Path.Combine(Path.GetTempPath(), "CertificadoEmpresa_" + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".xml");
            var datos = new List<CertificadoEmpresaDto>();
            datos.Add(datosCertificadoEmpresa);
            this.CertificadoEmpresaService.GenerarCertificadoEmpresaXml(datos, reportFilePath);
            return reportFilePath;
        }

        /// <summary>
        /// Asks NetContrata for the contract identifier with the ObtenerIdentificadorContrato
        /// option. An Ok answer returns IDCONTRATO. A KO answer throws an Exception whose message
        /// is the answer's DNITRABA, a newline and the error text. A null response, a missing
        /// IDCONTRATO_0001 block or any other result returns an empty string.
        /// </summary>
        private string GetIdentificadorContrato(string nifCifAsesoria, CertificadoDigitalType certificadoDigitalType, TrabajadorDto trabajadorDto, FichaDto fichaDto)
        {
            string resultado = string.Empty;
            RESPUESTA_CONTRATA respuesta = (RESPUESTA_CONTRATA)this.NetContrataService.Execute(nifCifAsesoria, certificadoDigitalType.Serial, null, null, OpcionesNetContrataEnum.ObtenerIdentificadorContrato, null, trabajadorDto, fichaDto, null, null, null);

            // Obtenemos el contrato a través del xml
            if (respuesta != null && respuesta.IDCONTRATO_0001 != null)
            {
                if (respuesta.IDCONTRATO_0001.RESULTADO == RESPUESTA_CONTRATA_RESULTADO.Ok)
                {
                    resultado = respuesta.IDCONTRATO_0001.IDCONTRATO;
                }
                else if (respuesta.IDCONTRATO_0001 != null && respuesta.IDCONTRATO_0001.RESULTADO == RESPUESTA_CONTRATA_RESULTADO.KO)
                {
                    string message = respuesta.IDCONTRATO_0001.DNITRABA + System.Environment.NewLine + respuesta.IDCONTRATO_0001.ERRORES.GetErrores();
                    throw new Exception(message);
                }
            }
            return resultado;
        }

        #endregion

        #region Servicios de prueba

        /// <summary>
        /// Método de prueba
        /// </summary>
        public void GetContratoPrueba()
        {
            // Calls GetContrato with fixed company, worker and ficha numbers, the first cached
            // certificate and a fixed asesoría NIF, then writes any returned document to
            // contrato.pdf in the temp folder, replacing an earlier copy; Error is not inspected.
            var empresaType = new EmpresaType { Codigo = "1101" };
            var trabajadorType = new TrabajadorType { Codigo = "1", Fichas = new List<FichaType> { new FichaType() { Numero = 1 } } };
            var certificadoDigitalType = this.GetCertificadosDigitales().FirstOrDefault();

            var respuesta = this.GetContrato("B00000000", empresaType, trabajadorType, certificadoDigitalType);

            if (respuesta != null && respuesta.Data != null)
            {
                string documentFilePath = Path.Combine(Path.GetTempPath(), "contrato.pdf");

                if (File.Exists(documentFilePath))
                {
                    File.Delete(documentFilePath);
                }

                File.WriteAllBytes(documentFilePath, respuesta.Data);
            }
        }

        /// <summary>
        /// Testing stub that turns the stored Resource text into a RESPUESTA_CONTRATA through
        /// GetRespuestaNetContrata, so the caller's response handling runs as it does for a live
        /// answer.
        /// </summary>
        private RESPUESTA_CONTRATA GetRespuestaRegisterContratoTrabajoTest()
        {
            string respuesta = Resource.RespuestaRegisterContrato;
            return this.NetContrataService.GetRespuestaNetContrata<RESPUESTA_CONTRATA>(respuesta);
        }

        /// <summary>
        /// Uses the Alta sample for Alta and the Baja sample for any other tipo.
        /// </summary>
        private DATOS GetRespuestaRegisterAltaBajaContratacionTrabajadorTest(TipoAltaBajaEnumType tipo)
        {
            string respuesta = tipo == TipoAltaBajaEnumType.Alta ? Resource.RespuestaRegisterAlta : Resource.RespuestaRegisterBaja;
            return this.NetContrataService.GetRespuestaNetContrata<DATOS>(respuesta);
        }

        /// <summary>
        /// There is no stored sample for this case, so the stub builds a KO OPERACION with a fixed
        /// message.
        /// </summary>
        private DATOS GetRespuestaRegisterModificacionAltaContratacionTrabajadorTest()
        {
            var result = new DATOS();
            result.OPERACION = new OPERACION();
            result.OPERACION.resultado = RESPUESTA_SISTEMARED_RESULTADO.KO;
            result.OPERACION.mensaje = "Sin ejemplo para poder realizar una prueba en modo test";
            return result;
        }

        /// <summary>
        /// Parses the stored sample for sending a leaving certificate.
        /// </summary>
        private RESPUESTA_CERTIFICA2 GetRespuestaRegisterCertificadoEmpresaCeseTest()
        {
            string respuesta = Resource.RespuestaRegisterCertificadoCese;
            return this.NetContrataService.GetRespuestaNetContrata<RESPUESTA_CERTIFICA2>(respuesta);
        }

        /// <summary>
        /// Parses the stored sample for the certificate information query.
        /// </summary>
        private RESPUESTA_CERTIFICA2 GetRespuestaInfoRegisterCertificadoEmpresaCeseTest()
        {
            string respuesta = Resource.RespuestaInfoRegisterCertificadoCese;
            return this.NetContrataService.GetRespuestaNetContrata<RESPUESTA_CERTIFICA2>(respuesta);
        }

        /// <summary>
        /// Parses the stored sample for the certificate download.
        /// </summary>
        private RESPUESTA_CERTIFICA2 GetRespuestaCertificadoEmpresaCeseTest()
        {
            string respuesta = Resource.RespuestaCertificadoCese;
            return this.NetContrataService.GetRespuestaNetContrata<RESPUESTA_CERTIFICA2>(respuesta);
        }
        #endregion

    }

}
