using System;
using System.Collections.Generic;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Fills a receipt template from IReceiptInfo; the field name constants are the template
    /// placeholders. Create edits the filler's Target in place, so use a fresh filler per receipt.
    /// </summary>
    public class Receipt
    {
        public const string AgreementSection = "AgreementSection";
        public const string CopyType = "CopyType";
        public const string Cryptogram = "Cryptogram";
        public const string CurrencyCode = "CurrencyCode";
        public const string EmvSection = "EmvSection";
        public const string EntryMode = "EntryMode";
        public const string IsApproved = "IsApproved";
        public const string PinVerified = "PinVerified";
        public const string SaleSection = "SaleSection";
        public const string SignatureSection = "SignatureSection";
        public const string Tags = "Tags";
        public const string TotalSection = "TotalSection";
        public const string ReceiptTypeField = "ReceiptType";

        private readonly TemplateFiller templateFiller;

        public Receipt(TemplateFiller templateFiller)
        {
            this.templateFiller = templateFiller;
        }
        /// <summary>
        /// Throws on null input. Mutates receiptInfo: a cashback or tip amount whose text is "0" is
        /// set to null.
        /// </summary>
        public string Create(IReceiptInfo receiptInfo)
        {
            if (receiptInfo == null)
            {
                throw new Exception("receiptInfo cannot be null.");
            }

            // A cashback amount or tip of 0 is treated as not supplied.
            // Change value from 0 to NULL.
            if (receiptInfo.CashbackAmount?.ToString() == "0") 
            { 
                // The clearing must happen before ReplaceFields, which removes null fields, so a
                // zero amount drops its field instead of printing 0. The TotalSection check below
                // relies on it too.
                receiptInfo.CashbackAmount = null;
            }
            if (receiptInfo.TipAmount?.ToString() == "0") 
            {
                receiptInfo.TipAmount = null; 
            }

            //List of types to NOT automatically replace because they need specific processing.
            var doNotReplaceTypes = new List<Type>
                {
                    typeof(TransactionDataEntryModeDto?),
                    typeof(ReceiptCopyType),
                    typeof(bool),
                    typeof(bool?),
                    typeof(List<TagDto>),
                    typeof(CurrencyCodeDto),
                    typeof(ReceiptType),
                };

            //Replace simple replacable fields automatically.
            templateFiller.ReplaceFields(receiptInfo, doNotReplaceTypes);

            //Replace emv fields if they exist
            if (receiptInfo.Emv == null)
            {
                //Remove emv receipt fields.
                templateFiller.RemoveField(EmvSection);
                templateFiller.RemoveField(Cryptogram);
            }
            else
            {
                //Replace emv receipt fields automatically.
                templateFiller.ReplaceFields(receiptInfo.Emv, doNotReplaceTypes);
            }
            //Set Entry Mode to a customer facing value.
            templateFiller.ReplaceField(EntryMode, GetEntryModeString(receiptInfo.EntryMode));

            //Set the receipt type to a customer facing value.
            templateFiller.ReplaceField(ReceiptTypeField, GetReceiptTypeString(receiptInfo.ReceiptType));

            //Hide total only if cashbackamount and tipamount are null.
            if (receiptInfo.CashbackAmount == null && receiptInfo.TipAmount == null)
            {
                // The total is shown only when cashback or tip is still non-null after the zero
                // amounts were cleared above.
                templateFiller.RemoveField(TotalSection);
            }

            //Set Currency Code.
            templateFiller.ReplaceField(CurrencyCode, receiptInfo.CurrencyCode == CurrencyCodeDto.Usd ? "$" : string.Empty);

            //Set approved/declined answer.
            templateFiller.ReplaceField(IsApproved, receiptInfo.IsApproved == true ? ReceiptStrings.Approved : ReceiptStrings.Declined);

            // Declined receipts lose the signature, PIN and agreement text, whatever PinVerified
            // says.
            if (receiptInfo.IsApproved == false)
            {
                //Hide EMV stuff when the transaction is declined
                //It was confusing users with all of this in a declined transaction receipt. FIT-1193
                templateFiller.RemoveField(SignatureSection);
                templateFiller.RemoveField(PinVerified);
                templateFiller.RemoveField(AgreementSection);
            }
            else
            {
                //If the transaction is approved, hide emv sections that don't apply.
                if (receiptInfo != null && receiptInfo.PinVerified == true)
                {
                    // A verified PIN replaces the signature section; otherwise the PIN line is
                    // removed and the signature section stays.
                    templateFiller.ReplaceField(PinVerified, ReceiptStrings.PinVerified);
                    templateFiller.RemoveField(SignatureSection);
                }
                else
                {
                    templateFiller.RemoveField(PinVerified);
                }
            }

            //Format EMV raw tags output.
            if (receiptInfo.Emv?.Tags != null)
            {
                //DUX-5661 hide the pin verification section if tags are displayed
                templateFiller.RemoveField(PinVerified);
                // Raw tags win over any PIN line set in the branch above. Example: tags (A, 1) and
                // (B, 2) give "A: 1<br>B: 2<br>".
                string replacement = string.Empty;
                foreach (TagDto tag in receiptInfo.Emv.Tags)
                {
                    replacement = $"{replacement}{tag.Key}: {tag.Value}<br>";
                }

                templateFiller.ReplaceField(Tags, replacement);
            }
            else
            {
                //If there are no raw EMV tags to display, just remove the section.
                templateFiller.RemoveField(Tags);
            }

            // ReceiptCopyType is excluded from the automatic pass, so its text is set here.
            templateFiller.ReplaceField(CopyType, GetCopyTypeString(receiptInfo.CopyType));

            // Target now holds the filled template.
            return templateFiller.Target;
        }

        /// <summary>
        /// Only four entry modes have text of their own; every other value, including null and
        /// contactless chip, prints Unknown.
        /// </summary>
        public static string GetEntryModeString(TransactionDataEntryModeDto? entryMode)
        {
            switch (entryMode)
            {
                case TransactionDataEntryModeDto.Swiped:
                    return ReceiptStrings.Swiped;
                case TransactionDataEntryModeDto.Keyed:
                    return ReceiptStrings.Keyed;
                case TransactionDataEntryModeDto.ContactIcc:
                    return ReceiptStrings.Chip;
                case TransactionDataEntryModeDto.ContactlessMsd:
                    return ReceiptStrings.ContactlessMsd;
                default: 
                    return ReceiptStrings.Unknown;
            }
        }

        /// <summary>
        /// Any copy type other than Customer or None prints as merchant copy.
        /// </summary>
        public static string GetCopyTypeString(ReceiptCopyType copyType)
        {
            switch (copyType)
            {
                case ReceiptCopyType.Customer:
                    return ReceiptStrings.CustomerCopy;
                case ReceiptCopyType.None:
                    return ReceiptStrings.None;
                default:
                    return ReceiptStrings.MerchantCopy;
            }
        }

        /// <summary>
        /// Refund and Void have their own text; Sale and any unlisted type print as Sale.
        /// </summary>
        public static string GetReceiptTypeString(ReceiptType receiptType)
        {
            switch (receiptType)
            {
                case ReceiptType.Sale:
                    return ReceiptStrings.Sale;
                case ReceiptType.Refund:
                    return ReceiptStrings.Refund;
                case ReceiptType.Void:
                    return ReceiptStrings.Void;
                default:
                    return ReceiptStrings.Sale;
            }
        }
    }
}
