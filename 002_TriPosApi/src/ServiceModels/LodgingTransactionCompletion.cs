/*
 * Extends the Lodging base with the stay details sent when a lodging transaction is completed:
 * guest and agreement identifiers, check-in and check-out dates, room rate, a no-show flag and
 * coded extras. Every member is marked IsRequired = false, so a request may leave any of them out.
 * When the enum-typed fields are left out, they rely on the defaults stated in their descriptions.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Model;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "lodgingTransactionCompletion")]
    public class LodgingTransactionCompletion : Lodging
    {
        [DataMember(Name = "customerName", IsRequired = false)]
        [Description("The lodging customer name.")]
        [Parameters(DefaultParam = "", Max = "100")]
        public string CustomerName { get; set; }

        /// <summary>
        /// AgreementNumber is capped at 14 characters, far shorter than the customer name, so
        /// longer agreement identifiers will not fit.
        /// </summary>
        [DataMember(Name = "agreementNumber", IsRequired = false)]
        [Description("The lodging agreement number.")]
        [Parameters(DefaultParam = "", Max = "14")]
        public string AgreementNumber { get; set; }

        /// <summary>
        /// Dates stay strings, and nothing in this class parses them. Callers must therefore follow
        /// the YYYY-MM-DD form themselves; ten characters is exactly that form's length.
        /// </summary>
        [DataMember(Name = "checkInDate", IsRequired = false)]
        [Description("The check-in date for the lodging stay. Must be in the ISO 8601 format of YYYY-MM-DD.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string CheckInDate { get; set; }

        [DataMember(Name = "checkOutDate", IsRequired = false)]
        [Description("The check-out date for the lodging stay. Must be in the ISO 8601 format of YYYY-MM-DD.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string CheckOutDate { get; set; }

        /// <summary>
        /// RoomAmount is the rate for one night of one room, not the stay total. For example, three
        /// nights at 100.00 still send 100.00 here.
        /// </summary>
        [DataMember(Name = "roomAmount", IsRequired = false)]
        [Description("The nightly rate for one room.")]
        [Parameters(DefaultParam = "0.00", Max = "12")]
        public decimal RoomAmount { get; set; }

        /// <summary>
        /// An omitted noShow leaves the bool at false, which matches the documented default.
        /// </summary>
        [DataMember(Name = "noShow", IsRequired = false)]
        [Description("Set to true to indicate no show. Otherwise, value defaults to false.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public bool NoShow { get; set; }

        /// <summary>
        /// ExtraChargesDetail is an array so several extra charge codes can be sent at once. The
        /// description allows up to six, but the class itself does not enforce that count.
        /// </summary>
        [DataMember(Name = "extraChargesDetail", IsRequired = false)]
        [Description("Pass in up to 6 values that describe the extra charges. For an empty or invalid value, this parameter defaults to NotUsed.")]
        [Parameters(DefaultParam = "NotUsed", Max = "100")]
        [ApiAllowableValues(nameof(LodgingExtraChargesDetail), typeof(LodgingExtraChargesDetail))]
        public LodgingExtraChargesDetail[] ExtraChargesDetail { get; set; }

        [DataMember(Name = "prestigiousPropertyCode", IsRequired = false)]
        [Description("The lodging prestigious property code. For an empty or invalid value, this parameter defaults to NonParticipant.")]
        [Parameters(DefaultParam = "NonParticipant", Max = "32")]
        [ApiAllowableValues(nameof(LodgingPrestigiousPropertyCode), typeof(LodgingPrestigiousPropertyCode))]
        public LodgingPrestigiousPropertyCode PrestigiousPropertyCode { get; set; }

        /// <summary>
        /// SpecialProgramCode falls back to Default for an empty or invalid value, as does
        /// ChargeType below.
        /// </summary>
        [DataMember(Name = "specialProgramCode", IsRequired = false)]
        [Description("The lodging special program code. For an empty or invalid value, this parameter defaults to Default.")]
        [Parameters(DefaultParam = "Default", Max = "32")]
        [ApiAllowableValues(nameof(LodgingSpecialProgramCode), typeof(LodgingSpecialProgramCode))]
        public LodgingSpecialProgramCode SpecialProgramCode { get; set; }

        [DataMember(Name = "chargeType", IsRequired = false)]
        [Description("The lodging charge type. For an empty or invalid value, this parameter defaults to Default.")]
        [Parameters(DefaultParam = "Default", Max = "32")]
        [ApiAllowableValues(nameof(LodgingChargeType), typeof(LodgingChargeType))]
        public LodgingChargeType ChargeType { get; set; }
    }
}
