/*
 * Decides whether an ID card is available from the term's product code and cancelled flag. On a
 * click it downloads the card PDF and opens it through FileService's static helpers. A failed
 * download shows an unexpected-error popup instead. DownloadIdCard is internal and static, so
 * other code can fetch a card without an instance.
 */
using System.Linq;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// ID cards exist for auto products that are not cancelled; a click downloads and opens the PDF.
    /// </summary>
    public class IDCardServiceImpl : IDCardService
    {
        /// <summary>
        /// Codes are compared exactly and case-sensitively. "PPA" qualifies, while "ppa" and "HO"
        /// do not.
        /// </summary>
        private static readonly string[] AutoProducts = { "PPA", "PPPA", "CV", "PKG" };
        private readonly IDocumentsService _documentsService;
        private readonly IPopUpHelper _popUpHelper;

        public IDCardServiceImpl(IDocumentsService documentsService, IPopUpHelper popUpHelper)
        {
            _documentsService = documentsService;
            _popUpHelper = popUpHelper;
        }

        /// <summary>
        /// The button follows the same rule as PolicyAllowsIDCard.
        /// </summary>
        public bool CanShowIDCardButton(PolicyModel term) => PolicyAllowsIDCard(term);

        /// <summary>
        /// A null term gives false. A null Flags counts as not cancelled.
        /// </summary>
        public bool PolicyAllowsIDCard(PolicyModel term)
            => term != null && AutoProducts.Contains(term.Product) && term.Flags?.IsCancelled != true;

        public async Task HandleIDCardClick(PolicyModel term)
        {
            // A null path means the service failed or returned no PDF.
            var path = await DownloadIdCard(_documentsService, term);
            if (path == null)
            {
                // The popup has a title but no description. OK only hides it.
                await _popUpHelper.ShowPopup(new PopUpConfigModel
                {
                    Title = AppResources.UnexpectedErrorOccured,
                    DescriptionTextType = Microsoft.Maui.TextType.Text,
                    ButtonMode = PopUpButtonMode.OneButton,
                    AcceptButtonTitle = AppResources.PageContentWordOK,
                    AcceptAction = _popUpHelper.HidePopup
                });
                return;
            }

            // "ID Card" is the title passed to the system viewer.
            await FileService.OpenPdf(path, "ID Card");
        }

        /// <summary>
        /// Saves the term's ID card PDF in the app folder; its path, or null when there is none.
        /// </summary>
        internal static async Task<string> DownloadIdCard(IDocumentsService documentsService, PolicyModel term)
        {
            // Policy "AB123" is saved as IDCard_AB123.pdf, overwritten on each download.
            var response = await documentsService.GetIdCardPdfAsync(term.PolicyNumber);
            return response?.Successful == true && response.Value != null
                ? await FileService.WritePdf($"IDCard_{term.PolicyNumber}.pdf", response.Value)
                : null;
        }
    }
}
