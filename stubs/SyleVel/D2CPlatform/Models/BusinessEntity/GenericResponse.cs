// Stand-in for the maker's shared library (not served): a service answer.
namespace SyleVel.D2CPlatform.Models.BusinessEntity;

public class GenericResponse
{
    public bool Successful { get; set; }
    public List<string> Messages { get; set; } = new();
}
