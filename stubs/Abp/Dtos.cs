// Stand-in for ABP.
namespace Volo.Abp.Application.Dtos;

public class EntityDto<TKey>
{
    public TKey Id { get; set; }
}

/// <summary>
/// Has no SkipCount or MaxResultCount here, unlike ABP.
/// </summary>
public class PagedResultRequestDto;

public record PagedResultDto<T>(long TotalCount, IReadOnlyList<T> Items);
