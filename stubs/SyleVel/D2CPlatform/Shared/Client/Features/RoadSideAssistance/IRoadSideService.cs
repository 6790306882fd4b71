// Stand-in for the maker's shared library (not served): roadside assistance.
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.BusinessEntity.RoadsideAssistance.Request;
using SyleVel.D2CPlatform.Shared.Client.Features.Policies.Models;

namespace SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

public interface IRoadSideService
{
    Task<ValueResponse<RoadSideCustomerResponseModel>> SubmitCustomerRequest(NsdCustomerServiceRequest request);

    Task<ValueResponse<ServiceStatusModel>> GetServiceStatus(StatusRequest request);

    Task<ValueResponse<RoadsideResponse>> GetEncompassRoadsideUrl(string policyNumber);

    Task<ListResponse<RoadSideCustomerResponseModel>> GetOpenRequestsAsync();
}
