// Stand-in for ABP.
using System.Reflection;
using Microsoft.Extensions.Options;

namespace Volo.Abp.AutoMapper;

public class AbpAutoMapperModule : AbpModule;

public class AbpAutoMapperOptions
{
    readonly List<Assembly> _assemblies = [];

    // every map is asserted valid at start
    public void AddMaps<TModule>(bool validate = false) => _assemblies.Add(typeof(TModule).Assembly);

    internal IMapper CreateMapper()
    {
        var configuration = new MapperConfiguration(c => c.AddMaps(_assemblies));
        configuration.AssertConfigurationIsValid();
        return configuration.CreateMapper();
    }
}

public static class AbpAutoMapperServiceCollectionExtensions
{
    /// <summary>
    /// TContext is ignored, so one mapper serves every context, unlike ABP.
    /// </summary>
    public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
        services.AddSingleton(sp => sp.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value.CreateMapper());
}
