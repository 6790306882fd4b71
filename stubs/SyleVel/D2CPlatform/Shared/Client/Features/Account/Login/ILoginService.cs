// Stand-in for the maker's shared library (not served): sign-in.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Account.Login;

public interface ILoginService
{
    Task<ValueResponse<AuthenticatedUserModel>> SignInAsync(string userName, string password);
}
