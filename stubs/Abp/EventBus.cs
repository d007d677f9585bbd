// Stand-in for ABP.
namespace Volo.Abp.EventBus;

public class AbpEventBusModule : AbpModule;

public interface ILocalEventHandler<in TEvent>
{
    Task HandleEventAsync(TEvent eventData);
}

public class LocalEventBus(IServiceProvider serviceProvider)
{
    List<Func<Task>> _pending;

    public Task PublishAsync<TEvent>(TEvent eventData)
    {
        async Task HandleAsync()
        {
            foreach (var handler in serviceProvider.GetServices<ILocalEventHandler<TEvent>>()) await handler.HandleEventAsync(eventData);
        }
        if (_pending == null) return HandleAsync();
        _pending.Add(HandleAsync);
        return Task.CompletedTask;
    }

    // the events raised in work are handled when the outermost unit's work is done
    public async Task<T> UnitOfWorkAsync<T>(Func<Task<T>> work)
    {
        if (_pending != null) return await work();
        _pending = [];
        try
        {
            var result = await work();
            for (var i = 0; i < _pending.Count; i++) await _pending[i]();
            return result;
        }
        finally
        {
            _pending = null;
        }
    }
}
