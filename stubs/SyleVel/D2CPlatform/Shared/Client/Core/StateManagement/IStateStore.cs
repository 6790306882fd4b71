// Stand-in for the maker's shared library (not served): a key/value state store.
namespace SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;

public interface IStateStore
{
    Task<T> GetAsync<T>(string key);

    Task SetAsync<T>(string key, T value);
}
