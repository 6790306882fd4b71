// Stand-in for the push-notification service: remembers which named users opted in, with their tags.
using System.Collections.Concurrent;

namespace Stubs;

public class PushServiceStandIn
{
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> _optIns = new();

    public Task<bool> OptInAsync(string namedUser, string tag)
    {
        _optIns.GetOrAdd(namedUser, _ => new())[tag ?? ""] = true;
        Console.WriteLine($"[push] {namedUser} opted in ({tag})");
        return Task.FromResult(true);
    }

    public bool IsOptedIn(string namedUser) => _optIns.ContainsKey(namedUser);
}
