using System;
using System.Globalization;
using System.Net;
using System.Text;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;

namespace EvroRa.Templates
{
    /// <summary>
    /// The dependent care certification as an HTML document, filled with the claim, the provider's
    /// details, the member and the provider's printed name. The document is left open at its end,
    /// under the provider's signature heading, so the signature markup can be appended to the
    /// string.
    /// </summary>
    public class DcapAgreementTemplate
    {
        /// <summary>
        /// The agreement to write out.
        /// </summary>
        public DcapAgreementDTO Model { get; set; }

        /// <summary>
        /// The HTML of the agreement. Every value is HTML-encoded; missing values are left blank.
        /// </summary>
        public string GenerateString()
        {
            var claim = Model?.ClaimInformationDTO;
            var provider = Model?.ProviderDetailsDTO;
            var html = new StringBuilder();

            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/>");
            html.Append("<title>").Append(Encode(Strings.TitleDCAPAgreement)).Append("</title>");
            html.Append("<style>body{font-family:sans-serif;font-size:12px;margin:24px;}")
                .Append("table{border-collapse:collapse;margin-bottom:16px;}")
                .Append("td{padding:3px 12px 3px 0;vertical-align:top;}td.label{font-weight:bold;}</style>");
            html.Append("</head><body>");

            html.Append("<h1>").Append(Encode(Strings.TitleDCAPAgreement)).Append("</h1>");
            html.Append("<p>").Append(Encode(Strings.LabelAgreement)).Append("</p>");

            html.Append("<table>");
            Row(html, Strings.PayClaimClaimIdLabel, string.IsNullOrEmpty(claim?.ClaimId) ? null : DecodeClaims.DecodeClaimId(claim.ClaimId));
            Row(html, Strings.ServiceFor, claim?.ServiceForName);
            Row(html, Strings.DateOfService, claim?.DateOfService);
            Row(html, Strings.SubmittedDate, claim?.SubmitDate);
            Row(html, Strings.ClaimDetailsServiceType, claim?.ServiceTypeName);
            Row(html, Strings.TotalAmount, claim?.ClaimAmount);
            Row(html, Strings.PaidAmount, claim?.PaidAmount ?? "$0.00");
            html.Append("</table>");

            html.Append("<table>");
            Row(html, Strings.VendorProvider, Model?.ProviderName);
            Row(html, Strings.AddressTitleCaps, provider?.Address1);
            Row(html, Strings.Address2TitleCaps, provider?.Address2);
            Row(html, Strings.CityTitleCaps, provider?.City);
            Row(html, Strings.StateTitleCaps, provider?.State);
            Row(html, Strings.ZipCodeTitleCaps, provider?.Zipcode);
            Row(html, Strings.Email, provider?.Email);
            html.Append("</table>");

            html.Append("<p>").Append(Encode(Strings.DcapMemberAttestation)).Append("</p>");

            html.Append("<table>");
            Row(html, Strings.DcapAgreementMember, Model?.MemberName);
            Row(html, Strings.DcapAgreementPrintedName, Model?.ProviderPrintedName);
            Row(html, Strings.DcapAgreementSignedDate, DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
            html.Append("</table>");

            html.Append("<p><b>").Append(Encode(Strings.DcapAgreementProviderSignature)).Append("</b></p>");

            return html.ToString();
        }

        private static void Row(StringBuilder html, string label, string value)
        {
            html.Append("<tr><td class=\"label\">").Append(Encode(label)).Append("</td><td>")
                .Append(Encode(value)).Append("</td></tr>");
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);
    }
}
