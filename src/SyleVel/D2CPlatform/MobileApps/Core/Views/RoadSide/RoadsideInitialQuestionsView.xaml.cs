/*
 * Builds the page from XAML alone, with no event handlers in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadsideInitialQuestionsView : ContentPage
{
    public RoadsideInitialQuestionsView()
    {
        InitializeComponent();
    }
}
