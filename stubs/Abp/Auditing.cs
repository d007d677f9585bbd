// Stand-in for ABP.
namespace Volo.Abp.Domain.Entities.Auditing;

public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>
{
    public Guid? CreatorId { get; set; }
    /// <summary>
    /// ABP also records deletion time and deleter.
    /// </summary>
    public bool IsDeleted { get; set; }
}
