/*
 * Builds receipts from the templates embedded in the assembly that holds Receipt, with the text
 * path through DefaultIngenicoTemplateFiller and the HTML path through HtmlTemplateFiller. Each
 * filler is built from the template text and handed to Receipt.Create with one sample sale. The
 * checks look for leftover placeholders, the totals, the approved or declined wording, the
 * signature line and an empty header.
 */
using System.Collections.Generic;
using System.IO;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using Xunit;

namespace TriPos.Tests.Shared
{
    /// <summary>Receipt building on the embedded templates (the receipt job's text and HTML paths).</summary>
    public class ReceiptTests
    {
        /// <summary>
        /// Resource names are the "TriPos.Shared.Resources." prefix plus the file name. A wrong
        /// name gives a null stream, which StreamReader rejects.
        /// </summary>
        private static string Template(string name)
        {
            using (var stream = typeof(Receipt).Assembly.GetManifestResourceStream("TriPos.Shared.Resources." + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A sale with a tip and no cashback, so the receipt must show a Tip line and no Cashback
        /// line. Only the approval flag changes between cases.
        /// </summary>
        private static ReceiptRequestDto Sale(bool approved) => new ReceiptRequestDto
        {
            AccountNumber = "************1111",
            ApprovalNumber = "000123",
            CardLogo = "Visa",
            CurrencyCode = CurrencyCodeDto.Usd,
            EntryMode = TransactionDataEntryModeDto.Swiped,
            Header = new List<string> { "STORE 1" },
            Footer = new List<string> { "THANK YOU" },
            IsApproved = approved,
            MerchantId = "M1",
            ReceiptType = ReceiptType.Sale,
            SubTotalAmount = 10.00m,
            TipAmount = 2.00m,
            TotalAmount = 12.00m,
            TransactionId = "T1"
        };

        [Theory]
        [InlineData("ReceiptSampleTemplate.txt", true)]
        [InlineData("ReceiptSampleTemplate.txt", false)]
        [InlineData("ReceiptTemplate.html", true)]
        [InlineData("ReceiptTemplate.html", false)]
        public void Create_fills_every_field_and_keeps_the_signature_line_only_when_approved(string template, bool approved)
        {
            var request = Sale(approved);
            TemplateFiller filler;
            // The text filler wraps rows at 40 characters and gets the request's property
            // attributes before Create. The HTML filler is used as built.
            if (template.EndsWith(".html"))
            {
                filler = new HtmlTemplateFiller(Template(template));
            }
            else
            {
                filler = new DefaultIngenicoTemplateFiller(Template(template)) { MaxRowPrintSize = 40 };
                filler.SetPropertyAttributes(request);
            }

            var receipt = new Receipt(filler).Create(request);

            // Any "{{" or "@{" left in the output means a placeholder was not filled.
            Assert.DoesNotContain("{{", receipt);
            Assert.DoesNotContain("@{", receipt);
            Assert.Contains("STORE 1", receipt);
            Assert.Contains("$12.00", receipt);
            Assert.Contains("Tip", receipt);
            Assert.DoesNotContain("Cashback", receipt);
            Assert.Contains(approved ? "Approved" : "Declined", receipt);
            // The signature line, an X followed by CRLF, appears exactly when the sale is
            // approved.
            Assert.Equal(approved, receipt.Contains("X\r\n"));
        }

        [Theory]
        [InlineData("ReceiptSampleTemplate.txt")]
        [InlineData("ReceiptTemplate.html")]
        public void Create_takes_an_empty_header(string template)
        {
            var request = Sale(true);
            request.Header = new List<string>();
            TemplateFiller filler = template.EndsWith(".html")
                ? (TemplateFiller)new HtmlTemplateFiller(Template(template))
                : new DefaultIngenicoTemplateFiller(Template(template)) { MaxRowPrintSize = 40 };
            filler.SetPropertyAttributes(request);

            var receipt = new Receipt(filler).Create(request);

            // An empty header list must remove the Header placeholder without dropping the footer.
            Assert.DoesNotContain("{{Header}}", receipt);
            Assert.Contains("THANK YOU", receipt);
        }
    }
}
