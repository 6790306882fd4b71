/*
 * Builds and shows a PDF for one policy document passed through navigation, and lets the user save
 * and open it. Init reads the document, the optional policy term and Flag1 as the
 * contract-document switch, then checks storage permissions through IFileService. It then asks the
 * file service for a PDF path, which the view picks up through PDF_Path. Each failure shows a
 * one-button error popup whose accept action also pops this page.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Net.Http.Json;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Documents;

public class PolicyDocumentViewModel : PolicyBaseViewModel
{
    private readonly ILoggingService _loggingService;
    private readonly IFileService _fileService;
    private PolicyDocumentModel _document;
    private IPolicy _selectedPolicyTerm;
    private bool _isContractDoc;
    private ReactiveCommand<Unit, Unit> _saveDocumentCommand;
    private string _pdfPath;
    private string _loadingText;
    
    public PolicyDocumentViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        // The page starts in Loading; the finally step in Init clears it, but returns before the
        // try leave it at Loading.
        this.PageState = LayoutState.Loading;
        this.LoadingText = "Loading...";
        this._loggingService = this.Service<ILoggingService>();
        this._fileService = this.Service<IFileService>();
        this.Title = "Policy Document";
        this.SaveDocumentCommand = ReactiveCommand.CreateFromTask(this.ExecuteSaveDocumentCommand);
    }

    private PolicyDocumentModel Document
    {
        get => this._document;
        set
        {
            if (Equals(this._document, value))
            {
                return;
            }

            this._document = value;
            this.RaisePropertyChanged(nameof(Document));
        }
    }
    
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
    
    /// <summary>
    /// Passed to both the PDF build in Init and the save command.
    /// </summary>
    private bool IsContractDoc
    {
        get => this._isContractDoc;
        set
        {
            if (this._isContractDoc == value)
            {
                return;
            }

            this._isContractDoc = value;
            this.RaisePropertyChanged(nameof(IsContractDoc));
        }
    }
    
    /// <summary>
    /// The view binds to this to display the PDF; Init sets it only after the file service returns
    /// a non-blank path.
    /// </summary>
    [Reactive]
    public string PDF_Path
    {
        get => this._pdfPath;
        set
        {
            if (string.Equals(this._pdfPath, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref this._pdfPath, value);
            this.RaisePropertyChanged(nameof(PDF_Path));
        }
    }

    [Reactive]
    public string LoadingText
    {
        get => this._loadingText;
        set
        {
            if (string.Equals(this._loadingText, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref this._loadingText, value);
            this.RaisePropertyChanged(nameof(LoadingText));
        }
    }
    
    public ReactiveCommand<Unit, Unit> SaveDocumentCommand
    {
        get => this._saveDocumentCommand;
        set
        {
            if (Equals(this._saveDocumentCommand, value))
            {
                return;
            }

            this._saveDocumentCommand = value;
            this.RaisePropertyChanged(nameof(SaveDocumentCommand));
        }
    }
    
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        if (initData is not null)
        {
            // A missing Flag1 is treated as false, meaning not a contract document.
            this.IsContractDoc = initData.Flag1 ?? false;

            // The type patterns assign Document and SelectedPolicyTerm only when the values have
            // the expected types; otherwise the earlier values are kept, and a null Document ends
            // Init just below.
            if (initData.Data is PolicyDocumentModel docModel)
            {
                this.Document = docModel;
            }

            if (initData.Policy is IPolicy selectedPolicyTerm)
            {
                this.SelectedPolicyTerm = selectedPolicyTerm;
            }
        }
        else
        {
            return;
        }

        // Without a document nothing is built and no popup is shown.
        if (this.Document == null)
        {
            return;
        }

        // Write and then read storage permission must both be Granted before a PDF file is
        // produced. If either is refused, the error popup shows, and closing it leaves the page.
        var writePermission = await this._fileService.CheckPermissions<Permissions.StorageWrite>();
        if (writePermission != PermissionStatus.Granted)
        {
            this.ShowError();
            return;
        }

        var readPermission = await this._fileService.CheckPermissions<Permissions.StorageRead>();
        if (readPermission != PermissionStatus.Granted)
        {
            this.ShowError();
            return;
        }

        try
        {
            // The file service receives the document, the contract flag and the selected term and
            // returns the path of the built PDF.
            var pdfPath = await this._fileService.SetPolicyDocPdfValue(this.Document, this.IsContractDoc,
                this.SelectedPolicyTerm);

            // A null, empty or whitespace-only path counts as failure: the error popup shows and
            // PDF_Path keeps its old value.
            if (string.IsNullOrWhiteSpace(pdfPath))
            {
                this.ShowError();
                return;
            }

            this.PDF_Path = pdfPath;
        }
        catch (Exception ex)
        {
            this.PageState = LayoutState.Error;
            Console.WriteLine(ex);
            this.ShowError();
        }
        finally
        {
            // The finally step runs on every exit from the try, including the blank-path return
            // and after the catch, so PageState ends as None in each of those cases.
            this.PageState = LayoutState.None;
        }
    }

    /// <summary>
    /// Closes the popup through the base class and then pops this page, so accepting the error
    /// popup leaves the document view. Because the method is async void, callers cannot await the
    /// navigation.
    /// </summary>
    public override async void HidePopup()
    {
        base.HidePopup();
        await this._navigationService.PopViewModel();
        return;
    }

    /// <summary>
    /// SelectedPolicyTerm is not passed here, unlike the PDF build in Init.
    /// </summary>
    private async Task ExecuteSaveDocumentCommand()
    {
        await this._fileService.SaveAndOpenPolicyDocument(this.Document, this.IsContractDoc);
    }

    private void ShowError()
    {
        // AcceptAction points to this class's HidePopup override, which also navigates back;
        // AllowBackgroundTapToClose also lets a tap outside the popup close it.
        this._popupHelper.ShowPopup(new PopUpConfigModel
        {
            Title = AppResources.UnexpectedErrorOccured,
            DescriptionTextType = TextType.Text,
            ButtonMode = Constants.PopUpButtonMode.OneButton,
            AcceptAction = new Action(this.HidePopup),
            AcceptButtonTitle = "OK",
            AllowBackgroundTapToClose = true,
        });
    }
}
