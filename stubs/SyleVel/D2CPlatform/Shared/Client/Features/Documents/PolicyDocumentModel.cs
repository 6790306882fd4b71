// Stand-in for the maker's shared library (not served): a policy document.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Documents;

public class PolicyDocumentModel
{
    public string Id { get; set; }
    public string Name { get; set; }
}
