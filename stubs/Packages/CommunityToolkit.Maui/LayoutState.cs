// Stand-in for CommunityToolkit.Maui (not served): the page layout states of its StateContainer.
namespace CommunityToolkit.Maui.Converters
{
    public enum LayoutState
    {
        None,
        Loading,
        Saving,
        Success,
        Error,
        Empty,
        Custom
    }
}
