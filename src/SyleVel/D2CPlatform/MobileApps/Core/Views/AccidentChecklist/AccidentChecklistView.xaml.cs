/*
 * Accident checklist page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.AccidentChecklist;

public partial class AccidentChecklistView : ContentPage
{
    public AccidentChecklistView()
    {
        InitializeComponent();
    }
}
