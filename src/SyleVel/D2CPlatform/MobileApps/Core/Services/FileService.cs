/*
 * Fetches policy document PDFs through the documents service, writes them to the app data folder
 * and opens them in the system viewer. SetPolicyDocPdfValue downloads a document and records its
 * path in _paths. SaveAndOpenPolicyDocument reuses a recorded path, or downloads first when there
 * is none. The static WritePdf and OpenPdf helpers are also used by the ID card service.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Downloads policy documents as PDF files into the app's data folder and opens them.
    /// </summary>
    public class FileService : IFileService
    {
        private readonly IDocumentsService _documentsService;
        private readonly IServiceOrchestrator _serviceOrchestrator;
        /// <summary>
        /// Maps "{document.Id}/{isContractDoc}", such as "17/True", to a written file path. Only
        /// successful downloads are recorded, and entries live as long as this instance.
        /// </summary>
        private readonly Dictionary<string, string> _paths = new();

        public FileService(IDocumentsService documentsService, IServiceOrchestrator serviceOrchestrator)
        {
            _documentsService = documentsService;
            _serviceOrchestrator = serviceOrchestrator;
        }

        public async Task<PermissionStatus> CheckPermissions<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<TPermission>();
                // An already granted permission is returned without prompting. Otherwise the user
                // is asked, and their answer is returned.
                return status == PermissionStatus.Granted ? status : await Permissions.RequestAsync<TPermission>();
            }
            catch (NotImplementedException)
            {
                // No platform permission model (MAUI's NotImplementedInReferenceAssemblyException): nothing to ask.
                return PermissionStatus.Granted;
            }
        }

        public async Task<string> SetPolicyDocPdfValue(PolicyDocumentModel document, bool isContractDoc, IPolicy policyTerm)
        {
            // An explicit term wins over the default policy. If both are null, a null policy
            // number is passed on to the documents service.
            var policyNumber = (policyTerm ?? await _serviceOrchestrator.GetDefaultPolicyAsync())?.PolicyNumber;
            var response = await _documentsService.GetDocumentPdfAsync(policyNumber, document, isContractDoc);
            // string.Empty marks failure, and that is the exact value SaveAndOpenPolicyDocument
            // checks before opening.
            if (response?.Successful != true || response.Value == null)
            {
                return string.Empty;
            }

            // Policy "AB123", document 17 and the contract flag give "AB123_17_contract.pdf". The
            // contract and plain copies use different files, and a later download of the same one
            // overwrites its file.
            var path = await WritePdf($"{policyNumber}_{document.Id}{(isContractDoc ? "_contract" : "")}.pdf", response.Value);
            _paths[$"{document.Id}/{isContractDoc}"] = path;
            return path;
        }

        public async Task SaveAndOpenPolicyDocument(PolicyDocumentModel document, bool isContractDoc)
        {
            // A recorded path is opened as it is, with no new download.
            if (!_paths.TryGetValue($"{document.Id}/{isContractDoc}", out var path))
            {
                // Passing a null term makes SetPolicyDocPdfValue use the default policy.
                path = await SetPolicyDocPdfValue(document, isContractDoc, null);
            }

            if (path != string.Empty)
            {
                await OpenPdf(path, document.Name);
            }
        }

        internal static async Task<string> WritePdf(string fileName, byte[] pdf)
        {
            var path = Path.Combine(FileSystem.Current.AppDataDirectory, fileName);
            // WriteAllBytesAsync replaces any existing file with the same name.
            await File.WriteAllBytesAsync(path, pdf);
            return path;
        }

        internal static Task<bool> OpenPdf(string path, string title)
            => Launcher.Default.OpenAsync(new OpenFileRequest(title, new ReadOnlyFile(path, "application/pdf")));
    }
}
