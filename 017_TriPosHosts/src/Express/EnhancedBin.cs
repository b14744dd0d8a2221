/*
 * Models the EnhancedBIN XML element for XmlSerializer: each element is read as raw text into a
 * string property, and a paired XmlIgnore property converts that text to a bool or enum every time
 * it is read. Most card-type flags go through one private helper that accepts only "Y" or "y".
 * Status is compared with "Found", and DurbinBINRegulation is a digit mapped to an enum. The raw
 * strings are the only state, so the derived values always reflect whatever the strings hold at
 * the time of the read.
 */
using System.Xml.Serialization;
using ServiceStack;
using TriPos.Shared.Common;

namespace TriPos.Hosts.Express
{
    [XmlRoot(ElementName = "EnhancedBIN")]
    public class EnhancedBin
    {
        /// <summary>
        /// Kept as raw text because the Found property below does the interpretation.
        /// </summary>
        [XmlElement(ElementName = "Status")]
        public string ExpressBoolStringFound { get; set; }

        [XmlIgnore]
        public bool Found
        {
            // Compares the whole string ignoring case, so "FOUND" or "found" give true, while "Not
            // Found", empty or null give false.
            get { return !ExpressBoolStringFound.IsNullOrEmpty() && string.Equals(ExpressBoolStringFound, "Found", System.StringComparison.InvariantCultureIgnoreCase); }
        }

        [XmlElement(ElementName = "CheckCard")]
        public string ExpressBoolStringCheck { get; set; }

        [XmlIgnore]
        public bool Check
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringCheck); }
        }

        [XmlElement(ElementName = "CommercialCard")]
        public string ExpressBoolStringCommercial { get; set; }

        [XmlIgnore]
        public bool Commercial
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringCommercial); }
        }

        [XmlElement(ElementName = "CreditCard")]
        public string ExpressBoolStringCredit { get; set; }

        [XmlIgnore]
        public bool Credit
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringCredit); }
        }

        [XmlElement(ElementName = "DebitCard")]
        public string ExpressBoolStringDebit { get; set; }

        [XmlIgnore]
        public bool Debit
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringDebit); }
        }

        [XmlElement(ElementName = "DurbinBINRegulation")]
        public string ExpressEnumStringDurbinBinRegulation { get; set; }

        [XmlIgnore]
        public DurbinBinRegulation DurbinBinRegulation
        {
            get
            {
                // The switch needs an exact string match, so "3" gives Regulated, but null, empty,
                // " 3" or "6" all leave the default None.
                var d = DurbinBinRegulation.None;

                switch (ExpressEnumStringDurbinBinRegulation)
                {
                    case "0":
                        d = DurbinBinRegulation.Exempt;
                        break;
                    case "1":
                        d = DurbinBinRegulation.Named;
                        break;
                    case "2":
                        d = DurbinBinRegulation.Prepaid;
                        break;
                    case "3":
                        d = DurbinBinRegulation.Regulated;
                        break;
                    case "4":
                        d = DurbinBinRegulation.NotRegulated;
                        break;
                    case "5":
                        d = DurbinBinRegulation.Indeterminate;
                        break;
                }

                return d;
            }
        }

        [XmlElement(ElementName = "EBT")]
        public string ExpressBoolStringEbt { get; set; }

        [XmlIgnore]
        public bool Ebt
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringEbt); }
        }

        [XmlElement(ElementName = "FleetCard")]
        public string ExpressBoolStringFleet { get; set; }

        [XmlIgnore]
        public bool Fleet
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringFleet); }
        }

        [XmlElement(ElementName = "GiftCard")]
        public string ExpressBoolStringGift { get; set; }

        [XmlIgnore]
        public bool Gift
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringGift); }
        }

        [XmlElement(ElementName = "HSAFSACard")]
        public string ExpressBoolStringHsaFsa { get; set; }

        [XmlIgnore]
        public bool HsaFsa
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringHsaFsa); }
        }

        [XmlElement(ElementName = "InternationalBIN")]
        public string ExpressBoolStringInternationalBin { get; set; }

        [XmlIgnore]
        public bool InternationalBin
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringInternationalBin); }
        }

        [XmlElement(ElementName = "PINLessBillPay")]
        public string ExpressBoolStringPinLessBillPay { get; set; }

        [XmlIgnore]
        public bool PinLessBillPay
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringPinLessBillPay); }
        }

        [XmlElement(ElementName = "PrepaidCard")]
        public string ExpressBoolStringPrepaid { get; set; }

        [XmlIgnore]
        public bool Prepaid
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringPrepaid); }
        }

        [XmlElement(ElementName = "WIC")]
        public string ExpressBoolStringWic { get; set; }

        [XmlIgnore]
        public bool Wic
        {
            get { return ExpressBinIndicatorToBool(ExpressBoolStringWic); }
        }

        /// <summary>
        /// Only exactly "Y" or "y" give true; "N", "Yes", "1", empty or null all give false, so
        /// callers cannot tell an absent flag from a negative one.
        /// </summary>
        private bool ExpressBinIndicatorToBool(string flag)
        {
            return !flag.IsNullOrEmpty() && (flag == "Y" || flag == "y");
        }
    }
}
