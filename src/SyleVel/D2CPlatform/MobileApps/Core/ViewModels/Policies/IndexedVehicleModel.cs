/*
 * Wraps a vehicle with its index and a flag that decides whether the display Name includes the
 * index.
 */
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;

public class IndexedVehicleModel
{
    public bool IsCVPolicy { get; set; }

    public int Index { get; set; }

    public IndexedVehicleModel(bool isCVPolicy)
    {
        this.IsCVPolicy = isCVPolicy;
    }
    
    public string NameIndex => $"Vehicle #{this.Index} {this.Model.FullName}";

    /// <summary>
    /// With IsCVPolicy true, Index 2 and FullName "2020 Sedan", Name gives "Vehicle #2 2020 Sedan",
    /// the same as NameIndex; otherwise it gives FullName alone. Both properties read Model, so
    /// Model must be set first.
    /// </summary>
    public string Name
    {
        get
        {
            if (this.IsCVPolicy)
            {
                return $"Vehicle #{this.Index} {this.Model.FullName}";
            }
            else
            {
                return this.Model.FullName;
            }
        }
    }
    
    public VehicleModel Model { get; set; }
}
