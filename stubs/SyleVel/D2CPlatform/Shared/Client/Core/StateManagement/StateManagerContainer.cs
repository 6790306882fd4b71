// Stand-in for the maker's shared library (not served): the session and local state stores, in memory.
using System.Collections.Concurrent;

namespace SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;

public class StateManagerContainer
{
    public IStateStore Session { get; } = new MemoryStore();

    public IStateStore Local { get; } = new MemoryStore();

    private sealed class MemoryStore : IStateStore
    {
        private readonly ConcurrentDictionary<string, object> _items = new();

        public Task<T> GetAsync<T>(string key) => Task.FromResult(_items.TryGetValue(key, out var v) && v is T t ? t : default);

        public Task SetAsync<T>(string key, T value)
        {
            _items[key] = value;
            return Task.CompletedTask;
        }
    }
}
