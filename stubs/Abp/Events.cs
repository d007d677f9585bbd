// Stand-in for ABP.
namespace Volo.Abp.Domain.Entities.Events;

public record EntityChangedEventData<TEntity>(TEntity Entity);
