/*
 * Master data, company, bank and certificate entities, each reachable through the repository
 * factory by its Id.
 */
using Ralrolio.Core.Domain.Entities;

namespace Ralrolio.Evolution.Domain.Entities.Maestros
{
    public class Pais : Entity
    {
        /// <summary>
        /// The country code is numeric, unlike the string codes of the other masters.
        /// </summary>
        public int Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class Provincia : Entity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class Poblacion : Entity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// A town holds its province as an object, not as a code.
        /// </summary>
        public Provincia Provincia { get; set; }
    }

    public class TipoVia : Entity
    {
        public string Codigo { get; set; }
    }

    public enum TipoDocumentoNifEnum
    {
        /// <summary>
        /// The values are explicit, so GetEnumByIntValue maps a stored 1, 2 or 3 back to the same
        /// member.
        /// </summary>
        NIF = 1,
        NIE = 2,
        CIF = 3
    }

    public class TipoDocumentoNif : Entity
    {
        public TipoDocumentoNifEnum Value { get; set; }
    }
}

namespace Ralrolio.Evolution.Domain.Entities.Empresas
{
    public class Empresa : Entity
    {
        public string Codigo { get; set; }
        public string NifCif { get; set; }
        public string Nombre { get; set; }
        public string DomicilioSocial { get; set; }

        public override string ToString()
        {
            // string.Concat treats null as empty, and Trim drops the spare space. With Codigo null
            // and Nombre X the result is "X"; with both null it is an empty string.
            return string.Concat(this.Codigo, " ", this.Nombre).Trim();
        }
    }
}

namespace Ralrolio.Evolution.Domain.Entities.Bancos
{
    public class Banco : Entity
    {
        public string Codigo { get; set; }
        public string SWIFTBIC { get; set; }
    }
}

namespace Ralrolio.Evolution.Domain.Entities.Authentication
{
    /// <summary>A digital certificate the advisory firm signs and files with.</summary>
    public class Certificado : Entity
    {
        public string Serial { get; set; }
    }
}
