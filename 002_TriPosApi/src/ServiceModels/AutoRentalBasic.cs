namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack.DataAnnotations;
    using TriPos.Shared.Models;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Contains a set of data provided by the Merchant to process an auto rental transaction.
    /// </summary>
    public class AutoRentalBasic
    {
        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        [DataMember(Name = "duration", IsRequired = false)]
        [Description("The number of rental days. Value should be between 0 and 99. Set to 01 for no show rentals.")]
        [Parameters(DefaultParam = "", Max = "2")]
        public int Duration { get; set; }

        /// <summary>
        /// Converts to data transfer object.
        /// </summary>
        /// <returns>
        /// The IAutoRentalDto
        /// </returns>
        public virtual IAutoRentalDto ToDto()
        {
            // Only the duration is carried over; a subclass that adds fields must override this to
            // copy them too.
            return new AutoRentalDto
            {
                Duration = this.Duration
            };
        }
    }
}
