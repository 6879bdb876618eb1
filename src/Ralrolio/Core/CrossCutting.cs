using System;
using System.Linq;
using System.Linq.Expressions;
using Ralrolio.Core.Domain.Entities;

namespace Ralrolio.Core.Infraestructure.CrossCutting.Dependency
{
    /// <summary>Marks a service resolved anew on every call.</summary>
    public interface ITransientDependency
    {
    }

    /// <summary>Marks a service whose lifetime the host manages.</summary>
    public interface ILifetimeDependency
    {
    }
}

namespace Ralrolio.Core.Infraestructure.CrossCutting.Scope
{
    /// <summary>Marks a service that shares one database context scope per call.</summary>
    public interface IDbContextScoped
    {
    }

    /// <summary>
    /// Access to the persisted entities: the whole set of one type, one entity by Id, and saving
    /// an entity with what hangs from it.
    /// </summary>
    public interface IRepositoryFactory
    {
        IQueryable<T> GetAll<T>() where T : Entity;

        T GetById<T>(int id, params Expression<Func<T, object>>[] includes) where T : Entity;

        void SaveOrUpdate<T>(T entity) where T : Entity;
    }

    /// <summary>An application service that works on the repository factory it is handed.</summary>
    public interface IRepositoryFactoryConsumer
    {
        void WithRepositoryFactory(IRepositoryFactory repositoryFactory);
    }
}
