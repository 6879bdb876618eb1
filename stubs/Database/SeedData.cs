// Stand-in for the SQL Server database: the shape of the seed data file (src/App_Data/) that the
// in-memory store loads at start.
using System.Collections.Generic;
using Ralrolio.Evolution.Domain.Entities.Authentication;
using Ralrolio.Evolution.Domain.Entities.Bancos;
using Ralrolio.Evolution.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Irpf;

namespace Stubs.Database
{
    public class SeedData
    {
        public List<TipoVia> TiposVia { get; set; }
        public List<Provincia> Provincias { get; set; }
        public List<Poblacion> Poblaciones { get; set; }
        public List<Pais> Paises { get; set; }
        public List<GrupoCNO> GruposCNO { get; set; }
        public List<CodigoCNO> CodigosCNO { get; set; }
        public List<Contrato> Contratos { get; set; }
        public List<Banco> Bancos { get; set; }
        public List<TipoDocumentoNif> TiposDocumentoNif { get; set; }
        public List<ClavePercepcionIrpf> ClavesPercepcionIrpf { get; set; }
        public List<SubClavePercepcionIrpf> SubClavesPercepcionIrpf { get; set; }
        public List<TipoCausaBajaCendar> TiposCausaBajaCendar { get; set; }
        public List<TipoCausaBajaCertEmpresa> TiposCausaBajaCertEmpresa { get; set; }
        public List<CondicionCalculo> CondicionesCalculo { get; set; }
        public List<Certificado> Certificados { get; set; }
        public List<EmpresaLaboral> Empresas { get; set; }
        public List<Trabajador> Trabajadores { get; set; }
    }
}
