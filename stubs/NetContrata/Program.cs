// Stand-in for the NetContrata gateway to the government services (Contrat@, Sistema RED and
// Certific@2), which cannot be had here. A small separate program: it receives what the back
// end's NetContrataService.Execute posts (PeticionNetContrata as XML), keeps what is registered
// while it runs, and answers in the formats the back end reads (RESPUESTA_CONTRATA, DATOS,
// RESPUESTA_CERTIFICA2) with PDFs that show the data it received, or KO with a message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Stubs.NetContrata
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var pasarela = new Pasarela();
            app.MapPost("/", async (HttpRequest request) =>
            {
                var peticion = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Root;
                return Results.Content(pasarela.Atender(peticion).ToString(), "application/xml");
            });
            app.Run();
        }
    }

    /// <summary>A registered contract, affiliation movement or company certificate.</summary>
    public class Registro
    {
        public string Referencia { get; set; }
        public string Nif { get; set; }
        public string Ficha { get; set; }
        public DateTime Fecha { get; set; }
        public List<string> Datos { get; set; }
    }

    public class Pasarela
    {
        private readonly object sync = new object();
        private readonly List<Registro> contratos = new List<Registro>();
        private readonly List<Registro> movimientos = new List<Registro>();
        private readonly List<Registro> certificados = new List<Registro>();
        private int contador;

        public XElement Atender(XElement peticion)
        {
            lock (this.sync)
            {
                var trabajador = peticion.Element("Trabajador");
                var ficha = peticion.Element("Ficha");
                var nif = (string)peticion.Element("CertificadoEmpresa")?.Element("Trabajador")?.Element("NIF");
                if (peticion.Element("Movimiento") != null)
                {
                    return this.Afiliacion(peticion.Element("Movimiento"));
                }

                switch ((string)peticion.Element("Opcion"))
                {
                    case "RegistrarContratoIndefinido":
                    case "RegistrarContratoTemporal":
                        return this.RegistrarContrato(Fichero(peticion, "ContratoTrabajoDto"));
                    case "ObtenerIdentificadorContrato":
                        return this.IdentificadorContrato((string)trabajador?.Element("NifCif"), (string)ficha?.Element("Numero"));
                    case "ObtenerContratoTrabajo":
                        return this.CopiaContrato((string)trabajador?.Element("NifCif"), (string)ficha?.Element("Numero"), (string)ficha?.Element("NumeroRegistroContrato"));
                    case "EnviarCertificado":
                        return this.EnviarCertificado(Fichero(peticion, "CertificadoEmpresaDto"));
                    case "InformacionCertificado":
                        return this.InformacionCertificado(nif);
                    default:
                        return this.DescargarCertificado(nif);
                }
            }
        }

        private static XElement Fichero(XElement peticion, string elemento)
        {
            var fichero = (string)peticion.Element("Fichero");
            return string.IsNullOrWhiteSpace(fichero) ? null : XDocument.Parse(fichero).Root.Element(elemento);
        }

        /// <summary>Every leaf of the element as "Name: value".</summary>
        private static List<string> Datos(XElement elemento)
        {
            return elemento.Descendants().Where(x => !x.HasElements && !string.IsNullOrEmpty(x.Value)).Select(x => x.Name.LocalName + ": " + x.Value).ToList();
        }

        private Registro Registrar(List<Registro> lista, string prefijo, string nif, string ficha, List<string> datos)
        {
            var registro = new Registro { Referencia = string.Format("{0}{1:yyyyMMdd}{2:D4}", prefijo, DateTime.Today, ++this.contador), Nif = nif, Ficha = ficha, Fecha = DateTime.Now, Datos = datos };
            lista.Add(registro);
            return registro;
        }

        private static string Pdf(string titulo, Registro registro)
        {
            var lineas = new List<string> { "Cod. Referencia: " + registro.Referencia, string.Format("Fecha: {0:dd/MM/yyyy HH:mm}", registro.Fecha) }.Concat(registro.Datos);
            using (var documento = new PdfDocument())
            using (var salida = new MemoryStream())
            {
                var opciones = new XPdfFontOptions(PdfFontEncoding.WinAnsi);
                var fuente = new XFont("DejaVu Sans", 9, XFontStyle.Regular, opciones);
                using (var gfx = XGraphics.FromPdfPage(documento.AddPage()))
                {
                    gfx.DrawString(titulo, new XFont("DejaVu Sans", 13, XFontStyle.Bold, opciones), XBrushes.Black, new XPoint(40, 50));
                    double y = 76;
                    foreach (var linea in lineas)
                    {
                        gfx.DrawString(linea, fuente, XBrushes.Black, new XPoint(40, y));
                        y += 14;
                    }
                }

                documento.Save(salida);
                return Convert.ToBase64String(salida.ToArray());
            }
        }

        private static XElement Contrata(string elemento, bool ok, string error, params object[] contenido)
        {
            return new XElement("RESPUESTA_CONTRATA", new XElement(elemento, new XElement("RESULTADO", ok ? "OK" : "KO"), contenido, ok ? null : new XElement("ERRORES", new XElement("ERROR", error))));
        }

        private XElement RegistrarContrato(XElement contrato)
        {
            if (contrato == null || string.IsNullOrEmpty((string)contrato.Element("NifTrabajador")))
            {
                return Contrata("CONTRATO_0001", false, "La petición no trae los datos del contrato");
            }

            var registro = this.Registrar(this.contratos, "C", (string)contrato.Element("NifTrabajador"), (string)contrato.Element("NumeroFicha"), Datos(contrato));
            return Contrata("CONTRATO_0001", true, null, new XElement("IDCONTRATO", registro.Referencia), new XElement("FECHACOMUNICACION", registro.Fecha.ToString("yyyy-MM-dd")), new XElement("DOCHUELLA", Pdf("Contrat@: contrato registrado", registro)));
        }

        private Registro BuscarContrato(string nif, string ficha, string id)
        {
            return this.contratos.LastOrDefault(x => string.IsNullOrEmpty(id) ? x.Nif == nif && x.Ficha == ficha : x.Referencia == id);
        }

        private XElement IdentificadorContrato(string nif, string ficha)
        {
            var registro = this.BuscarContrato(nif, ficha, null);
            return Contrata("IDCONTRATO_0001", registro != null, string.Format("No hay ningún contrato registrado del trabajador {0}", nif), new XElement("IDCONTRATO", registro?.Referencia), new XElement("DNITRABA", nif));
        }

        private XElement CopiaContrato(string nif, string ficha, string id)
        {
            var registro = this.BuscarContrato(nif, ficha, id);
            return Contrata("HUELLA_0001", registro != null, string.Format("No existe el contrato {0}", id ?? nif), registro == null ? null : new XElement("DOCHUELLA", Pdf("Contrat@: copia del contrato", registro)));
        }

        private XElement Afiliacion(XElement movimiento)
        {
            var operacion = new XElement("OPERACION");
            if (string.IsNullOrEmpty((string)movimiento.Element("NAF")))
            {
                operacion.Add(new XElement("resultado", "KO"), new XElement("mensaje", "La petición no trae el NAF del trabajador"));
            }
            else
            {
                var registro = this.Registrar(this.movimientos, "R", (string)movimiento.Element("NifTrabajador"), null, Datos(movimiento));
                var mensaje = string.Format("{0} registrada correctamente. Cod. Referencia: {1}", (string)movimiento.Element("Tipo"), registro.Referencia);
                operacion.Add(new XElement("resultado", "OK"), new XElement("mensaje", mensaje), new XElement("pdf", Pdf("Sistema RED: " + mensaje, registro)));
            }

            return new XElement("DATOS", operacion);
        }

        private static XElement Certifica(bool ok, string mensaje, params object[] contenido)
        {
            return new XElement("RESPUESTA_CERTIFICA2",
                new XElement("OPERACION", new XElement("resultado", ok ? "OK" : "KO"), new XElement("mensaje", mensaje)),
                new XElement("DATOS_TRABAJADOR", new XElement("RESULTADO", ok ? "OK" : "KO"), ok ? null : new XElement("ERRORES", new XElement("ERROR", mensaje)), contenido));
        }

        private XElement EnviarCertificado(XElement certificado)
        {
            var nif = (string)certificado?.Element("Trabajador")?.Element("NIF");
            if (string.IsNullOrEmpty(nif))
            {
                return Certifica(false, "El certificado no identifica al trabajador");
            }

            var registro = this.Registrar(this.certificados, "E", nif, null, Datos(certificado));
            return Certifica(true, "Certificado de empresa registrado. Cod. Referencia: " + registro.Referencia, new XElement("PDF", Pdf("Certific@2: certificado de empresa registrado", registro)));
        }

        private XElement InformacionCertificado(string nif)
        {
            var registros = this.certificados.Where(x => x.Nif == nif).ToList();
            return Certifica(registros.Count > 0, registros.Count > 0 ? "Certificados del trabajador " + nif : NoHayCertificado(nif), registros.Count == 0 ? null : new XElement("TABLA", registros.Select(x => new XElement("REGISTRO", string.Format("{0} {1:dd/MM/yyyy HH:mm} NIF {2}: {3}", x.Referencia, x.Fecha, x.Nif, string.Join(", ", x.Datos))))));
        }

        private XElement DescargarCertificado(string nif)
        {
            var registro = this.certificados.LastOrDefault(x => x.Nif == nif);
            return Certifica(registro != null, registro != null ? registro.Referencia : NoHayCertificado(nif), registro == null ? null : new XElement("PDF", Pdf("Certific@2: certificado de empresa", registro)));
        }

        private static string NoHayCertificado(string nif)
        {
            return string.Format("No existe ningún certificado de empresa del trabajador {0}", nif);
        }
    }
}
