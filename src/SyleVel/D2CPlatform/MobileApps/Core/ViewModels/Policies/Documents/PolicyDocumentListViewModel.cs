/*
 * Lists a policy's documents and opens one on demand. Init takes the document list from the
 * navigation data and the chosen policy term from its Policy field. The command then pushes
 * PolicyDocumentViewModel with the tapped document and that term, and that view model's Init reads
 * them back as Data and Policy. A loading state covers the push and is cleared once the push
 * completes.
 */
using System.Reactive;
using CommunityToolkit.Maui.Converters;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Documents;

public class PolicyDocumentListViewModel : PolicyBaseViewModel
{
    private IPolicy _selectedPolicyTerm;
    private ReactiveCommand<PolicyDocumentModel, Unit> _policyDocumentCommand;
    private List<PolicyDocumentModel> _documents;
    
    public PolicyDocumentListViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        this.Title = "Document List";
        // CreateFromTask ties the command to ExecutePolicyDocumentCommand; the command parameter
        // is the tapped PolicyDocumentModel.
        PolicyDocumentCommand = ReactiveCommand.CreateFromTask<PolicyDocumentModel>(ExecutePolicyDocumentCommand);
    }

    /// <summary>
    /// Private, so the view cannot bind to it; it carries the term from Init to the document page.
    /// </summary>
    private IPolicy SelectedPolicyTerm
    {
        get => this._selectedPolicyTerm;
        set
        {
            if (Equals(this._selectedPolicyTerm, value))
            {
                return;
            }

            this._selectedPolicyTerm = value;
            this.RaisePropertyChanged(nameof(SelectedPolicyTerm));
        }
    }

    [Reactive]
    public List<PolicyDocumentModel> Documents
    {
        get => this._documents;
        set
        {
            if (Equals(this._documents, value))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref this._documents, value);
            this.RaisePropertyChanged(nameof(this.Documents));
        }
    }
    public ReactiveCommand<PolicyDocumentModel, Unit> PolicyDocumentCommand
    {
        get => this._policyDocumentCommand;
        set
        {
            if (Equals(this._policyDocumentCommand, value))
            {
                return;
            }

            this._policyDocumentCommand = value;
            this.RaisePropertyChanged(nameof(PolicyDocumentCommand));
        }
    }
    
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        if(initData is not null)
        {
            // The property pattern matches only when Data is a List<PolicyDocumentModel>; any
            // other value, including null, leaves Documents as it was.
            if (initData is { Data: List<PolicyDocumentModel> })
            {
                this.Documents = (List<PolicyDocumentModel>)initData.Data;
            }

            // Policy is read separately from Data, so a list without a term still loads, and the
            // term stays as previously set.
            if (initData.Policy is IPolicy selectedPolicyTerm)
            {
                this.SelectedPolicyTerm = selectedPolicyTerm;
            }
        }
    }

    /// <summary>
    /// This NavModel sets only Data and Policy; the document page also reads Flag1 to decide
    /// IsContractDoc.
    /// </summary>
    private async Task ExecutePolicyDocumentCommand(PolicyDocumentModel document)
    {
        // Show loading indicator while waiting for downloads/pdf setup
        this.PageState = LayoutState.Loading;

        // Use NavModel-based navigation so we can pass Policy + Document info
        await this._navigationService.PushViewModel<PolicyDocumentViewModel>(new NavModel
        {
            Data = document,
            Policy = this.SelectedPolicyTerm
        });

        // Runs after the push has been awaited, clearing the loading state set before it.
        this.PageState = LayoutState.None;
    }
    
    /// <summary>
    /// Shows a one-button error popup whose accept action is HidePopup.
    /// </summary>
    private void ShowError()
    {
        this._popupHelper.ShowPopup(new PopUpConfigModel
        {
            Title = AppResources.UnexpectedErrorOccured,
            DescriptionTextType = TextType.Text,
            ButtonMode = Constants.PopUpButtonMode.OneButton,
            AcceptAction = new Action(HidePopup),
            AcceptButtonTitle = "OK",
            AllowBackgroundTapToClose = true,
        });
    }

 
}
