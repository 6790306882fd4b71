/*
 * The two message names a BaseViewModelMessage value can carry.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.FxHelpers
{
    public enum BaseViewModelMessageEnums
    {
        ShowBackButton,
        ViewModelPopped
    }
}
