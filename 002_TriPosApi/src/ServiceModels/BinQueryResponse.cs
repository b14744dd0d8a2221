/*
 * Carries the result of a BIN lookup as a serializable response: a fixed set of card-type flags, a
 * Durbin regulation code and the processor's own response block. The constructor passes the web
 * request to the ApiResponse base and keeps the configuration, lane context provider and lane
 * identifier it is given. It also sets Type. Properties are filled by whoever builds the response.
 * Any flag left unset serializes as false.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.Pipeline.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The DataContract and DataMember names set the JSON keys, so renaming a C# property does not
    /// change the wire format, but editing a Name does. IHasProcessorResponse is satisfied through
    /// the Processor property.
    /// </summary>
    [DataContract(Name = "binQueryResponse")]
    public class BinQueryResponse : ApiResponse, IHasProcessorResponse
    {
        /// <summary>
        /// Set only in the constructor; the readonly fields cannot be reassigned for the lifetime
        /// of the response.
        /// </summary>
        private readonly MasterConfig masterConfig;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly ILaneIdentifier laneIdentifier;

        /// <summary>
        /// Class constructor service model.
        /// </summary>
        public BinQueryResponse(MasterConfig masterConfig, ServiceStack.Web.IRequest webRequest, ILaneContextProvider laneContextProvider, ILaneIdentifier laneIdentifier) : base(webRequest)
        {
            this.masterConfig = masterConfig;
            this.laneContextProvider = laneContextProvider;
            this.laneIdentifier = laneIdentifier;
            // The Type string repeats the data contract name, so the body's type tag and its root
            // contract name stay the same; change both together.
            Type = "binQueryResponse";
        }

        /// <summary>
        /// Card check.
        /// </summary>
        [DataMember(Name = "check")]
        [Description("Check card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Check { get; set; }

        /// <summary>
        /// Commercial card.
        /// </summary>
        [DataMember(Name = "commercial")]
        [Description("Commercial card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Commercial { get; set; }

        /// <summary>
        /// Credit card.
        /// </summary>
        [DataMember(Name = "credit")]
        [Description("Credit card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Credit { get; set; }

        /// <summary>
        /// Debit card.
        /// </summary>
        [DataMember(Name = "debit")]
        [Description("Debit card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Debit { get; set; }

        /// <summary>
        /// EBT card.
        /// </summary>
        [DataMember(Name = "ebt")]
        [Description("EBT card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Ebt { get; set; }

        /// <summary>
        /// Fleet card.
        /// </summary>
        [DataMember(Name = "fleet")]
        [Description("Fleet card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Fleet { get; set; }

        /// <summary>
        /// Gift card.
        /// </summary>
        [DataMember(Name = "gift")]
        [Description("Gift card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Gift { get; set; }

        /// <summary>
        /// HSA/FSA.
        /// </summary>
        [DataMember(Name = "hsaFsa")]
        [Description("HSA/FSA card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool HsaFsa { get; set; }

        /// <summary>
        /// International Bin.
        /// </summary>
        [DataMember(Name = "internationalBin")]
        [Description("International BIN indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool InternationalBin { get; set; }

        /// <summary>
        /// PINless Bill Pay target bin.
        /// </summary>
        [DataMember(Name = "pinlessBillPay")]
        [Description("PINless Bill Pay indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool PinLessBillPay { get; set; }

        /// <summary>
        /// Prepaid card.
        /// </summary>
        [DataMember(Name = "prepaid")]
        [Description("Prepaid card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Prepaid { get; set; }

        /// <summary>
        /// WIC card.
        /// </summary>
        [DataMember(Name = "wic")]
        [Description("WIC card indicator")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool Wic { get; set; }

        /// <summary>
        /// Durbin BIN Regulation.
        /// </summary>
        /// <value>
        ///   <para>R = Durbin Regulated</para>
        ///   <para>E = Durbin Exempt</para>
        ///   <para>U = Unknown</para>
        ///   <para>T = Test</para>
        ///   <para> = Illegal (not numeric and not a Durbin Regulation value)</para>
        /// </value>
        [DataMember(Name = "durbinBinRegulation")]
        [Description("Durbin BIN Regulation indicator")]
        [ApiAllowableValues("DurbinBinRegulation", typeof(DurbinBinRegulation))]
        [Parameters(DefaultParam = "", Max = "40")]
        public string DurbinBinRegulation { get; set; }

        /// <summary>
        /// Response information from the processor.
        /// </summary>
        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        public Processor Processor { get; set; }
    }
}
