// Stand-in for the insurer's servers: policy documents and ID cards, made as PDFs at request time.
using System.Text;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;

namespace Stubs;

internal sealed class DocumentsService : IDocumentsService
{
    public Task<ListResponse<PolicyDocumentModel>> GetDocumentsAsync(string policyNumber) =>
        Backend.Current.Policy(policyNumber) is { } policy
            ? Reply.List(Backend.Copy(policy.Documents))
            : Reply.Fail<ListResponse<PolicyDocumentModel>>($"No policy {policyNumber}.");

    public Task<ValueResponse<byte[]>> GetDocumentPdfAsync(string policyNumber, PolicyDocumentModel document, bool isContractDoc) =>
        Backend.Current.Policy(policyNumber)?.Documents.FirstOrDefault(d => d.Id == document?.Id) is { } doc
            ? Reply.Value(Pdf(doc.Name, $"Policy {policyNumber}", isContractDoc ? "Contract document" : "Policy document"))
            : Reply.Fail<ValueResponse<byte[]>>($"No document {document?.Id} for policy {policyNumber}.");

    public Task<ValueResponse<byte[]>> GetIdCardPdfAsync(string policyNumber)
    {
        var term = Backend.Current.Policy(policyNumber)?.Terms.OrderByDescending(t => t.PolicyNumber == policyNumber).FirstOrDefault();
        if (term == null)
        {
            return Reply.Fail<ValueResponse<byte[]>>($"No ID card for policy {policyNumber}.");
        }

        var lines = new List<string> { "Insurance Identification Card", $"Policy {policyNumber}", $"Insured: {term.ContactInformation?.FirstName} {term.ContactInformation?.LastName}",
            $"Effective {term.EffectiveDate:MM/dd/yyyy} to {term.ExpirationDate:MM/dd/yyyy}" };
        lines.AddRange(term.Vehicles.Select(v => $"{v.FullName} VIN {v.VinSymbol}"));
        return Reply.Value(Pdf(lines.ToArray()));
    }

    /// <summary>A one-page PDF with one line of Helvetica text per entry.</summary>
    private static byte[] Pdf(params string[] lines)
    {
        var text = string.Join("\n", lines.Select((l, i) =>
            $"BT /F1 14 Tf 72 {720 - i * 24} Td ({new string(l.Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
