namespace TriPos.Api.ServiceModels
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ServiceStack.Web;
    
    /// <summary>
    /// Provides the EBT voucher response object.
    /// </summary>
    [DataContract(Name = "ebtVoucherResponse")]
    public class EbtVoucherResponse : BaseCardResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EbtVoucherResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Represents original request that we are constructing response from</param>
        public EbtVoucherResponse(IRequest webRequest)
            : base(webRequest)
        {
            this.Type = "ebtVoucherResponse";
        }

        /// <summary>
        /// Gets the hypermedia link
        /// </summary>
        /// <returns>returns the list of apilinks</returns>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // An empty list is returned, never null, when the voucher sale was not approved.
            List<ApiLink> apiLinks = new List<ApiLink>();

            // Follow-up links are offered only for an approved sale that has a transaction ID and
            // a known payment type, since return and reversal links need both.
            if (this.IsApproved && !string.IsNullOrEmpty(this.TransactionId)
                && this.PaymentType != PaymentType.None)
            {
                // Return and reversal links carry the payment type, while the void link below uses
                // only the transaction ID.
                apiLinks.Add(ApiLink.Create(ApiLink.Return.Link, this.TransactionId, this.PaymentType, this.WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Reversal.Link, this.TransactionId, this.PaymentType, this.WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, this.TransactionId, this.WebRequest));
            }

            return apiLinks;
        }
    }
}
