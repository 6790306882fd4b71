// Stand-in for the maker's shared library (not served): a service answer with a value.
namespace SyleVel.D2CPlatform.Models.BusinessEntity;

public class ValueResponse<T> : GenericResponse
{
    public T Value { get; set; }
}
