// Stand-in for the maker's shared library (not served): the requote bridge answer.
namespace SyleVel.D2CPlatform.Models.BusinessEntity.Policy.Response;

public class RequoteURLResponse
{
    public bool IsRequoteEligible { get; set; }
    public string ReQuoteRedirectURL { get; set; }
}
