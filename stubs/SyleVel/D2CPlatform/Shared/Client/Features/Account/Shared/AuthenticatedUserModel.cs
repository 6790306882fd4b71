// Stand-in for the maker's shared library (not served): the signed-in user.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;

public class AuthenticatedUserModel
{
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
