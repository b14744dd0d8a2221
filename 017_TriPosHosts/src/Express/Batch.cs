/*
 * Carries batch totals, counts and identifiers for Express batch messages. The counts and amounts
 * default to zero, and their DefaultValue attributes make XmlSerializer omit them while they are
 * zero. The four nullable enums travel as hidden int properties that use int.MinValue for null.
 * HostBatchAmount travels as a string instead, so it is written with two decimals and can be read
 * either as a plain number or as a number with a trailing 'C'.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    public class Batch
    {
        [XmlIgnore]
        public BatchCloseType? BatchCloseType { get; set; }

        [XmlIgnore]
        public BatchGroupingCode? BatchGroupingCode { get; set; }

        [XmlIgnore]
        public BatchIndexCode? BatchIndexCode { get; set; }

        [XmlIgnore]
        public BatchQueryType? BatchQueryType { get; set; }

        /// <summary>
        /// Kept out of the XML entirely, so this DefaultValue has no effect;
        /// ExpressDecimalStringHostBatchAmount reads and writes the amount.
        /// </summary>
        [XmlIgnore]
        [DefaultValue(typeof (decimal), "0.00")]
        public decimal HostBatchAmount { get; set; }

        [DefaultValue(typeof (int), "0")]
        public int HostBatchCount { get; set; }

        [XmlElement(ElementName = "HostBatchID")]
        public string HostBatchId { get; set; }

        public string HostBatchItems { get; set; }

        [DefaultValue(typeof (decimal), "0.00")]
        public decimal HostCreditReturnAmount { get; set; }

        [DefaultValue(typeof (int), "0")]
        public int HostCreditReturnCount { get; set; }

        [DefaultValue(typeof (decimal), "0.00")]
        public decimal HostCreditSaleAmount { get; set; }

        [DefaultValue(typeof (int), "0")]
        public int HostCreditSaleCount { get; set; }

        [DefaultValue(typeof (decimal), "0.00")]
        public decimal HostDebitReturnAmount { get; set; }

        [DefaultValue(typeof (int), "0")]
        public int HostDebitReturnCount { get; set; }

        [DefaultValue(typeof (decimal), "0.00")]
        public decimal HostDebitSaleAmount { get; set; }

        [DefaultValue(typeof (int), "0")]
        public int HostDebitSaleCount { get; set; }

        [XmlElement(ElementName = "HostItemID")]
        public string HostItemId { get; set; }

        [XmlElement(ElementName = "HostReversalQueueID")]
        public string HostReversalQueueId { get; set; }

        #region Enum int Express Properties

        /// <summary>
        /// Returns the enum's underlying number, or int.MinValue when it is null, which
        /// DefaultValue makes XmlSerializer omit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "BatchCloseType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntBatchCloseType
        {
            get
            {
                if (BatchCloseType.HasValue)
                    return (int) BatchCloseType.Value;

                return int.MinValue;
            }
            set
            {
                // int.MinValue clears the enum. Any other number is cast without checking that the
                // enum defines it.
                if (value == int.MinValue)
                    BatchCloseType = null;
                else
                    BatchCloseType = (BatchCloseType) value;
            }
        }

        /// <summary>
        /// Same int.MinValue-for-null mapping for the grouping code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "BatchGroupingCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntBatchGroupingCode
        {
            get
            {
                if (BatchGroupingCode.HasValue)
                    return (int) BatchGroupingCode.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    BatchGroupingCode = null;
                else
                    BatchGroupingCode = (BatchGroupingCode) value;
            }
        }

        /// <summary>
        /// Same mapping for the index code; undefined numbers are cast and kept.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "BatchIndexCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntBatchIndexCode
        {
            get
            {
                if (BatchIndexCode.HasValue)
                    return (int) BatchIndexCode.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    BatchIndexCode = null;
                else
                    BatchIndexCode = (BatchIndexCode) value;
            }
        }

        /// <summary>
        /// Same mapping for the query type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "BatchQueryType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntBatchQueryType
        {
            get
            {
                if (BatchQueryType.HasValue)
                    return (int) BatchQueryType.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    BatchQueryType = null;
                else
                    BatchQueryType = (BatchQueryType) value;
            }
        }

        /// <summary>
        /// This property has no DefaultValue, so the amount element is always written, as "0.00"
        /// when unset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HostBatchAmount")]
        public string ExpressDecimalStringHostBatchAmount
        {
            // Formats with exactly two decimals and a '.' point under en-US: 12.5 becomes "12.50"
            // and -3 becomes "-3.00", with no 'C' marker.
            get { return HostBatchAmount.ToString("F2", CultureInfo.CreateSpecificCulture("en-US")); }
            set
            {
                // Null, empty or blank text leaves the current amount unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    decimal temp;
                    // Plain numbers parse first, with a '.' point whatever the current culture.
                    if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp))
                    {
                        var tempString = value;
                        // Fallback for text ending in 'C' or 'c', which marks the amount as
                        // negative.
                        if (tempString.EndsWith(Convert.ToString('C'), StringComparison.OrdinalIgnoreCase))
                        {
                            // TrimEnd removes every trailing 'C' and 'c', not just one.
                            tempString = tempString.TrimEnd('C', char.ToLower('C'));
                            if (decimal.TryParse(tempString, NumberStyles.Number, CultureInfo.InvariantCulture, out temp))
                            {
                                // With no '.', the digits are read as cents: "1234C" gives 1234 /
                                // 100 = 12.34, which is then negated to -12.34. "12.34C" skips the
                                // division and gives -12.34 directly.
                                if (!tempString.Contains("."))
                                    temp = temp/new decimal(100);

                                temp = temp*-1;
                            }
                        }
                    }
                    HostBatchAmount = temp;
                }
            }
        }

        #endregion
    }
}
