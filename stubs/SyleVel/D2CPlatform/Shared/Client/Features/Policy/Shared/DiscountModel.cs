// Stand-in for the maker's shared library (not served): a policy discount.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class DiscountModel
{
    public string Name { get; set; }
}
