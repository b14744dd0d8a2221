/*
 * Carries customer identification fields for XML serialization, storing the birth date as a string
 * with a DateTime view over it.
 */
using System;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class Identification
    {
        public string BirthDate { get; set; }

        [XmlIgnore]
        public DateTime BirthDateEx {
            // Any exception from the YYYYMMDD conversion is swallowed and DateTime.MinValue is
            // returned, so callers must treat MinValue as no usable date.
            get
            {
                try
                {
                    return BirthDate.DateTimeFromYYYYMMDD();
                }
                catch
                {
                }
                return DateTime.MinValue;
            }
            set { BirthDate = value.ToYYYYMMDD(); }
        }

        public string DriversLicenseNumber { get; set; }

        public string DriversLicenseState { get; set; }

        [XmlElement(ElementName = "TaxIDNumber")]
        public string TaxIdNumber { get; set; }
    }
    #pragma warning restore 1591
}
