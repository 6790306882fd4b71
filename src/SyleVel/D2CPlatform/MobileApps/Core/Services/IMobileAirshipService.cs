/*
 * Contract for the push notification opt-in run for a given policy.
 */
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IMobileAirshipService
    {
        Task HandlePushNotificationOptInAsync(PolicyModel policy);
    }
}
