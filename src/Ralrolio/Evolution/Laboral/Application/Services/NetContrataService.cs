/*
 * Talks to the NetContrata gateway synchronously. Execute packs its arguments into a
 * PeticionNetContrata, serializes that to XML with XmlSerializer and posts it to the URL of the
 * NetContrataUrl setting. It then turns the reply back into one of three response classes, picked
 * by the reply's root element. GetOpcion chooses the registration option a contract needs, and
 * GetRespuestaNetContrata deserializes a reply when the caller already knows its type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ralrolio.Core.Infraestructure.CrossCutting.Configuration;
using Ralrolio.Evolution.Laboral.Application.Dto.Certificados;
using Ralrolio.Evolution.Laboral.Application.Dto.Contratos;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Movimientos;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.NetContrata;
using Ralrolio.Evolution.Laboral.Domain.Enums.Contratos;
using Ralrolio.Evolution.Laboral.Domain.XML.NetContrata;

namespace Ralrolio.Evolution.Laboral.Application.Services.NetContrata
{
    /// <summary>What is sent to the NetContrata gateway in one request.</summary>
    public class PeticionNetContrata
    {
        public string NifCifAsesoria { get; set; }
        public string Serial { get; set; }
        public OpcionesNetContrataEnum? Opcion { get; set; }
        /// <summary>
        /// When Execute builds the request, this holds the file's text if the given path exists,
        /// and otherwise the string exactly as it was passed.
        /// </summary>
        public string Fichero { get; set; }
        public MovimientoAfiliacionDto Movimiento { get; set; }
        public TrabajadorDto Trabajador { get; set; }
        public FichaDto Ficha { get; set; }
        public CertificadoEmpresaDto CertificadoEmpresa { get; set; }
    }

    /// <summary>Calls the NetContrata gateway at the URL of the setting NetContrataUrl.</summary>
    public class NetContrataService : INetContrataService
    {
        /// <summary>
        /// One client is shared by every call and instance, so requests reuse its connections
        /// instead of creating a client each time.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// A reply whose root element is not named like one of these three types makes First throw
        /// InvalidOperationException.
        /// </summary>
        private static readonly Type[] Respuestas = { typeof(RESPUESTA_CONTRATA), typeof(DATOS), typeof(RESPUESTA_CERTIFICA2) };

        /// <summary>
        /// Sends the request (the content of the file when one is named) and returns the answer
        /// as the response type its root element names.
        /// </summary>
        public object Execute(string nifCifAsesoria, string serial, MovimientoAfiliacionDto movimiento = null, object datosAdicionales = null, OpcionesNetContrataEnum? opcion = null, string fichero = null, TrabajadorDto trabajador = null, FichaDto ficha = null, object parametro1 = null, object parametro2 = null, CertificadoEmpresaDto certificadoEmpresa = null)
        {
            var peticion = new PeticionNetContrata
            {
                NifCifAsesoria = nifCifAsesoria,
                Serial = serial,
                Opcion = opcion,
                Fichero = fichero != null && File.Exists(fichero) ? File.ReadAllText(fichero) : fichero,
                Movimiento = movimiento,
                Trabajador = trabajador,
                Ficha = ficha,
                CertificadoEmpresa = certificadoEmpresa
            };
            var xml = new StringWriter();
            new XmlSerializer(typeof(PeticionNetContrata)).Serialize(xml, peticion);

            // The call blocks the thread until the gateway answers. The body is the serialized
            // request, sent as UTF-8 application/xml.
            var respuesta = Http.PostAsync(ConfigManager.GetValue("NetContrataUrl"), new StringContent(xml.ToString(), Encoding.UTF8, "application/xml")).GetAwaiter().GetResult();
            // A non-success status throws HttpRequestException here, before the body is read.
            respuesta.EnsureSuccessStatusCode();
            var contenido = respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            var tipo = Respuestas.First(x => x.Name == XDocument.Parse(contenido).Root.Name.LocalName);
            return new XmlSerializer(tipo).Deserialize(new StringReader(contenido));
        }

        public OpcionesNetContrataEnum GetOpcion(ContratoTrabajoDto contrato)
        {
            // Only the Indefinido modality gets the indefinite option; every other modality is
            // registered as temporary.
            return contrato.Modalidad == ModalidadContratoEnum.Indefinido ? OpcionesNetContrataEnum.RegistrarContratoIndefinido : OpcionesNetContrataEnum.RegistrarContratoTemporal;
        }

        public T GetRespuestaNetContrata<T>(string xml)
        {
            // The caller must name the type that matches the XML root; otherwise XmlSerializer
            // throws InvalidOperationException.
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }
}
