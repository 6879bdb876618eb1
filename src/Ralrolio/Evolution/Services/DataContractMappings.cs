/*
 * Builds a Mapster TypeAdapterConfig that adds explicit member rules from the labour domain
 * entities to the service data contract types and to two DTOs, mostly flattening nested values and
 * filling defaults. Each call of Create returns a new config, so no state is shared between
 * callers. When a mapped member's destination type has a rule of its own in the same config (for
 * example Centro to CentroType, or FormasPago to FormasPagoType), Mapster applies that rule to the
 * nested values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mapster;
using Ralrolio.Evolution.Application.Dto.Bancos;
using Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Empresas;
using Ralrolio.Evolution.Laboral.Domain.Entities.Maestros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Parametros;
using Ralrolio.Evolution.Laboral.Domain.Entities.Trabajadores.Variaciones;
using Ralrolio.Evolution.Services.DataContract;

namespace Ralrolio.Evolution.Services.ServiceHostFactory
{
    /// <summary>
    /// How the entities are projected to the data contract types and the DTOs; members of the
    /// same name are mapped as they are.
    /// </summary>
    public static class DataContractMappings
    {
        public static TypeAdapterConfig Create()
        {
            var config = new TypeAdapterConfig();

            // The contract's centro list puts the main centro first, then the others: MainCentro A
            // with Centros [B, C] gives [A, B, C].
            config.NewConfig<EmpresaLaboral, EmpresaType>()
                .Map(d => d.Codigo, s => s.Empresa.Codigo)
                .Map(d => d.NifCif, s => s.Empresa.NifCif)
                .Map(d => d.Centros, s => new List<Centro> { s.MainCentro }.Concat(s.Centros).ToList());

            // A Social Security configuration with no RegimenLaboral is reported as the General
            // regime.
            config.NewConfig<Centro, CentroType>()
                .Map(d => d.Regimen, s => s.ConfiguracionSeguridadSocial.RegimenLaboral ?? RegimenEnum.General);

            config.NewConfig<CuentaBancoCentro, CuentaBancoType>()
                .Map(d => d.CodigoCuenta, s => s.IBAN);

            config.NewConfig<CodigoCNO, CodigoCNOType>()
                .Map(d => d.CodigoGrupo, s => s.GrupoCNO.Codigo);

            config.NewConfig<Trabajador, TrabajadorType>()
                .Map(d => d.Codigo, s => s.CodigoTrabajador)
                .Map(d => d.CodigoPais, s => s.Nacionalidad.Codigo);

            // PrecioHora is the Importe of the last hourly-price variation in the order the fiche
            // holds them. For example, variations of 10 and 12 give 12. The cast to decimal? makes
            // a fiche with no such variation give null rather than 0.
            config.NewConfig<Ficha, FichaType>()
                .Map(d => d.NoResidente, s => s.DatosIrpf.TrabajadorNoResidente)
                .Map(d => d.FormasPago, s => s.DatosParametros.FormasPago)
                .Map(d => d.PrecioHora, s => s.Variaciones.OfType<VariacionConceptoSalarialTrabajador>().Where(x => x.Clave == ClaveCalculoConceptoSalarial.CalculoDiasHoras).Select(x => (decimal?)x.Importe).LastOrDefault());

            config.NewConfig<DatosIdentificacion, DatosIdentificacionType>()
                .Map(d => d.TipoSexo, s => s.Sexo);

            // A contract with no start date is sent as DateTime.MinValue.
            config.NewConfig<DatosContrato, DatosContratoType>()
                .Map(d => d.FechaAlta, s => s.FechaAlta ?? DateTime.MinValue)
                .Map(d => d.NivelFormativo, s => s.DatosContratoAfiliacion.NivelFormativo);

            // Transferencia is the only payment form that maps to TRANSFERENCIA; every other value
            // is sent as Efectivo.
            config.NewConfig<FormasPago, FormasPagoType>()
                .Map(d => d.FormaPago, s => s.FormaDePago == FormaPagoTrabajador.Transferencia ? FormaPagoEnumType.TRANSFERENCIA : FormaPagoEnumType.Efectivo)
                .Map(d => d.CuentasTrabajador, s => s.DatosCCCPago);

            config.NewConfig<DatosCCCPago, CuentaBancoTrabajadorType>()
                .Map(d => d.CodigoCuenta, s => s.CodigoIban);

            // The DTO flattens the contract's dates and its registration number onto the fiche.
            config.NewConfig<Ficha, FichaDto>()
                .Map(d => d.FechaAlta, s => s.DatosContrato.FechaAlta)
                .Map(d => d.FechaBaja, s => s.DatosContrato.FechaBaja)
                .Map(d => d.NumeroRegistroContrato, s => s.DatosContrato.DatosContratoAfiliacion.NumeroRegistroContrato);

            // The centro's IBAN fills CodigoCuenta on the data contract (see above) and CodigoIban
            // on this DTO.
            config.NewConfig<CuentaBancoCentro, CuentaBancoDto>()
                .Map(d => d.CodigoIban, s => s.IBAN);

            return config;
        }
    }
}
