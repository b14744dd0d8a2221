/*
 * Builds the HostData request for the payment host from a pipeline IHostDataDto, combining request
 * values with lane configuration and pin pad properties. BuildHostData fills most fields in one
 * object initializer, then adds optional sections (healthcare, fleet, EBT, terminal type, address,
 * lodging, auto rental, token, DCC), each gated by a private predicate, a successful parse or a
 * null check. Blank strings for reference, transaction, approval, clerk, shift, ticket,
 * expiration, card holder and BIN values become null. KernelVersion chooses a brand-specific
 * contactless kernel version and otherwise falls back to the pin pad's general one.
 */
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.PinPads;
using TriPos.PinPads.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Common
{
    public static class HostDataHelpers
    {
        /// <summary>
        /// Requires data.Lane with Config and PinPad set, because the initializer dereferences them
        /// without checks; optional request sections are copied only after their guards pass.
        /// </summary>
        public static HostData BuildHostData(IHostDataDto data)
        {
            // DuplicateCheckDisable inverts CheckForDuplicateTransactions, TaxAmount becomes 0
            // when SalesTaxAmount is null, and Healthcare starts as an empty HealthcareDto so the
            // PopulateWith call below has an object to fill.
            var hd = new HostData
            {
                Application = data.ApplicationSection,
                LaneId = data.Lane.Config.LaneId,
                PaymentAccount = data.PaymentAccount,
                CardHolderPresentCode = data.CardHolderPresentCode,
                PaymentType = data.PaymentType,
                TransactionType = data.TransactionType,
                Credentials = data.Credentials,
                TerminalSerialNumber = data.Lane.PinPad.SerialNumber,                
                CashbackAmount = data.CashbackAmount,
                TipAmount = data.TipAmount,
                ConvenienceFeeAmount = data.ConvenienceFeeAmount,
                TotalAmount = data.TotalAmount,
                CardData = data.CardData,
                PinData = data.CardPinData,
                ReferenceNumber = string.IsNullOrWhiteSpace(data.ReferenceNumber) ? null : data.ReferenceNumber,
                TransactionId = string.IsNullOrWhiteSpace(data.TransactionId) ? null : data.TransactionId,
                ApprovalNumber = string.IsNullOrWhiteSpace(data.ApprovalNumber) ? null : data.ApprovalNumber,
                AllowPartialApprovals = data.AllowPartialApprovals,
                MarketCode = data.MarketCode,
                DuplicateCheckDisable = !data.CheckForDuplicateTransactions,
                EmvEnabled = data.Lane.Config.Transaction.IsEmvSupported,
                EmvFallback = data.EmvFallback,
                ClerkNumber = string.IsNullOrWhiteSpace(data.ClerkNumber) ? null : data.ClerkNumber,
                ShiftId = string.IsNullOrWhiteSpace(data.ShiftId) ? null : data.ShiftId,
                TaxAmount = data.SalesTaxAmount ?? 0,
                TicketNumber = string.IsNullOrWhiteSpace(data.TicketNumber) ? null : data.TicketNumber,
                TerminalEMVKernelVersion = KernelVersion(data),
                TerminalModel = data.Lane.PinPad.Model,                     
                //Set Terminal to UnAttended if specified in terminal config otherwise Attended
                TerminalEnvironmentCode = data.Lane.Config.PinPad.IsUnattended ? TerminalEnvironmentCode.LocalUnattended : TerminalEnvironmentCode.LocalAttended,
                TerminalPinCapability = new TerminalCapabilities(data.Lane.Config.Emv.TerminalCapability).CvmCapability.IsPinCapable,
                Healthcare = new HealthcareDto(),
                CommercialCardCustomerCode = data.CommercialCardCustomerCode,
                RecurringPaymentType = data.RecurringPaymentType,
                SubmissionType = data.SubmissionType,
                NetworkTransactionID = data.NetworkTransactionID,
                RequestId = data.RequestId,
                StoreCard = data.StoreCard,
                GiftProgramType = data.GiftProgramType,
                GiftCardProgram = data.GiftCardProgram,
                CurrencyCode = data.Lane.Config.Transaction.CurrencyCode,
                DebitAccountType = data.DebitAccountType,
                PinlessPosConversionIndicator = data.PinlessPosConversionIndicator,
                CurrentEnvironment = data.CurrentEnvironment,
                TerminalApplicationVersion = data.Lane.PinPad.ApplicationVersion,
                SurchargeAmount = data.CreditSurchargeAmount,
                QuickChip = data.Lane.Config.Application.QuickChip,
                InvokeManualEntry = data.InvokeManualEntry,
                EstimatedAmountIndicator =data.EstimatedAmountIndicator
            };

            // PopulateWith copies matching property values from the request's healthcare data into
            // the empty HealthcareDto; without the guard that DTO stays empty.
            if (SendHealthcareValuesToHost(data))
                hd.Healthcare.PopulateWith(data.Healthcare);

            // RequestContainsFleetParams has already confirmed Fleet and FleetEnhancedData are
            // non-null, so the direct dereferences below cannot hit a null at those two levels.
            if (SendFleetValuesToHost(data))
            {
                // A new FleetDto is built field by field instead of reusing data.Fleet, so the
                // host object and the request do not share the fleet or enhanced-data instances.
                hd.Fleet = new FleetDto
                {
                    FleetFlag = data.Fleet.FleetFlag,
                    FleetDriverNumber = data.Fleet.FleetDriverNumber,
                    FleetVehicleNumber = data.Fleet.FleetVehicleNumber,
                    FleetVehicleID = data.Fleet.FleetVehicleID,
                    FleetOdometer = data.Fleet.FleetOdometer,
                    FleetDriverLicenseNumber = data.Fleet.FleetDriverLicenseNumber,
                    FleetUserID = data.Fleet.FleetUserID,
                    FleetDepartmentNumber = data.Fleet.FleetDepartmentNumber,
                    FleetJobNumber = data.Fleet.FleetJobNumber,
                    FleetData = data.Fleet.FleetData,                    
                    FleetServiceType = data.Fleet.FleetServiceType,
                    FleetPromptCode = data.Fleet.FleetPromptCode,
                    FleetRestrictionCode = data.Fleet.FleetRestrictionCode,
                    FleetEnhancedData = new EnhancedDataDto
                    {
                        SummaryCommodityCode = data.Fleet.FleetEnhancedData.SummaryCommodityCode,
                        DiscountAmount = data.Fleet.FleetEnhancedData.DiscountAmount,
                        DestinationZIPCode = data.Fleet.FleetEnhancedData.DestinationZIPCode,
                        ShipFromZIPCode = data.Fleet.FleetEnhancedData.ShipFromZIPCode,
                        DestinationCountryCode = data.Fleet.FleetEnhancedData.DestinationCountryCode,
                        OrderDate = data.Fleet.FleetEnhancedData.OrderDate,
                        LineItemCount = data.Fleet.FleetEnhancedData.LineItemCount,
                        LineItemDetail = data.Fleet.FleetEnhancedData.LineItemDetail == null ? null : new LineItemDetailDto
                        {                            
                            FleetLineItems = data.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems?.Count > 0 ? new List<LineItemDto>() : null
                        }
                    }
                };

                // A detail with a null list keeps FleetLineItems null. An empty list is first set
                // to null and then replaced here by an empty projected list.
                if (hd.Fleet.FleetEnhancedData.LineItemDetail != null && data.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems != null)
                hd.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems = data.Fleet.FleetEnhancedData.LineItemDetail.FleetLineItems.Select(x => new LineItemDto
                {
                    ItemCommodityCode = x.ItemCommodityCode,
                    ItemDescription = x.ItemDescription,
                    ProductCode = x.ProductCode,
                    Quantity = x.Quantity,
                    UnitOfMeasure = x.UnitOfMeasure,
                    UnitCost = x.UnitCost,
                    LineItemVATAmount = x.LineItemVATAmount,
                    LineItemVATRate = x.LineItemVATRate,
                    LineItemDiscountAmount = x.LineItemDiscountAmount,
                    LineItemTotalAmount = x.LineItemTotalAmount,
                    AlternateTaxIdentifier = x.AlternateTaxIdentifier,
                    VATType = x.VATType,
                    DiscountCode = x.DiscountCode,
                    NetGrossCode = x.NetGrossCode,
                    ExtendedItemAmount = x.ExtendedItemAmount,
                    DebitCreditCode = x.DebitCreditCode,
                    ItemDiscountRate = x.ItemDiscountRate                    
                }).ToList();

                // A non-empty fleet job number overrides the CommercialCardCustomerCode set from
                // the request in the initializer.
                if (!string.IsNullOrEmpty(data.Fleet.FleetJobNumber))
                {
                    hd.CommercialCardCustomerCode = data.Fleet.FleetJobNumber;
                }
            }

            // Matches the request's EBT type to EbtTypeForExpress by its string form; when no
            // match is found, EbtTypeIndex and EbtVoucherNumber are left unset.
            if (System.Enum.TryParse(data.EbtType.ToString(), out EbtTypeForExpress ebt))
            {
                // Parsing ebt.ToString() again yields ebt itself, so the index is the underlying
                // integer of the EbtTypeForExpress member, not of the request's own EBT type.
                hd.EbtTypeIndex = (int)System.Enum.Parse(typeof(EbtTypeForExpress), ebt.ToString());
                hd.EbtVoucherNumber = data.EbtVoucherNumber;
            }

            // A configured terminal type string that names no TerminalType member leaves
            // hd.TerminalType at its default.
            if (System.Enum.TryParse(data.Lane.Config.PinPad.TerminalType, out TriPos.Shared.Common.TerminalType terminalType))
                hd.TerminalType = terminalType;
            
            if(data.Address != null)
            {
                // The address is shallow-cloned, whereas Lodging and AutoRental below are assigned
                // directly.
                hd.Address = data.Address.CloneShallow();
            }

            
            if (data.Lodging != null)
            {
                hd.Lodging = data.Lodging;
            }            
            
            if (data.AutoRental != null)
            {
                hd.AutoRental = data.AutoRental;
            }

            
            // Only TokenProvider is carried into a new TokenWithVaultId; no other token fields are
            // copied here.
            if (data.Token != null)
            {
                hd.Token = new TokenWithVaultId();
                hd.Token.TokenProvider = data.Token.TokenProvider;
            }
            

            hd.EntryMode = data.EntryMode.ParseToEnum<TransactionDataEntryModeDto>();
            
            // SubtotalAmount takes the request's OriginalAmount, while TotalAmount was set from
            // TotalAmount in the initializer.
            hd.SubtotalAmount = data.OriginalAmount;
            hd.ExpirationMonth = string.IsNullOrWhiteSpace(data.ExpirationMonth) ? null : data.ExpirationMonth;
            hd.ExpirationYear = string.IsNullOrWhiteSpace(data.ExpirationYear) ? null : data.ExpirationYear;
            // A non-blank account number is stored only after Mask(0, 4); a blank one becomes
            // null.
            hd.AccountNumber = string.IsNullOrWhiteSpace(data.AccountNumber) ? null : data.AccountNumber.Mask(0, 4);
            hd.CardHolderName = string.IsNullOrWhiteSpace(data.CardHolderName) ? null : data.CardHolderName;           
            hd.BinValue = string.IsNullOrWhiteSpace(data.BinValue) ? null : data.BinValue;
            

            // DCC fields are copied only while DCC is still requested, as decided by CheckIfDccOn.
            if (CheckIfDccOn(data))
            {
                hd.DCCRequested = data.DCCRequested;
                hd.ForeignCurrencyCode = data.ForeignCurrencyCode;
                hd.ForeignTransactionAmount = data.ForeignTransactionAmount;
                hd.ConversionRate = data.ConversionRate;
            }

            return hd;
        }

        /// <summary>
        /// For a contactless ICC entry on a PinPad, picks the kernel version for the card's logo
        /// and removes its dots, e.g. "2.1.3" becomes "213". Other entry modes, other pin pad
        /// types, unknown logos or empty brand values fall back to the pin pad's EmvKernelVersion,
        /// which is returned unchanged.
        /// </summary>
        private static string KernelVersion(IHostDataDto data)
        {
            var kernelVersion = string.Empty;
            // CardData is read only inside this branch, so non-contactless entries never touch
            // data.CardData here.
            if (data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc && data.Lane.PinPad is PinPad tapPad)
            {
                switch (data.CardData.CardLogo)
                {
                    case "Visa":
                        kernelVersion = tapPad.ContactlessEmvKernelVersionVisa;
                        break;
                    case "Mastercard":
                        kernelVersion = tapPad.ContactlessEmvKernelVersionMastercard;
                        break;
                    case "Amex":
                        kernelVersion = tapPad.ContactlessEmvKernelVersionAmex;
                        break;
                    case "Discover":
                    // Discover and Diners Club logos share a case; the account number then decides
                    // between the UnionPay and Discover kernel versions.
                    case "Diners Club":
                        kernelVersion = CardLogo.IsUnionPay(data.AccountNumber)
                            ? tapPad.ContactlessEmvKernelVersionUnionPay
                            : tapPad.ContactlessEmvKernelVersionDiscover;
                        break;
                    case "JCB":
                        kernelVersion = tapPad.ContactlessEmvKernelVersionJCB;
                        break;                    
                    case "Interac":
                        kernelVersion = tapPad.ContactlessEmvKernelVersionInterac;
                        break;
                }
            }
            // An unmatched logo leaves kernelVersion empty, which also selects the fallback.
            if (string.IsNullOrEmpty(kernelVersion))
                return data.Lane.PinPad.EmvKernelVersion;
            return kernelVersion.Replace(".", string.Empty);
        }
        /// <summary>
        /// Healthcare values go to the host only when the lane supports healthcare, the request
        /// carries a non-zero healthcare total and the card is healthcare capable; any one failing
        /// returns false.
        /// </summary>
        private static bool SendHealthcareValuesToHost(IHostDataDto data)
        {
            if (!ApplicationSupportsHealthcare(data))
                return false;

            if (RequestContainsHealthcareParams(data))
            {
                if (CardIsFsaHsa(data))
                    return true;
            }

            return false;
        }
        private static bool ApplicationSupportsHealthcare(IHostDataDto data)
        {
            return data.Lane.Config.Transaction.IsHealthcareSupported;
        }
        /// <summary>
        /// Fleet values go to the host only when the lane supports fleet, the request has both
        /// Fleet and FleetEnhancedData, and the card is fleet capable or a TransactionId is
        /// present.
        /// </summary>
        private static bool SendFleetValuesToHost(IHostDataDto data)
        {            
            if (!ApplicationSupportsFleet(data))
                return false;
            
            if (RequestContainsFleetParams(data))
            {
                // A non-empty TransactionId allows fleet data even when the card is not flagged as
                // fleet capable.
                if (CardIsFleet(data) || !string.IsNullOrEmpty(data.TransactionId))
                    return true;
            }

            return false;
        }

        private static bool ApplicationSupportsFleet(IHostDataDto data)
        {
            return data.Lane.Config.Transaction.IsFleetSupported;
        }

        /// <summary>
        /// A missing healthcare section, a null total and a total of exactly 0 all count as no
        /// healthcare parameters; any other total, negative ones included, counts as present.
        /// </summary>
        private static bool RequestContainsHealthcareParams(IHostDataDto data)
        {
            if (data.Healthcare == null)
                return false;

            if (data.Healthcare.Total != null)
            {
                if (data.Healthcare.Total != 0)
                    return true;
            }
            return false;
        }

        private static bool CardIsFsaHsa(IHostDataDto data)
        {
            return data.IsCardHealthcareCapable;
        }

        private static bool RequestContainsFleetParams(IHostDataDto data)
        {
            // Requires both levels, since BuildHostData reads FleetEnhancedData fields without
            // further null checks.
            return data.Fleet != null && data.Fleet.FleetEnhancedData != null;
        }

        private static bool CardIsFleet(IHostDataDto data)
        {
            return data.IsCardFleetCapable;
        }
        /// <summary>
        /// Compares lower-cased strings, so "DccApproved", "DCCAPPROVED" or "disabled" return
        /// false, while any other non-empty value returns true; null or empty returns false.
        /// </summary>
        private static bool CheckIfDccOn(IHostDataDto data)
        {
            if (!string.IsNullOrEmpty(data.DCCRequested))
            {
                if (data.DCCRequested.ToLower() != DCCRequestStatus.DccApproved.ToString().ToLower() && data.DCCRequested.ToLower() != DCCRequestStatus.Disabled.ToString().ToLower())
                {

                    return true;
                }
            }
            return false;
        }
    }
}
