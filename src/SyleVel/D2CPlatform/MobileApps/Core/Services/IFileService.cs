using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IFileService
    {
        Task<PermissionStatus> CheckPermissions<TPermission>() where TPermission : Permissions.BasePermission, new();

        /// <summary>
        /// Writes the document's PDF to the app folder and returns its path; blank on failure.
        /// </summary>
        Task<string> SetPolicyDocPdfValue(PolicyDocumentModel document, bool isContractDoc, IPolicy policyTerm);

        Task SaveAndOpenPolicyDocument(PolicyDocumentModel document, bool isContractDoc);
    }
}
