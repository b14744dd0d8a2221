/*
 * Checks fleet line items against the product codes a card allows, and throws on the first line
 * item whose code is not permitted. AreLineItemsAllowed turns the categories read from the Visa
 * tag into a flat list of numeric ranges and tests each item's code against them.
 * CheckLineItemsRestrictionsLegacy instead blocks fixed ranges when the card's fleet service
 * indicator starts with 2. Both rely on IsWithin, which parses a code as an integer and compares
 * it to an inclusive range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public static class CheckPurchaseRestrictionsWithLineItems
    {
        public static void AreLineItemsAllowed(ITransactionFlowDto transactionData, VisaTagDF32Dto visaTagDF32Dto)
        {
            var allowedProductCodesAsArray = SupportedCodesList(GetSupportedProdcutCodesFromVisaTagDf32.SupportedPaymentSystemProductCodeCatogery(visaTagDF32Dto));
            // A null list means there is no category data, so every item passes. An empty list
            // instead rejects the first line item, because CheckIfProductCodeIsInSupportedCodes
            // returns false when there are no ranges.
            if (allowedProductCodesAsArray is null)
            {
                return;
            }
            foreach (var product in transactionData.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems)
            {
                if (!CheckIfProductCodeIsInSupportedCodes(product.ProductCode, allowedProductCodesAsArray))
                {
                    throw new TransactionFlowException($"Product Code {product.ProductCode} is not supported on this Card.");
                }
            }
        }

        public static void CheckLineItemsRestrictionsLegacy(ITransactionFlowDto transactionData)
        {
            if (!String.IsNullOrEmpty(transactionData.CardData.FleetServiceIndicator))
            {
                // Each character becomes its digit value by subtracting '0', so "21" gives [2, 1];
                // only the first digit is read.
                int[] digits = transactionData.CardData.FleetServiceIndicator.Select(c => c - '0').ToArray();

                if (digits[0] == 2)
                {
                    foreach (var lineItem in transactionData.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems)
                    {
                        // Both ranges are inclusive, so code "400" or "899" is rejected while
                        // "600" passes.
                        if (IsWithin(lineItem.ProductCode, 400, 599) || IsWithin(lineItem.ProductCode, 700, 899))
                        {
                            throw new NotSupportedException($"{lineItem.ProductCode} Product Code is not supported on this Card.");
                        }
                    }
                }
            }
        }

        public static bool CheckIfProductCodeIsInSupportedCodes(string productCode, List<(int, int)> supportedCodes)
        {
            if (supportedCodes.Count < 1)
            {
                return false;
            }

            foreach (var(code1, code2) in supportedCodes)
            {
                if (IsWithin(productCode, code1, code2))
                {
                    return true;
                }
            }
            return false;
        }

        public static List<(int, int)> SupportedCodesList(List<PaymentSystemProductCodeCatogery> SupportedCatogeryList)
        {
            if (SupportedCatogeryList is null)
            {
                return null;
            }
            var result = new List<(int, int)>();
            // Ranges from every category are appended in list order and overlaps are kept, which
            // is harmless because the check stops at the first matching range.
            foreach (var supportedCategory in SupportedCatogeryList)
                result.AddRange(PaymentSystemProductCodes.GetPaymentSystemProductCodesDictionary[supportedCategory]);
            return result;
        }

        public static bool IsWithin(string value, int minimum, int maximum)
        {
            if (!Int32.TryParse(value, out int result) && result > 999)
            {
                return false;
            }

            // Both bounds are inclusive: a pair like (500, 500) matches only 500, and (400, 599)
            // matches 400 through 599.
            return minimum == maximum ? result == minimum : result >= minimum && result <= maximum;
        }
    }
}
