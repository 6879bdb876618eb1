/*
 * Helps maintain workers and their fiches through the repository factory, which
 * WithRepositoryFactory must set before any method that queries or saves. It numbers new workers
 * and lists the calculation conditions a new fiche starts with. It also builds a fiche's
 * description text, clears the temporary-contract conditions of fiches with no end date, and
 * stores the contract number the gateway returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;
using Ralrolio.Evolution.Laboral.Application.Services.Interfaces.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;

namespace Ralrolio.Evolution.Laboral.Application.Services.Trabajadores
{
    public class TrabajadorService : ITrabajadorService
    {
        /// <summary>
        /// These are compared as text, so a code stored as "3" instead of "03" is not treated as
        /// temporary.
        /// </summary>
        private static readonly string[] CondicionesContratoTemporal = { "03", "04", "05" };

        private IRepositoryFactory repositoryFactory;

        public void WithRepositoryFactory(IRepositoryFactory repositoryFactory)
        {
            this.repositoryFactory = repositoryFactory;
        }

        /// <summary>The company's highest worker code plus one.</summary>
        public string GetNextCodigoTrabajador(int empresaId)
        {
            int codigo;
            // The company's workers are loaded first so the parsing runs in memory. A non-numeric
            // code counts as 0, and no workers at all gives 0, so the first code is "1". Codes
            // "7", "12" and "A3" give 12, and the result is "13".
            var ultimo = this.repositoryFactory.GetAll<Trabajador>().Where(x => x.EmpresaId == empresaId).ToList()
                .Select(x => int.TryParse(x.CodigoTrabajador, out codigo) ? codigo : 0).DefaultIfEmpty(0).Max();
            return (ultimo + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Every calculation condition of the store, none of them applied yet.</summary>
        public IList<CondicionCalculoTrabajador> GetCondicionesCalculoTrabajador()
        {
            // Sorted by code as text, so "10" comes before "9".
            return this.repositoryFactory.GetAll<CondicionCalculo>().OrderBy(x => x.Codigo).Select(x => new CondicionCalculoTrabajador { CondicionCalculo = x }).ToList();
        }

        public void ActualizarDescripcionFicha(string trabajador, string empresa, Ficha ficha)
        {
            // A null FechaBaja formats to nothing, quoted ' - ' included, so an open fiche reads
            // "empresa - trabajador - Ficha 2 (alta)" and a closed one adds " - baja". The slash
            // becomes the current culture's date separator.
            ficha.Descripcion = string.Format("{0} - {1} - Ficha {2} ({3:dd/MM/yyyy}{4:' - 'dd/MM/yyyy})", empresa, trabajador, ficha.Numero, ficha.DatosContrato.FechaAlta, ficha.DatosContrato.FechaBaja);
        }

        /// <summary>
        /// The conditions of a temporary contract (03, 04, 05) apply only while the fiche has an
        /// end date: without one they are cleared.
        /// </summary>
        public void CalculateCondicionesCalculo(Ficha ficha)
        {
            if (!ficha.DatosContrato.FechaBaja.HasValue)
            {
                foreach (var condicion in ficha.DatosParametros.IndicadoresCalculo.CondicionesCalculoTrabajador.Where(x => CondicionesContratoTemporal.Contains(x.CondicionCalculo.Codigo)))
                {
                    // Null rather than false leaves the condition unset. When the fiche has an end
                    // date, nothing is touched.
                    condicion.IsApplied = null;
                }
            }
        }

        public void UpdateIdentificadorContrato(int idFicha, string identificadorContrato)
        {
            // A null date fails TryParse, so this overload leaves the stored communication date as
            // it was.
            this.UpdateIdentificadorContrato(idFicha, identificadorContrato, null);
        }

        /// <summary>Stores the contract id the gateway gave (and the date it was communicated) on the fiche.</summary>
        public void UpdateIdentificadorContrato(int idFicha, string identificadorContrato, string fechaComunicacion)
        {
            DateTime fecha;
            var ficha = this.repositoryFactory.GetById<Ficha>(idFicha);
            ficha.DatosContrato.DatosContratoAfiliacion.NumeroRegistroContrato = identificadorContrato;
            // Parsed with the invariant culture. Text that does not parse keeps the previous date,
            // while the contract number above is always overwritten.
            if (DateTime.TryParse(fechaComunicacion, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
            {
                ficha.DatosContrato.DatosContratoAfiliacion.FechaComunicacionContrato = fecha;
            }

            this.repositoryFactory.SaveOrUpdate(ficha);
        }
    }
}
