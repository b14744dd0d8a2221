namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack.DataAnnotations;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Represents auto rental class
    /// </summary>
    public class AutoRentalPickupData
    {
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        [DataMember(Name = "city", IsRequired = false)]
        [Description("Auto rental pickup city.")]
        [Parameters(DefaultParam = "", Max = "18")]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        [DataMember(Name = "countryCode", IsRequired = false)]
        [Description("Country code where vehicle was picked up. For US, use 840.")]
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
        /// Gets or sets the Name of business where vehicle was picked up.
        /// </summary>
        [DataMember(Name = "location", IsRequired = false)]
        [Description("Name of business where vehicle was picked up.")]
        [Parameters(DefaultParam = "", Max = "38")]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the state code.
        /// </summary>
        [DataMember(Name = "state", IsRequired = false)]
        [Description("Abbreviation of state, province, or other country subdivision where vehicle was picked up.")]
        [Parameters(DefaultParam = "", Max = "3")]
        public string State { get; set; }
    }
}
