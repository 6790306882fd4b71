/*
 * Pairs a shared-policy driver model with an integer index.
 */
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;

public class IndexedDriverModel 
{
    public int Index { get; set; }

    public DriverModel Model { get; set; }
}
