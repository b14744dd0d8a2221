using System.Runtime.Serialization;
using TriPos.SelfHostService.swagger;
using ServiceStack.DataAnnotations;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The structure containing cardholder's billing or shipping address information.
    /// </summary>
    [DataContract(Name = "address")]
    public class Address : IAddress
    {
        /// <summary>
        /// The street address used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingAddress1")]
        [Description("The street address used for billing purposes.")]
        [Parameters(Max = "50")]
        public string BillingAddress1 { get; set; }
        /// <summary>
        /// The street address used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingAddress2")]
        [Description("The street address used for billing purposes.")]
        [Parameters(Max = "50")]
        public string BillingAddress2 { get; set; }

        /// <summary>
        /// The name of the city used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingCity")]
        [Description("The name of the city used for billing purposes.")]
        [Parameters(Max = "40")]
        public string BillingCity { get; set; }

        /// <summary>
        /// The email address used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingEmail")]
        [Description("The e-mail address used for billing purposes.")]
        [Parameters(Max = "80")]
        public string BillingEmail { get; set; }

        /// <summary>
        /// The name used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingName")]
        [Description("The name used for billing purposes.")]
        [Parameters(Max = "100")]
        public string BillingName { get; set; }

        /// <summary>
        /// The phone number used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingPhone")]
        [Description("The phone number used for billing purposes. The recommended format is (800)555-1212.")]
        [Parameters(Max = "20")]
        public string BillingPhone { get; set; }


        /// <summary>
        /// The postal code used for billing purposes.
        /// </summary>
        [DataMember(Name = "billingPostalCode")]
        [Description("The postal code used for billing purposes.")]
        [Parameters(Max = "20")]
        public string BillingPostalCode { get; set; }


        /// <summary>
        /// The name of the state used for billing purposes. This value may be any 2 character state code or the full state name.
        /// </summary>
        [DataMember(Name = "billingState")]
        [Description("The name of the state used for billing purposes. This value may be any 2 character state code or the full state name.")]
        [Parameters(Max = "30")]
        public string BillingState { get; set; }

        /// <summary>
        /// The street address used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingAddress1")]
        [Description("The street address used for shipping purposes.")]
        [Parameters(Max = "50")]
        public string ShippingAddress1 { get; set; }

        /// <summary>
        /// The street address used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingAddress2")]
        [Description("The street address used for shipping purposes.")]
        [Parameters(Max = "50")]
        public string ShippingAddress2 { get; set; }

        /// <summary>
        /// The name of the city used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingCity")]
        [Description("The name of the city used for shipping purposes.")]
        [Parameters(Max = "40")]
        public string ShippingCity { get; set; }

        /// <summary>
        /// The email address used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingEmail")]
        [Description("The e-mail address used for shipping purposes.")]
        [Parameters(Max = "80")]
        public string ShippingEmail { get; set; }

        /// <summary>
        /// The name used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingName")]
        [Description("The name used for shipping purposes.")]
        [Parameters(Max = "100")]
        public string ShippingName { get; set; }

        /// <summary>
        /// The phone number used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingPhone")]
        [Description("The phone number used for shipping purposes. The recommended format is (800)555-1212")]
        [Parameters(Max = "20")]
        public string ShippingPhone { get; set; }


        /// <summary>
        /// The postal code used for shipping purposes.
        /// </summary>
        [DataMember(Name = "shippingPostalCode")]
        [Description("The postal code used for shipping purposes.")]
        [Parameters(Max = "20")]
        public string ShippingPostalCode { get; set; }


        /// <summary>
        /// The name of the state used for shipping purposes. This value may be any 2 character state code or the full state name.
        /// </summary>
        [DataMember(Name = "shippingState")]
        [Description("The name of the state used for shipping purposes. This value may be any 2 character state code or the full state name.")]
        [Parameters(Max = "30")]
        public string ShippingState { get; set; }
    }
}
