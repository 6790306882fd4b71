// Stand-in for the insurer's servers: one in-memory backend loaded from data/backend.json (D2C_BACKEND_DATA overrides the path).
using Newtonsoft.Json;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy.Response;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.Shared.Client.Features.Notifications;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

namespace Stubs;

public sealed class Backend
{
    private static readonly object LoadGate = new();
    private static Backend _current;

    private Backend(BackendData data) => Data = data;

    /// <summary>The backend, loaded from the data file on first use.</summary>
    public static Backend Current
    {
        get
        {
            lock (LoadGate)
            {
                return _current ??= new Backend(JsonConvert.DeserializeObject<BackendData>(File.ReadAllText(DataPath)));
            }
        }
    }

    private static string DataPath => Environment.GetEnvironmentVariable("D2C_BACKEND_DATA") is { Length: > 0 } path
        ? path
        : Path.Combine(Path.GetDirectoryName(typeof(Backend).Assembly.Location)!, "data", "backend.json");

    /// <summary>Forgets every change; the next Current reloads the data file.</summary>
    public static void Reset()
    {
        lock (LoadGate)
        {
            _current = null;
        }
    }

    /// <summary>Everything the servers know; tests arrange states by changing it. Lock it while changing it from several threads.</summary>
    public BackendData Data { get; }

    public DeviceData Device => Data.Device;

    public UserData User(string userName) => Data.Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

    /// <summary>The policy with this number, with or without a term suffix.</summary>
    public PolicyData Policy(string policyNumber)
    {
        var root = new PolicyModel { PolicyNumber = policyNumber }.GetRootPolicyNumber();
        return Data.Policies.FirstOrDefault(p => p.PolicyNumber == root);
    }

    public PolicyData PolicyOfTerm(int policyId) => Data.Policies.FirstOrDefault(p => p.Terms.Any(t => t.PolicyId == policyId));

    public PolicyModel Term(int policyId) => Data.Policies.SelectMany(p => p.Terms).FirstOrDefault(t => t.PolicyId == policyId);

    internal static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
}

public class BackendData
{
    public List<UserData> Users { get; set; } = new();
    public List<PolicyData> Policies { get; set; } = new();
    public List<StoreModel> Stores { get; set; } = new();
    public DeviceData Device { get; set; } = new();
    public AppStatusData AppStatus { get; set; } = new();
    public RoadsideData Roadside { get; set; } = new();
    public int NextConfirmationNumber { get; set; }
}

public class UserData
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>Root policy numbers; the first is the default policy.</summary>
    public List<string> PolicyNumbers { get; set; } = new();
    public string SelfServiceBridgeUrl { get; set; }
    public List<NotificationItemModel> Notifications { get; set; } = new();
}

/// <summary>One policy under its root number: its terms and what the servers hold for it.</summary>
public class PolicyData
{
    public string PolicyNumber { get; set; }
    /// <summary>The billing method code used when not on autopay.</summary>
    public string ManualPaymentMethod { get; set; }
    public List<PolicyModel> Terms { get; set; } = new();
    public ReinstatementDetailsModel ReinstatementDetails { get; set; }
    public List<HistoricPaymentModel> PaymentHistory { get; set; } = new();
    public List<ScheduledInstallmentModel> PaymentSchedule { get; set; } = new();
    public List<PaymentMethodModel> PaymentMethods { get; set; } = new();
    public List<PolicyDocumentModel> Documents { get; set; } = new();
    public CoveragesModel Coverages { get; set; }
    public ESignatureStatusModel ESignatureStatus { get; set; }
    public RequoteURLResponse Requote { get; set; }
    public string RoadsideUrl { get; set; }
}

public class DeviceData
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public bool CanDial { get; set; }
    public bool LocationOn { get; set; } = true;
    public bool Online { get; set; } = true;
    public bool FingerprintAvailable { get; set; }
    public bool FingerprintAccepts { get; set; }
    public List<PlaceData> Places { get; set; } = new();
}

public class PlaceData
{
    public string Name { get; set; }
    public string Address { get; set; }
    public string Phone { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

public class AppStatusData
{
    public bool Down { get; set; }
    public string MinimumVersion { get; set; }
    public string LatestVersion { get; set; }
}

public class RoadsideData
{
    public int EtaMinutes { get; set; }
    public bool Unavailable { get; set; }
    public int NextCallId { get; set; }
    public List<RoadsideRequestData> Requests { get; set; } = new();
}

public class RoadsideRequestData
{
    public string CallIDX { get; set; }
    public DateTime RequestedAt { get; set; }
    public NsdCustomerServiceRequest Request { get; set; }
}
