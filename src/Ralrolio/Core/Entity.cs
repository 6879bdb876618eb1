namespace Ralrolio.Core.Domain.Entities
{
    /// <summary>
    /// Base of every persisted entity: the store gives a new entity its Id when it is saved.
    /// </summary>
    public abstract class Entity
    {
        public int Id { get; set; }
    }
}
