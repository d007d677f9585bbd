// Stand-in for ABP.
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Application.Services;

public interface IApplicationService;

public interface ICrudAppService<TGetOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput> : IApplicationService
{
    Task<TGetOutputDto> GetAsync(TKey id);
    Task<PagedResultDto<TGetOutputDto>> GetListAsync(TGetListInput input);
    Task<TGetOutputDto> CreateAsync(TCreateInput input);
    Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input);
    Task DeleteAsync(TKey id);
}

public abstract class ApplicationService : IApplicationService, ITransientDependency
{
    public IServiceProvider LazyServiceProvider { get; set; }
    protected CurrentUser CurrentUser => LazyServiceProvider.GetRequiredService<CurrentUser>();
    protected IMapper ObjectMapper => LazyServiceProvider.GetRequiredService<IMapper>();
    protected IStringLocalizer L => LazyServiceProvider.GetRequiredService<IStringLocalizerFactory>().Create(LocalizationResource);
    protected Type LocalizationResource { get; set; }
    protected Type ObjectMapperContext { get; set; }

    /// <summary>
    /// Only null skips the check here; ABP skips empty names too.
    /// </summary>
    protected Task CheckPolicyAsync(string policyName) =>
        policyName == null || CurrentUser.Permissions.Contains(policyName) ? Task.CompletedTask : throw new AbpAuthorizationException(policyName);
}

public abstract class CrudAppService<TEntity, TGetOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository)
    : ApplicationService, ICrudAppService<TGetOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    where TEntity : AggregateRoot<TKey> where TGetListInput : PagedResultRequestDto
{
    protected IRepository<TEntity, TKey> Repository { get; } = repository;
    protected virtual string GetPolicyName { get; set; }
    protected virtual string GetListPolicyName { get; set; }
    protected virtual string CreatePolicyName { get; set; }
    protected virtual string UpdatePolicyName { get; set; }
    protected virtual string DeletePolicyName { get; set; }

    public virtual async Task<TGetOutputDto> GetAsync(TKey id)
    {
        await CheckPolicyAsync(GetPolicyName);
        return await MapToGetOutputDtoAsync(await GetEntityByIdAsync(id));
    }

    public virtual async Task<PagedResultDto<TGetOutputDto>> GetListAsync(TGetListInput input)
    {
        await CheckPolicyAsync(GetListPolicyName);
        // Nothing is sorted or paged, so Items holds every filtered row; ABP sorts and pages after
        // counting.
        var entities = (await CreateFilteredQueryAsync(input)).ToList();
        return new PagedResultDto<TGetOutputDto>(entities.Count, await MapToGetListOutputDtosAsync(entities));
    }

    /// <summary>
    /// Only create runs in a unit of work, deferring its events; ABP wraps every
    /// application-service call in one.
    /// </summary>
    public virtual Task<TGetOutputDto> CreateAsync(TCreateInput input) => LazyServiceProvider.GetRequiredService<LocalEventBus>().UnitOfWorkAsync(async () =>
    {
        await CheckCreatePolicyAsync();
        var entity = await MapToEntityAsync(input);
        TryToSetTenantId(entity);
        return await MapToGetOutputDtoAsync(await Repository.InsertAsync(entity, true));
    });

    public virtual async Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input)
    {
        await CheckUpdatePolicyAsync();
        var entity = ObjectMapper.Map(input, await GetEntityByIdAsync(id));
        return await MapToGetOutputDtoAsync(await Repository.UpdateAsync(entity, true));
    }

    public virtual async Task DeleteAsync(TKey id)
    {
        await CheckPolicyAsync(DeletePolicyName);
        await DeleteByIdAsync(id);
    }

    protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => Repository.GetQueryableAsync();

    protected virtual Task<TEntity> MapToEntityAsync(TCreateInput createInput)
    {
        var entity = ObjectMapper.Map<TCreateInput, TEntity>(createInput);
        entity.TrySetGuidId();
        return Task.FromResult(entity);
    }

    protected abstract Task<TGetOutputDto> MapToGetOutputDtoAsync(TEntity entity);

    protected abstract Task<List<TGetOutputDto>> MapToGetListOutputDtosAsync(List<TEntity> entities);

    protected virtual Task<TEntity> GetEntityByIdAsync(TKey id) => Repository.GetAsync(id);

    protected virtual Task DeleteByIdAsync(TKey id) => Repository.DeleteAsync(id);

    /// <summary>
    /// Empty here; ABP sets the current tenant on multi-tenant entities.
    /// </summary>
    protected virtual void TryToSetTenantId(TEntity entity) { }

    protected virtual Task CheckCreatePolicyAsync() => CheckPolicyAsync(CreatePolicyName);

    protected virtual Task CheckUpdatePolicyAsync() => CheckPolicyAsync(UpdatePolicyName);
}
