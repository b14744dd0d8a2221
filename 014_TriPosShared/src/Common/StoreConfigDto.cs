/*
 * XML-bound store-and-forward settings. The store mode arrives as raw text and is converted to an
 * enum when read, alongside a decimal amount limit.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
    public class StoreConfigDto
    {
        /// <summary>
        /// Parses StoreModeBacking on every read, passing PerRequest as the default to
        /// ToEnumOrDefault.
        /// </summary>
        public StoreForwardModeDto StoreMode
        {
            get
            {
                return StoreModeBacking.ToEnumOrDefault(StoreForwardModeDto.PerRequest, true);
            }
        }

        [XmlElement("storeMode", IsNullable = true)]
        public string StoreModeBacking { get; set; }

        [XmlElement("unprocessedTotalAmountLimit", IsNullable = false)]
        public decimal UnprocessedTotalAmountLimit { get; set; }
    }
}
