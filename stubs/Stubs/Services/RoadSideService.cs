// Stand-in for the insurer's servers: roadside requests, their ETA and the Encompass roadside page.
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.BusinessEntity.RoadsideAssistance.Request;
using SyleVel.D2CPlatform.Shared.Client.Features.Policies.Models;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

namespace Stubs;

internal sealed class RoadSideService : IRoadSideService
{
    public Task<ValueResponse<RoadSideCustomerResponseModel>> SubmitCustomerRequest(NsdCustomerServiceRequest request)
    {
        var roadside = Backend.Current.Data.Roadside;
        if (roadside.Unavailable)
        {
            return Reply.Fail<ValueResponse<RoadSideCustomerResponseModel>>("Roadside dispatch is unavailable right now.");
        }

        lock (roadside)
        {
            var call = new RoadsideRequestData { CallIDX = (roadside.NextCallId++).ToString(), RequestedAt = DateTime.Now, Request = Backend.Copy(request) };
            roadside.Requests.Add(call);
            return Reply.Value(new RoadSideCustomerResponseModel { CallIDX = call.CallIDX });
        }
    }

    public Task<ValueResponse<ServiceStatusModel>> GetServiceStatus(StatusRequest request)
    {
        var roadside = Backend.Current.Data.Roadside;
        RoadsideRequestData call;
        lock (roadside)
        {
            call = roadside.Requests.FirstOrDefault(r => r.CallIDX == request?.CallIDX);
        }

        if (call == null)
        {
            return Reply.Fail<ValueResponse<ServiceStatusModel>>($"No roadside request {request?.CallIDX}.");
        }

        var minutes = Math.Max(0, (int)Math.Ceiling((Arrival(call, roadside) - DateTime.Now).TotalMinutes));
        return Reply.Value(new ServiceStatusModel { Time = $"{minutes} minutes" });
    }

    public Task<ValueResponse<RoadsideResponse>> GetEncompassRoadsideUrl(string policyNumber) =>
        Backend.Current.Policy(policyNumber)?.RoadsideUrl is { } url
            ? Reply.Value(new RoadsideResponse { ARSUrl = url })
            : Reply.Fail<ValueResponse<RoadsideResponse>>($"No roadside page for policy {policyNumber}.");

    public Task<ListResponse<RoadSideCustomerResponseModel>> GetOpenRequestsAsync()
    {
        var roadside = Backend.Current.Data.Roadside;
        lock (roadside)
        {
            return Reply.List(roadside.Requests.Where(r => Arrival(r, roadside) > DateTime.Now).Select(r => new RoadSideCustomerResponseModel { CallIDX = r.CallIDX }).ToList());
        }
    }

    private static DateTime Arrival(RoadsideRequestData call, RoadsideData roadside) => call.RequestedAt.AddMinutes(roadside.EtaMinutes);
}
