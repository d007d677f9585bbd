// Stand-in for ABP.
namespace Volo.Abp.Modularity;

public abstract class AbpModule
{
    internal ServiceConfigurationContext Context;

    /// <summary>
    /// The only hook; ABP also runs pre, post and initialization ones.
    /// </summary>
    public virtual void ConfigureServices(ServiceConfigurationContext context) { }

    protected void Configure<TOptions>(Action<TOptions> configureOptions) where TOptions : class => Context.Services.Configure(configureOptions);
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
{
    public Type[] DependedTypes { get; } = dependedTypes;
}

public record ServiceConfigurationContext(IServiceCollection Services);
