/*
 * Builds receipt text by driving the TemplateFiller given to the constructor. Create first
 * substitutes the top-level properties of the receipt info, then those of its Emv part. It then
 * removes or fills sections according to which amounts are present, approval, PIN verification and
 * EMV tags, and returns the filler's Target. Each step edits that one Target in place, so the
 * order of calls decides which markers are still there for later steps. Create also writes back
 * into the receipt info it is given.
 */
using System;
using System.Collections.Generic;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Creates a receipt based on a non verbose template.
    /// </summary>
    public class Receipt
    {
        /// <summary>
        /// Holds the template being filled; Create reads its Target and MaxRowPrintSize, and every
        /// change lands in it.
        /// </summary>
        private readonly TemplateFiller templateFiller;

        /// <summary />
        public Receipt(TemplateFiller templateFiller)
        {
            this.templateFiller = templateFiller;
        }

        /// <summary />
        public const string AgreementSection = "AgreementSection";
        /// <summary>
        /// Each constant names a field or section marker in the template that Create replaces or
        /// removes explicitly.
        /// </summary>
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
        public const string AmountSeparatorLine = "AmountSeparatorLine";
        public const string ApplicationLabel = "ApplicationLabel";
        public const string ApplicationIdentifier = "ApplicationIdentifier";
        /// <summary>
        /// These three are label texts, not field names; Create passes them to RemoveLabelField to
        /// drop the label when its amount is null.
        /// </summary>
        public const string CashbackLabel = "Cashback";
        public const string TipLabel = "Tip";
        public const string SurchargeAmountLabel = "Surcharge Amount";

        /// <summary />
        public string Create(IReceiptInfo receiptInfo)
        {
            if (receiptInfo == null)
            {
                throw new Exception("receiptInfo cannot be null.");
            }

            // Zero amounts are treated as not present so their fields get removed.
            if (IsEmptyAmount(receiptInfo.CashbackAmount))
            {
                // Nulling changes the caller's object, and a null property is what makes the later
                // null checks and the filler's property pass treat the amount as absent.
                receiptInfo.CashbackAmount = null;
            }

            if (IsEmptyAmount(receiptInfo.TipAmount))
            {
                receiptInfo.TipAmount = null;
            }

            if (IsEmptyAmount(receiptInfo.SurchargeAmount))
            {
                receiptInfo.SurchargeAmount = null;
            }

            // ReplaceFields skips properties of these types, because Create writes them itself
            // further down as readable strings (EntryMode, ReceiptType, CopyType, CurrencyCode,
            // IsApproved, PinVerified, Tags) instead of their raw ToString text.
            var doNotReplace = new List<Type>
            {
                typeof(TransactionDataEntryModeDto?),
                typeof(ReceiptCopyType),
                typeof(bool),
                typeof(bool?),
                typeof(List<TagDto>),
                typeof(CurrencyCodeDto),
                typeof(ReceiptType)
            };

            // Go through all top level properties and fill out the template
            templateFiller.ReplaceFields(receiptInfo, doNotReplace);

            // Without EMV data the application and cryptogram fields are removed; otherwise the
            // Emv object's own properties are substituted with the same exclusions, which leaves
            // its Tags list for the loop below.
            if (receiptInfo.Emv == null)
            {
                templateFiller.RemoveField(ApplicationLabel);
                templateFiller.RemoveField(ApplicationIdentifier);
                templateFiller.RemoveField(EmvSection);
                templateFiller.RemoveField(Cryptogram);
            }
            else
            {
                templateFiller.ReplaceFields(receiptInfo.Emv, doNotReplace);
            }

            // A null entry mode still yields a text, the Unknown string.
            templateFiller.ReplaceField(EntryMode, GetEntryModeString(receiptInfo.EntryMode));
            templateFiller.ReplaceField(
                ReceiptTypeField,
                GetReceiptTypeString(receiptInfo.ReceiptType));

            // The total section goes only when both cashback and tip are absent; e.g. tip 5.00
            // with cashback 0.00 keeps the section and drops just the Cashback label. Surcharge
            // plays no part in this test.
            if (receiptInfo.CashbackAmount == null && receiptInfo.TipAmount == null)
            {
                templateFiller.RemoveField(TotalSection);
            }

            if (receiptInfo.CashbackAmount == null)
            {
                templateFiller.RemoveLabelField(CashbackLabel);
            }

            if (receiptInfo.TipAmount == null)
            {
                templateFiller.RemoveLabelField(TipLabel);
            }
            
            if (receiptInfo.SurchargeAmount == null)
            {
                templateFiller.RemoveLabelField(SurchargeAmountLabel);
            }

            // Half the row width by integer division, e.g. MaxRowPrintSize 41 gives 20
            // underscores.
            templateFiller.ReplaceField(AmountSeparatorLine, BuildAmountSeparatorLine());

            // Only Usd gets a symbol; any other currency prints with none.
            templateFiller.ReplaceField(
                CurrencyCode,
                receiptInfo.CurrencyCode == CurrencyCodeDto.Usd ? "$" : string.Empty);

            // An IsApproved of null prints Declined here, yet it is not false, so the sections
            // below are kept and the PIN or signature branch runs.
            templateFiller.ReplaceField(
                IsApproved,
                receiptInfo.IsApproved == true
                    ? ReceiptStrings.Approved
                    : ReceiptStrings.Declined);

            if (receiptInfo.IsApproved == false)
            {
                templateFiller.RemoveField(SignatureSection);
                templateFiller.RemoveField(PinVerified);
                templateFiller.RemoveField(AgreementSection);
            }
            else
            {
                // A verified PIN replaces the signature line; otherwise the signature area is
                // filled and the PinVerified field removed.
                if (receiptInfo?.PinVerified == true)
                {
                    templateFiller.ReplaceField(PinVerified, ReceiptStrings.PinVerified);
                    templateFiller.RemoveField(SignatureSection);
                }
                else
                {
                    templateFiller.RemoveField(PinVerified);
                    templateFiller.ReplaceField(SignatureSection, BuildSignatureSection());
                }
            }

            // With a Tags list present, PinVerified is removed again whatever the branch above
            // did. Each tag becomes "Key: Value<br>", so two tags give two entries each ending in
            // <br>; an empty list replaces the field with an empty string rather than removing it.
            if (receiptInfo.Emv?.Tags != null)
            {
                templateFiller.RemoveField(PinVerified);
                var tagListString = string.Empty;
                foreach (var tag in receiptInfo.Emv.Tags)
                {
                    tagListString += tag.Key + ": " + tag.Value + "<br>";
                }

                templateFiller.ReplaceField(Tags, tagListString);
            }
            else
            {
                templateFiller.RemoveField(Tags);
            }

            templateFiller.ReplaceField(CopyType, GetCopyTypeString(receiptInfo.CopyType));

            // The returned text is the filler's Target itself, which still holds the filled
            // receipt after Create returns.
            return templateFiller.Target;
        }

        /// <summary />
        public static string GetEntryModeString(TransactionDataEntryModeDto? entryMode)
        {
            // Null and any value not listed map to the Unknown string.
            if (entryMode != null)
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
                    case TransactionDataEntryModeDto.ContactlessIcc:
                        return ReceiptStrings.ContactlessEMV;
                    default:
                        return ReceiptStrings.Unknown;
                }
            }
            else
            {
                return ReceiptStrings.Unknown;
            }
        }

        /// <summary />
        public static string GetCopyTypeString(ReceiptCopyType copyType)
        {
            // Merchant and any unlisted value both give the merchant copy text; only None has its
            // own string.
            switch (copyType)
            {
                case ReceiptCopyType.Merchant:
                    return ReceiptStrings.MerchantCopy;
                case ReceiptCopyType.Customer:
                    return ReceiptStrings.CustomerCopy;
                case ReceiptCopyType.None:
                    return ReceiptStrings.None;
                default:
                    return ReceiptStrings.MerchantCopy;
            }
        }

        /// <summary />
        public static string GetReceiptTypeString(ReceiptType receiptType)
        {
            // Unlisted receipt types fall back to the Sale text.
            switch (receiptType)
            {
                case ReceiptType.Sale:
                    return ReceiptStrings.Sale;
                case ReceiptType.Refund:
                    return ReceiptStrings.Refund;
                case ReceiptType.Void:
                    return ReceiptStrings.Void;
                case ReceiptType.Authorization:
                    return ReceiptStrings.Authorization;
                default:
                    return ReceiptStrings.Sale;
            }
        }

        /// <summary>
        /// Compares text, not numeric value: null, or an amount whose ToString is exactly "0.00" or
        /// "0.0", counts as empty. With a '.' separator, 0.00m gives "0.00" and is empty, while
        /// 5.00m gives "5.00" and is not; the decimal's scale decides the text.
        /// </summary>
        private static bool IsEmptyAmount(decimal? amount)
        {
            var text = amount?.ToString();
            return string.IsNullOrEmpty(text) || text == "0.00" || text == "0.0";
        }

        private string BuildSignatureSection()
        {
            // An "X" mark, a CRLF, then a full-width rule, e.g. MaxRowPrintSize 40 gives "X\r\n"
            // plus 40 underscores.
            return "X\r\n" + BuildLine(templateFiller.MaxRowPrintSize);
        }

        private string BuildAmountSeparatorLine()
        {
            return BuildLine(templateFiller.MaxRowPrintSize / 2);
        }

        private string BuildLine(int lineLenght)
        {
            // Adds one underscore per pass; a length of zero or below returns an empty string.
            var separatorLine = "";
            for (var length = lineLenght; length > 0; length--)
            {
                separatorLine += "_";
            }

            return separatorLine;
        }
    }
}
