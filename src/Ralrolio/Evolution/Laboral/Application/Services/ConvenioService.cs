using System.Linq;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas.Convenios;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.ConceptosSalariales;

namespace Ralrolio.Evolution.Laboral.Application.Services.Empresas
{
    /// <summary>Copies what the agreement's category states onto a worker's fiche.</summary>
    public class ConvenioService : IConvenioService
    {
        private IRepositoryFactory repositoryFactory;

        public void WithRepositoryFactory(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// The category's salary concepts become the fiche's, with their stated amounts. With
        /// sustituir the fiche's concepts are replaced; otherwise a concept the fiche already has
        /// keeps its place, and its amount unless neither soloNuevos nor conservarImportes.
        /// </summary>
        public void CopiarDatosCSCategoriaConvenio(Ficha ficha, CategoriaConvenio categoria, bool soloNuevos, bool conservarImportes, bool sustituir)
        {
            var conceptos = ficha.DatosConceptosSalariales.ConceptosSalarialesTrabajador;
            if (sustituir)
            {
                conceptos.Clear();
            }

            foreach (var concepto in categoria.ConceptosSalariales)
            {
                var existente = conceptos.FirstOrDefault(x => x.ConceptoSalarialMaestro.Codigo == concepto.Concepto.Codigo);
                if (existente == null)
                {
                    conceptos.Add(new ConceptoSalarialTrabajador { ConceptoSalarialMaestro = concepto.Concepto, ImporteInformado = concepto.Importe });
                }
                else if (!soloNuevos && !conservarImportes)
                {
                    existente.ImporteInformado = concepto.Importe;
                }
            }
        }

        /// <summary>The category's extra pays become the fiche's, as the salary concepts do.</summary>
        public void CopiarPagasExtraCategoriaDelConvenio(Ficha ficha, CategoriaConvenio categoria, bool soloNuevas, bool conservarImportes, bool sustituir)
        {
            var pagas = ficha.DatosConceptosSalariales.PagasExtraTrabajador;
            if (sustituir)
            {
                pagas.Clear();
            }

            foreach (var paga in categoria.PagasExtra)
            {
                var existente = pagas.FirstOrDefault(x => x.MesDevengo == paga.MesDevengo);
                if (existente == null)
                {
                    pagas.Add(new PagaExtraTrabajador { Descripcion = paga.Descripcion, MesDevengo = paga.MesDevengo, Importe = paga.Importe });
                }
                else if (!soloNuevas && !conservarImportes)
                {
                    existente.Importe = paga.Importe;
                }
            }
        }

        /// <summary>The seniority percentage of the fiche's category.</summary>
        public void CopiarDatosAntiguedadCategoriaConvenio(Ficha ficha)
        {
            ficha.DatosConceptosSalariales.PorcentajeAntiguedad = ficha.DatosIdentificacion.CategoriaConvenio.PorcentajeAntiguedad;
        }
    }
}
