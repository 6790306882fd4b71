// Stand-in for the insurer's servers: how their answers are shaped.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace Stubs;

internal static class Reply
{
    public static Task<ValueResponse<T>> Value<T>(T value) => Task.FromResult(new ValueResponse<T> { Successful = true, Value = value });

    public static Task<ListResponse<T>> List<T>(IEnumerable<T> items) => Task.FromResult(new ListResponse<T> { Successful = true, Items = items.ToList() });

    public static Task<GenericResponse> Done() => Task.FromResult(new GenericResponse { Successful = true });

    public static Task<T> Fail<T>(string message) where T : GenericResponse, new() => Task.FromResult(new T { Successful = false, Messages = new() { message } });
}
