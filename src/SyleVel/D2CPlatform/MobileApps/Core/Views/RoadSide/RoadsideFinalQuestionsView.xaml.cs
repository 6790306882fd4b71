/*
 * Loads the page from its XAML and defines no handlers in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadsideFinalQuestionsView : ContentPage
{
    public RoadsideFinalQuestionsView()
    {
        InitializeComponent();
    }
}
