// Stand-in for the SQL Server database behind the original data layer, which cannot be had here.
// An in-memory IRepositoryFactory: loaded at start from the seed data file (src/App_Data/) and
// shared by every call of the running process; nothing is written back to the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Ralrolio.Core.Domain.Entities;
using Ralrolio.Core.Infraestructure.CrossCutting.Scope;

namespace Stubs.Database
{
    public class InMemoryRepositoryFactory : IRepositoryFactory
    {
        private readonly object sync = new object();
        private readonly List<Entity> entities = new List<Entity>();
        private readonly HashSet<Entity> known = new HashSet<Entity>(ReferenceEqualityComparer.Instance);

        /// <summary>A store holding all the entities of the seed data file.</summary>
        public static InMemoryRepositoryFactory Load(string path)
        {
            var options = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.Preserve };
            options.Converters.Add(new JsonStringEnumConverter());
            var seed = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), options);
            var store = new InMemoryRepositoryFactory();
            store.Save(seed);
            return store;
        }

        public IQueryable<T> GetAll<T>() where T : Entity
        {
            lock (this.sync)
            {
                return this.entities.OfType<T>().ToList().AsQueryable();
            }
        }

        /// <summary>Everything hangs from the entity in memory, so the includes need no loading.</summary>
        public T GetById<T>(int id, params Expression<Func<T, object>>[] includes) where T : Entity
        {
            return this.GetAll<T>().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>Stores the entity and every entity reachable from it; new ones get an Id.</summary>
        public void SaveOrUpdate<T>(T entity) where T : Entity
        {
            this.Save(entity);
        }

        private void Save(object root)
        {
            lock (this.sync)
            {
                this.Walk(root, new HashSet<object>(ReferenceEqualityComparer.Instance));
            }
        }

        private void Walk(object value, HashSet<object> visited)
        {
            if (value == null || value is string || value.GetType().IsValueType || !visited.Add(value))
            {
                return;
            }

            if (value is IEnumerable items)
            {
                foreach (var item in items)
                {
                    this.Walk(item, visited);
                }

                return;
            }

            var entity = value as Entity;
            if (entity != null && this.known.Add(entity))
            {
                if (entity.Id == 0)
                {
                    entity.Id = this.entities.Where(x => x.GetType() == entity.GetType()).Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
                }

                this.entities.Add(entity);
            }

            foreach (var property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    this.Walk(property.GetValue(value), visited);
                }
            }
        }
    }
}
