// Stand-in for ABP: in memory, for the application's lifetime.
using Volo.Abp.Domain.Entities.Events;

namespace Volo.Abp.Domain.Repositories;

public interface IRepository<TEntity, TKey> where TEntity : AggregateRoot<TKey>
{
    Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);
    Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);
    Task DeleteAsync(TKey id);
    Task<IQueryable<TEntity>> GetQueryableAsync();

    async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate) => (await GetQueryableAsync()).FirstOrDefault(predicate);

    async Task<TEntity> GetAsync(TKey id) => await FirstOrDefaultAsync(e => e.Id.Equals(id)) ?? throw new EntityNotFoundException(typeof(TEntity), id);

    async Task<List<TEntity>> GetListAsync(bool includeDetails = false) => (await GetQueryableAsync()).ToList();
}

public class InMemoryStore<TEntity> : List<TEntity>;

public class InMemoryRepository<TEntity, TKey>(IServiceProvider serviceProvider) : IRepository<TEntity, TKey>, ITransientDependency
    where TEntity : AggregateRoot<TKey>
{
    readonly InMemoryStore<TEntity> _store = serviceProvider.GetRequiredService<InMemoryStore<TEntity>>();

    IEnumerable<TEntity> Entities => _store.Where(e => e is not FullAuditedAggregateRoot<TKey> { IsDeleted: true });

    public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult(Entities.AsQueryable());

    public Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
    {
        // Only CreatorId is set; ABP fills the creation time too.
        entity.TrySetGuidId();
        (entity as FullAuditedAggregateRoot<TKey>)?.CreatorId = serviceProvider.GetRequiredService<CurrentUser>().Id;
        _store.Add(entity);
        return UpdateAsync(entity);
    }

    public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
    {
        await serviceProvider.GetRequiredService<LocalEventBus>().PublishAsync(new EntityChangedEventData<TEntity>(entity));
        return entity;
    }

    public async Task DeleteAsync(TKey id)
    {
        var entity = Entities.FirstOrDefault(e => e.Id.Equals(id));
        if (entity == null) return;
        if (entity is FullAuditedAggregateRoot<TKey> audited) audited.IsDeleted = true;
        else _store.Remove(entity);
        // Deletion publishes the plain change event; ABP publishes a deleted event, itself a kind
        // of change event.
        await UpdateAsync(entity);
    }
}
