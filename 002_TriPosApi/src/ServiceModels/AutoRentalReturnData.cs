namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack.DataAnnotations;
    using TriPos.Api.Common;
    using TriPos.Shared.Models;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Represents the Return travel agreement data.
    /// </summary>
    public class AutoRentalReturnData
    {
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        [DataMember(Name = "city", IsRequired = false)]
        [Description("Auto rental return city.")]
        [Parameters(DefaultParam = "", Max = "18")]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        [DataMember(Name = "countryCode", IsRequired = false)]
        [Description("Country code where vehicle was returned. For US, use 840.")]
        [Parameters(DefaultParam = "", Max = "3")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        [DataMember(Name = "date", IsRequired = false)]
        [Description("return date in yyyy-MM-ddTHH:mm:ss format.")]
        [Parameters(DefaultParam = "", Max = "19")]
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets the location identifier.
        /// </summary>
        [DataMember(Name = "locationId", IsRequired = false)]
        [Description("Auto Rental location ID where vehicle was returned.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string LocationId { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        [DataMember(Name = "state", IsRequired = false)]
        [Description("Auto rental return state.")]
        [Parameters(DefaultParam = "", Max = "3")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        [DataMember(Name = "distance", IsRequired = false)]
        [Description("Numeric distance traveled during rental period.")]
        [Parameters(DefaultParam = "", Max = "5")]
        public int Distance { get; set; }

        /// <summary>
        /// Gets or sets the distance unit.
        /// </summary>
        [DataMember(Name = "distanceUnit", IsRequired = false)]
        [Description("Unit of measurement applicable to distance traveled.")]
        [ApiAllowableIntValues(nameof(AutoRentalDistanceUnit), typeof(AutoRentalDistanceUnit))]
        [Parameters(DefaultParam = "", Max = "16")]
        public AutoRentalDistanceUnit? DistanceUnit { get; set; }
    }
}
