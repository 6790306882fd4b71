// Stand-in for the maker's shared library (not served): a service answer with a list.
namespace SyleVel.D2CPlatform.Models.BusinessEntity;

public class ListResponse<T> : GenericResponse
{
    public List<T> Items { get; set; } = new();
}
