// Stand-in for the maker's shared library (not served): an add-on product with its own policy number.
namespace SyleVel.D2CPlatform.Policy.Shared;

public class AncillaryProductModel
{
    public string Product { get; set; }
    public string PolicyNumber { get; set; }
}
