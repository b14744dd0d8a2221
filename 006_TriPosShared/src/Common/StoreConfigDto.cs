using System.Xml;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// The store config object.
    /// </summary>
    public class StoreConfigDto
    {
        /// <summary>
        /// Gets or sets the store mode backing that is wrie-read from the config file.
        /// </summary>
        [XmlElement("storeMode", IsNullable = true)]
        public string StoreModeBacking { get; set; }

        /// <summary>
        /// Gets the store mode.
        /// </summary>
        public StoreForwardModeDto StoreMode => this.StoreModeBacking.ToEnumOrDefault(
            StoreForwardModeDto.PerRequest,
            true);

        /// <summary>
        /// Gets or sets the unprocessed total amount limit.
        /// </summary>
        [XmlElement("unprocessedTotalAmountLimit", IsNullable = false)]
        public decimal UnprocessedTotalAmountLimit { get; set; }
    }
}
