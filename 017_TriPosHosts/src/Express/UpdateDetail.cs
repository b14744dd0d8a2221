/*
 * Holds one update entry for Express XML. Code sees a nullable UpdateType, while serialization
 * writes it as an int element named UpdateType, with int.MinValue standing for no value.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Hosts.Express
{
    public class UpdateDetail
    {
        [XmlIgnore]
        public UpdateType? UpdateType { get; set; }

        [XmlElement(ElementName = "UpdateData")]
        public string UpdateData { get; set; }

        [XmlElement(ElementName = "UpdateType")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumUpdateTypeIntValue
        {
            // A null UpdateType reads as int.MinValue, which matches DefaultValue, so
            // XmlSerializer omits the element; setting int.MinValue clears the value back to null.
            get => UpdateType != null ? (int)UpdateType : int.MinValue;
            set
            {
                if (value == int.MinValue)
                {
                    UpdateType = null;
                    return;
                }

                UpdateType = (TriPos.Shared.Common.UpdateType)value; 
            }
        }
    }
}
