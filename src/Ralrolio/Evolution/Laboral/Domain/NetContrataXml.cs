/*
 * Maps the XML answers of the contract, affiliation and certificate services onto plain classes
 * for XmlSerializer, which matches each property to an element of the same name, case included.
 * Each answer part carries a RESULTADO enum read from the text OK or KO, its payload strings and,
 * on failure, an ERRORES block. The two Get methods turn the repeated error and row elements into
 * newline-joined text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ralrolio.Evolution.Laboral.Domain.XML.NetContrata
{
    public enum RESPUESTA_CONTRATA_RESULTADO
    {
        /// <summary>
        /// XmlEnum maps the text OK onto the member Ok. KO, like the members of the other two
        /// enums, is read by its own name, so any other text makes the read fail.
        /// </summary>
        [XmlEnum("OK")]
        Ok,
        KO
    }

    public enum RESPUESTA_SISTEMARED_RESULTADO
    {
        OK,
        KO
    }

    public enum RESPUESTA_CERTIFICA_RESULTADO
    {
        OK,
        KO
    }

    /// <summary>The gateway's answer to a Contrat@ request.</summary>
    public class RESPUESTA_CONTRATA
    {
        public RESPUESTA_CONTRATA_HUELLA HUELLA_0001 { get; set; }
        public RESPUESTA_CONTRATA_CONTRATO CONTRATO_0001 { get; set; }
        public RESPUESTA_CONTRATA_IDCONTRATO IDCONTRATO_0001 { get; set; }
    }

    public class RESPUESTA_CONTRATA_HUELLA
    {
        public RESPUESTA_CONTRATA_RESULTADO RESULTADO { get; set; }
        public string DOCHUELLA { get; set; }
        public RESPUESTA_CONTRATA_ERRORES ERRORES { get; set; }
    }

    public class RESPUESTA_CONTRATA_CONTRATO
    {
        public RESPUESTA_CONTRATA_RESULTADO RESULTADO { get; set; }
        public string IDCONTRATO { get; set; }
        public string FECHACOMUNICACION { get; set; }
        public string DOCHUELLA { get; set; }
        public RESPUESTA_CONTRATA_ERRORES ERRORES { get; set; }
    }

    public class RESPUESTA_CONTRATA_IDCONTRATO
    {
        public RESPUESTA_CONTRATA_RESULTADO RESULTADO { get; set; }
        public string IDCONTRATO { get; set; }
        public string DNITRABA { get; set; }
        public RESPUESTA_CONTRATA_ERRORES ERRORES { get; set; }
    }

    public class RESPUESTA_CONTRATA_ERRORES
    {
        /// <summary>
        /// With no wrapper element, each ERROR child of ERRORES adds one string. When there are
        /// none, the initializer leaves an empty list, so GetErrores returns an empty string.
        /// </summary>
        [XmlElement("ERROR")]
        public List<string> ERROR { get; set; } = new List<string>();

        /// <summary>The errors, one a line.</summary>
        public string GetErrores()
        {
            return string.Join(Environment.NewLine, this.ERROR);
        }
    }

    /// <summary>The gateway's answer to a Sistema RED affiliation movement.</summary>
    public class DATOS
    {
        public OPERACION OPERACION { get; set; }
    }

    public class OPERACION
    {
        /// <summary>
        /// These lower-case names are the element names read, since XML names are case-sensitive.
        /// The same OPERACION shape serves both DATOS and RESPUESTA_CERTIFICA2.
        /// </summary>
        public RESPUESTA_SISTEMARED_RESULTADO resultado { get; set; }
        public string mensaje { get; set; }
        public string pdf { get; set; }
        public string pdfIDC { get; set; }
    }

    /// <summary>The gateway's answer to a Certific@2 request.</summary>
    public class RESPUESTA_CERTIFICA2
    {
        public OPERACION OPERACION { get; set; }
        public RESPUESTA_CERTIFICA_DATOS_TRABAJADOR DATOS_TRABAJADOR { get; set; }
    }

    public class RESPUESTA_CERTIFICA_DATOS_TRABAJADOR
    {
        public RESPUESTA_CERTIFICA_RESULTADO RESULTADO { get; set; }
        public RESPUESTA_CERTIFICA_ERRORES ERRORES { get; set; }
        public string PDF { get; set; }
        public string DOCUMENTO1 { get; set; }
        public string DOCUMENTO2 { get; set; }

        /// <summary>
        /// TABLA is a wrapper element whose REGISTRO children become the rows. With no TABLA
        /// element the list stays null, which GetRegistrosTabla turns into an empty string.
        /// </summary>
        [XmlArrayItem("REGISTRO")]
        public List<string> TABLA { get; set; }

        /// <summary>The rows of TABLA as text, one a line.</summary>
        public string GetRegistrosTabla()
        {
            return this.TABLA == null ? string.Empty : string.Join(Environment.NewLine, this.TABLA);
        }
    }

    public class RESPUESTA_CERTIFICA_ERRORES
    {
        /// <summary>
        /// Unlike RESPUESTA_CONTRATA_ERRORES, this holds a single ERROR text rather than a list.
        /// </summary>
        public string ERROR { get; set; }
    }
}
