/*
 * Three services that turn stored labour data into what the public registers take.
 * ContratoTrabajoService copies a fiche's data into a ContratoTrabajoDto, narrows the allowed
 * modalities by contract code, sets one, and writes the list as XML. These calls go in that order,
 * since SetModalidadContrato takes the first key of the dictionary it receives.
 * CertificadoEmpresaService serializes company certificates to a file the caller names.
 * MovimientoAfiliacionService saves an affiliation movement through the repository factory and
 * returns its data for Sistema RED.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Laboral.Application.Dto.Certificados;
using Ralrolio.Evolution.Laboral.Application.Dto.Contratos;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Movimientos;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Certificados;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Contratos;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Enums.Contratos;

namespace Ralrolio.Evolution.Laboral.Application.Services.Contratos
{
    /// <summary>Builds a fiche's work contract and writes it as the XML file Contrat@ takes.</summary>
    public class ContratoTrabajoService : IContratoTrabajoService
    {
        /// <summary>
        /// Follows the chain from worker to company, fiche contract, centre and Social Security
        /// settings. Any missing link throws NullReferenceException, and a contract without
        /// FechaAlta throws InvalidOperationException on Value. Only CodigoCNO may be null.
        /// Modalidad and the basic copy fields keep their defaults.
        /// </summary>
        public ContratoTrabajoDto GetDatosContrato(Trabajador trabajador, Ficha ficha)
        {
            var empresa = trabajador.Empresa.Empresa;
            var contrato = ficha.DatosContrato;
            return new ContratoTrabajoDto
            {
                CodigoContrato = contrato.Contrato.Codigo,
                CifEmpresa = empresa.NifCif,
                NombreEmpresa = empresa.Nombre,
                DomicilioSocialEmpresa = empresa.DomicilioSocial,
                CodigoCuentaCotizacion = ficha.DatosIdentificacion.CentroTrabajo.ConfiguracionSeguridadSocial.CodigoCuentaCotizacion,
                NifTrabajador = trabajador.NifCif,
                NombreTrabajador = trabajador.NombreCompleto,
                NafTrabajador = trabajador.NAF,
                NumeroFicha = ficha.Numero,
                FechaInicio = contrato.FechaAlta.Value,
                FechaFin = contrato.FechaBaja,
                HorasSemana = contrato.HorasTrabajoSemana,
                CoeficienteTiempoParcial = contrato.CoeficienteTiempoParcial,
                CodigoCNO = ficha.DatosIdentificacion.CodigoCNO == null ? null : ficha.DatosIdentificacion.CodigoCNO.Codigo
            };
        }

        /// <summary>The modalities the contract code allows: 1xx to 3xx indefinite, the rest of fixed term.</summary>
        public Dictionary<ModalidadContratoEnum, string> GetModalidadesContrato(ContratoTrabajoDto contrato, Dictionary<ModalidadContratoEnum, string> modalidades)
        {
            // For example, code 100 or 399 gives Indefinido, and 400 or 401 gives Temporal. The
            // filter keeps at most that one entry, and none if the dictionary passed in lacks it.
            var modalidad = contrato.CodigoContrato < 400 ? ModalidadContratoEnum.Indefinido : ModalidadContratoEnum.Temporal;
            return modalidades.Where(x => x.Key == modalidad).ToDictionary(x => x.Key, x => x.Value);
        }

        public void SetModalidadContrato(int codigoContrato, ContratoTrabajoDto contrato, Dictionary<ModalidadContratoEnum, string> modalidades)
        {
            contrato.CodigoContrato = codigoContrato;
            // First throws InvalidOperationException on an empty dictionary. After
            // GetModalidadesContrato there is at most one key, so the choice is fixed. The
            // modality is not recomputed from codigoContrato.
            contrato.Modalidad = modalidades.Keys.First();
        }

        public string GenerarContratoTrabajoXml(List<ContratoTrabajoDto> contratos, string carpeta)
        {
            // The name takes the first contract's CIF and NIF plus a GUID in N format (32 hex
            // digits, no hyphens), so two files for the same pair do not clash. An empty list
            // throws ArgumentOutOfRangeException here.
            var fichero = Path.Combine(carpeta, string.Format("Contrato_{0}_{1}_{2:N}.xml", contratos[0].CifEmpresa, contratos[0].NifTrabajador, System.Guid.NewGuid()));
            // CreateText overwrites an existing file and writes UTF-8; disposing the writer
            // flushes it before the path is returned.
            using (var writer = File.CreateText(fichero))
            {
                // XmlSerializer writes every public read/write property, under an
                // ArrayOfContratoTrabajoDto root.
                new XmlSerializer(typeof(List<ContratoTrabajoDto>)).Serialize(writer, contratos);
            }

            return fichero;
        }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Certificados
{
    public class CertificadoEmpresaService : ICertificadoEmpresaService
    {
        /// <summary>Writes the company certificates as the XML file Certific@2 takes.</summary>
        public void GenerarCertificadoEmpresaXml(List<CertificadoEmpresaDto> certificados, string fichero)
        {
            // An empty list still writes a file holding an empty array element.
            using (var writer = File.CreateText(fichero))
            {
                new XmlSerializer(typeof(List<CertificadoEmpresaDto>)).Serialize(writer, certificados);
            }
        }
    }
}

namespace Ralrolio.Evolution.Laboral.Application.Services.Trabajadores
{
    public class MovimientoAfiliacionService : IMovimientoAfiliacionService
    {
        /// <summary>
        /// Set only through WithRepositoryFactory. CrearMovimientoAfiliacion dereferences it, so
        /// calling that first throws NullReferenceException.
        /// </summary>
        private IRepositoryFactory repositoryFactory;

        public void WithRepositoryFactory(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// Stores an alta, baja or data variation movement of the fiche and returns it with what
        /// Sistema RED asks: the worker's NAF and NIF, the Social Security account, the dates,
        /// the tariff group, the contract, the part-time coefficient and the unused holidays.
        /// </summary>
        public MovimientoAfiliacionDto CrearMovimientoAfiliacion(int idTrabajador, int idFicha, TipoMovimientoAfiliacionEnum tipo, System.DateTime? fechaReal = null, System.DateTime? fechaEfecto = null, string situacion = null, string observaciones = null, decimal? diasVacacionesNoDisfrutadas = null)
        {
            var trabajador = this.repositoryFactory.GetById<Trabajador>(idTrabajador);
            // Fichas must already be loaded with the worker; First throws
            // InvalidOperationException when no fiche has that Id.
            var ficha = trabajador.Fichas.First(x => x.Id == idFicha);
            var contrato = ficha.DatosContrato;
            // fechaReal replaces only the start for an Alta and only the end for a Baja. For
            // example, a Baja with fechaReal 15 March keeps the contract's start and ends on 15
            // March. Any other type stores no FechaBaja.
            var movimiento = new MovimientoAfiliacion
            {
                Ficha = ficha,
                Tipo = tipo,
                FechaAlta = tipo == TipoMovimientoAfiliacionEnum.Alta ? fechaReal ?? contrato.FechaAlta : contrato.FechaAlta,
                FechaBaja = tipo == TipoMovimientoAfiliacionEnum.Baja ? fechaReal ?? contrato.FechaBaja : null,
                DiasVacacionesNoDisfrutadas = diasVacacionesNoDisfrutadas
            };
            // Saved before the DTO is built; the movement references the fiche entity itself.
            this.repositoryFactory.SaveOrUpdate(movimiento);

            // The dates are read back from the saved movement, so the returned data matches what
            // was stored.
            return new MovimientoAfiliacionDto
            {
                Tipo = tipo,
                NAF = trabajador.NAF,
                NifTrabajador = trabajador.NifCif,
                NombreTrabajador = trabajador.NombreCompleto,
                CodigoCuentaCotizacion = ficha.DatosIdentificacion.CentroTrabajo.ConfiguracionSeguridadSocial.CodigoCuentaCotizacion,
                FechaAlta = movimiento.FechaAlta,
                FechaBaja = movimiento.FechaBaja,
                GrupoTarifa = contrato.Tarifa == null ? (int?)null : contrato.Tarifa.Codigo,
                CodigoContrato = contrato.Contrato == null ? (int?)null : contrato.Contrato.Codigo,
                CoeficienteTiempoParcial = contrato.CoeficienteTiempoParcial,
                DiasVacacionesNoDisfrutadas = diasVacacionesNoDisfrutadas
            };
        }
    }
}
