using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Represents the return response back to a host.
    /// </summary>
    [DataContract (Name = "returnResponse")]
    public class ReturnResponse : BaseCardResponse
    {
        /// <summary>
        /// Construtor to create a return response.
        /// </summary>
        /// <param name="webRequest"></param>
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Api.ServiceModels.ReturnResponse"/> class.
        /// </summary>
        /// <param name="webRequest"></param>
        public ReturnResponse (IRequest webRequest)
            : base(webRequest)
        {
            // The type tag is set after the base constructor runs, so it overrides whatever the
            // base assigned and tells clients which contract the payload carries.
            Type = "returnResponse";
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Overrides only to attach the 32-character documentation limit; the value itself still
        /// comes from the base.
        /// </summary>
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        public override string EntryMode { get; set; }

        /// <summary>
        /// Gets or sets the gift points balance.
        /// </summary>
        /// <value>The gift points balance.</value>
        [DataMember(Name = "giftPointsBalance")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "9", DefaultParam = "")]
        public string GiftPointsBalance { get; set; }

        /// <summary>
        /// Gets or sets the gift reward level.
        /// </summary>
        /// <value>The gift reward level.</value>
        [DataMember(Name = "giftRewardLevel")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "")]
        public string GiftRewardLevel { get; set; }

        #endregion Public Properties

        #region Overridden Functions

        /// <summary>
        /// Links are offered only for an approved return with a transaction ID; anything else gets
        /// an empty list, never null.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            List<ApiLink> links = new List<ApiLink>();

            if (IsApproved)
            {
                if (string.IsNullOrEmpty(TransactionId) == false)
                {
                    // Gift returns are undone by reversal and credit returns by void; other
                    // payment types get no follow-up link.
                    if (PaymentType == PaymentType.Gift)
                    {
                        // The reversal link carries the payment type, while the void link below
                        // does not take it.
                        links.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType, WebRequest));
                    }
                    
                    if (PaymentType == PaymentType.Credit)
                    {
                        links.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
                    }                    
                }
            }

            return links;
        }

        #endregion Overridden Functions
    }
}
