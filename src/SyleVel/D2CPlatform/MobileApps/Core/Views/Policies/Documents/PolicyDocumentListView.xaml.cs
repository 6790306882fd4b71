/*
 * Policy document list page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies.Documents;

public partial class PolicyDocumentListView : ContentPage
{
    public PolicyDocumentListView()
    {
        InitializeComponent();
    }
}
