// Stand-in for the maker's shared library (not served): one term of a policy.
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class PolicyModel : IPolicy
{
    public int PolicyId { get; set; }
    public string PolicyNumber { get; set; }
    public PolicyTerm Term { get; set; }
    public string Product { get; set; }
    public string SubProduct { get; set; }
    public string SiteName { get; set; }
    public int? FirmId { get; set; }
    public Channel DistributionChannel { get; set; }
    public PolicyFlagsModel Flags { get; set; }
    public DateTime? EffectiveDate { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public DateTime? CancellationDate { get; set; }
    public BillingDetailsModel BillingDetails { get; set; }
    public AgentDetailsModel AgentDetails { get; set; }
    public ContactInformationModel ContactInformation { get; set; }
    public List<DriverModel> Drivers { get; set; } = new();
    public List<VehicleModel> Vehicles { get; set; } = new();
    public List<DiscountModel> Discounts { get; set; } = new();
    public List<AncillaryProductModel> AncillaryProducts { get; set; } = new();

    /// <summary>The policy number without its term suffix: "PA-1000001-01" gives "PA-1000001".</summary>
    public string GetRootPolicyNumber()
    {
        var n = PolicyNumber ?? "";
        var i = n.LastIndexOf('-');
        return i > n.IndexOf('-') ? n[..i] : PolicyNumber;
    }

    public PolicyModel AsPolicy() => this;
}
