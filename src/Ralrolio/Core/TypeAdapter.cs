using System.Collections.Generic;
using System.Linq;
using Mapster;
using Ralrolio.Core.Application.Interfaces.Mappers;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Core.Infraestructure.CrossCutting.Unity;

namespace Ralrolio.Core.Application.Interfaces.Mappers
{
    /// <summary>Maps an object to another type (entities to data contracts and DTOs).</summary>
    public interface ITypeAdapter
    {
        TTarget Adapt<TTarget>(object source);
    }
}

namespace Ralrolio.Core.Application.Dto
{
    public static class ProjectionsExtensionMethods
    {
        /// <summary>The entity projected to TProjection, by the adapter given or else the container's.</summary>
        public static TProjection ProjectedAs<TProjection>(this Entity item, ITypeAdapter adapter = null)
        {
            return (adapter ?? ContainerBootstrapper.Resolve<ITypeAdapter>()).Adapt<TProjection>(item);
        }

        public static List<TProjection> ProjectedAsCollection<TSource, TProjection>(this IEnumerable<TSource> items, ITypeAdapter adapter = null)
        {
            var typeAdapter = adapter ?? ContainerBootstrapper.Resolve<ITypeAdapter>();
            return items.Select(x => typeAdapter.Adapt<TProjection>(x)).ToList();
        }
    }
}

namespace Ralrolio.Core.Infraestructure.CrossCutting.Adapter
{
    /// <summary>ITypeAdapter through Mapster, with the mappings of the configuration it is given.</summary>
    public class MapsterTypeAdapter : ITypeAdapter
    {
        private readonly TypeAdapterConfig config;

        public MapsterTypeAdapter(TypeAdapterConfig config)
        {
            this.config = config;
        }

        public TTarget Adapt<TTarget>(object source)
        {
            return source == null ? default(TTarget) : source.Adapt<TTarget>(this.config);
        }
    }
}
