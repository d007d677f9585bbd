// Stand-in for ABP.
using System.Reflection;

namespace Volo.Abp;

public static class AbpApplicationFactory
{
    public static IServiceProvider Create<TStartupModule>() where TStartupModule : AbpModule
    {
        var modules = new List<Type>();
        void AddModule(Type module)
        {
            if (modules.Contains(module)) return;
            foreach (var depended in module.GetCustomAttributes<DependsOnAttribute>().SelectMany(d => d.DependedTypes)) AddModule(depended);
            modules.Add(module);
        }
        AddModule(typeof(TStartupModule));
        var services = new ServiceCollection().AddLogging().AddLocalization().AddSingleton<LocalEventBus>()
            .AddSingleton<CurrentUser>().AddSingleton(typeof(InMemoryStore<>)).AddTransient(typeof(IRepository<,>), typeof(InMemoryRepository<,>));
        foreach (var type in modules.Select(m => m.Assembly).Distinct().SelectMany(a => a.GetTypes())
                     .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsAssignableTo(typeof(ITransientDependency))))
        {
            services.AddTransient(type, sp =>
            {
                var service = ActivatorUtilities.CreateInstance(sp, type);
                (service as ApplicationService)?.LazyServiceProvider = sp;
                return service;
            });
            // Every interface is registered here, where ABP by default exposes only the class and
            // interfaces named after it.
            foreach (var serviceType in type.GetInterfaces()) services.AddTransient(serviceType, sp => sp.GetRequiredService(type));
        }
        var context = new ServiceConfigurationContext(services);
        foreach (var module in modules.Select(m => (AbpModule)Activator.CreateInstance(m)))
        {
            module.Context = context;
            module.ConfigureServices(context);
        }
        var serviceProvider = services.BuildServiceProvider();
        serviceProvider.GetService<IMapper>(); // builds the mapper, validating its maps
        // Returns the built provider; ABP's factory returns an application object that needs
        // initializing.
        return serviceProvider;
    }
}
