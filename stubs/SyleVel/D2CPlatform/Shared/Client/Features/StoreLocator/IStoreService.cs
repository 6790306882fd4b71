// Stand-in for the maker's shared library (not served): stores.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

public interface IStoreService
{
    Task<ListResponse<StoreModel>> GetStoresAsync();
}
