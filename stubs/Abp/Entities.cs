// Stand-in for ABP.
namespace Volo.Abp.Domain.Entities;

public abstract class AggregateRoot<TKey>
{
    public TKey Id { get; set; }

    internal void TrySetGuidId()
    {
        // Random Guids, unlike ABP's default sequential ones.
        if (Id is Guid id && id == Guid.Empty) Id = (TKey)(object)Guid.NewGuid();
    }
}

public class EntityNotFoundException(Type entityType, object id) : Exception($"{entityType.Name} {id} not found");
