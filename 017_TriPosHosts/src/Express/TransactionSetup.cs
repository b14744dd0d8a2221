/*
 * Holds the settings for a hosted transaction setup as an object the XmlSerializer can read and
 * write. Plain string properties serialize directly, and several are renamed to elements such as
 * LogoURL or TransactionSetupID. The nullable enum properties are kept out of the XML. Each one is
 * paired with an int property that owns the element of the same name and maps an unset value to
 * int.MinValue and back. An unset enum is therefore left out of the output, and a missing element
 * reads back as null.
 */
namespace TriPos.Hosts.Express
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Xml.Serialization;
	using TriPos;
	using TriPos.Hosts;
	using TriPos.Hosts.Express;

	public class TransactionSetup
	{
		[System.Xml.Serialization.XmlIgnore]
		public System.Nullable<BooleanType> AutoReturn { get; set; }
		/// <summary>
		/// XmlIgnore takes precedence over the XmlElement on the next line, so the CVVRequired
		/// element is written and read only through ExpressEnumIntCvvRequired.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[System.Xml.Serialization.XmlElement(ElementName="CVVRequired")]
		public System.Nullable<BooleanType> CvvRequired { get; set; }
		public string CompanyName { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public System.Nullable<TransactionSetup.DeviceType> Device { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public System.Nullable<TransactionSetup.DeviceInputCodeType> DeviceInputCode { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public System.Nullable<BooleanType> Embedded { get; set; }
		[System.Xml.Serialization.XmlElement(ElementName="LogoURL")]
		public string LogoUrl { get; set; }
		public string OrderDetails { get; set; }
		public string ProcessTransactionTitle { get; set; }
		[System.Xml.Serialization.XmlElement(ElementName="ReturnURL")]
		public string ReturnUr { get; set; }
		[System.Xml.Serialization.XmlElement(ElementName="ReturnURLTitle")]
		public string ReturnUrlTitle { get; set; }
		public string Tagline { get; set; }
		[System.Xml.Serialization.XmlElement(ElementName="TransactionSetupID")]
		public string TransactionSetupId { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public System.Nullable<TransactionSetup.MethodType> TransactionSetupMethod { get; set; }
		public string ValidationCode { get; set; }
		public string WelcomeMessage { get; set; }
		/// <summary>
		/// Members have no explicit values, so each takes its position: Default is 0,
		/// CreditCardSale 1, and so on up to Sale at 9. The paired int property writes these
		/// numbers to XML, so inserting or reordering members changes what is sent.
		/// </summary>
		[System.Xml.Serialization.XmlType("TransactionSetup.MethodType")]
		public enum MethodType
		{
			Default,
			CreditCardSale,
			CreditCardAuthorization,
			CreditCardAVSOnly,
			CreditCardForce,
			DebitCardSale,
			CheckSale,
			PaymentAccountCreate,
			PaymentAccountUpdate,
			Sale,
		}
		/// <summary>
		/// Only NotUsed is pinned to 0; Unknown, Terminal and Keyboard follow as 1, 2 and 3.
		/// </summary>
		[System.Xml.Serialization.XmlType("TransactionType.DeviceInputCodeType")]
		public enum DeviceInputCodeType
		{
			NotUsed = 0,
			Unknown,
			Terminal,
			Keyboard,
		}
		[System.Xml.Serialization.XmlType("TransactionSetup.DeviceType")]
		public enum DeviceType
		{

			///<remarks>
			///Default device.
			///</remarks>
			Default = 0,

			///<remarks>
			///An enumerated number to describe the MagtekEncryptedSwipe device.
			///</remarks>
			MagtekEncryptedSwipe = 1,

			///<remarks>
			///An enumerated number to describe any other encrypted input device.
			///</remarks>
			EncryptedInputDevice = 2,
		}
		/// <summary>
		/// Serialization shadow for AutoReturn. DefaultValue(int.MinValue) makes XmlSerializer skip
		/// the element when the getter returns int.MinValue, which is what an unset AutoReturn
		/// yields. EditorBrowsable Never hides this property from IntelliSense.
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName="AutoReturn")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntAutoReturn
		{
			get
			{
				if (this.AutoReturn.HasValue)
					return (int) this.AutoReturn.Value;
				return int.MinValue;
			}
			set
			{
				// int.MinValue is the unset sentinel, so it restores null. Any other number is
				// cast to BooleanType without a range check, so 7 is stored as (BooleanType)7.
				if ((value == Int32.MinValue))
					this.AutoReturn = null;
				else
					this.AutoReturn = (BooleanType) value;
			}
		}
		/// <summary>
		/// Uses the same sentinel pattern as ExpressEnumIntAutoReturn; this is the only member that
		/// produces the CVVRequired element.
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName="CVVRequired")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntCvvRequired
		{
			get
			{
				if (this.CvvRequired.HasValue)
					return (int) this.CvvRequired.Value;
				return int.MinValue;
			}
			set
			{
				if ((value == Int32.MinValue))
					this.CvvRequired = null;
				else
					this.CvvRequired = (BooleanType) value;
			}
		}
		/// <summary>
		/// Writes Device as its number, for example MagtekEncryptedSwipe as 1. Only a null Device
		/// is omitted, so Default still appears as 0.
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName="Device")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntDevice
		{
			get
			{
				if (this.Device.HasValue)
					return (int) this.Device.Value;
				return int.MinValue;
			}
			set
			{
				if ((value == Int32.MinValue))
					this.Device = null;
				else
					this.Device = (DeviceType) value;
			}
		}
		/// <summary>
		/// Shadow for DeviceInputCode. NotUsed is 0, not the sentinel, so it is still written.
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName="DeviceInputCode")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntDeviceInputCode
		{
			get
			{
				if (this.DeviceInputCode.HasValue)
					return (int) this.DeviceInputCode.Value;
				return int.MinValue;
			}
			set
			{
				if ((value == Int32.MinValue))
					this.DeviceInputCode = null;
				else
					this.DeviceInputCode = (DeviceInputCodeType) value;
			}
		}
		/// <summary>
		/// Shadow for Embedded; it follows the same null-to-int.MinValue mapping as
		/// ExpressEnumIntAutoReturn.
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName="Embedded")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntEmbedded
		{
			get
			{
				if (this.Embedded.HasValue)
					return (int) this.Embedded.Value;
				return int.MinValue;
			}
			set
			{
				if ((value == Int32.MinValue))
					this.Embedded = null;
				else
					this.Embedded = (BooleanType) value;
			}
		}
		[System.Xml.Serialization.XmlElement(ElementName="TransactionSetupMethod")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[ExpressBrowsable(false)]
		[System.ComponentModel.DefaultValue(int.MinValue)]
		public int ExpressEnumIntTransactionSetupMethod
		{
			get
			{
				// For example, CheckSale returns 6, while a null method returns int.MinValue and
				// the element is dropped.
				if (this.TransactionSetupMethod.HasValue)
					return (int) this.TransactionSetupMethod.Value;
				return int.MinValue;
			}
			set
			{
				// An incoming element value is cast to MethodType by position, so 9 becomes Sale.
				if ((value == Int32.MinValue))
					this.TransactionSetupMethod = null;
				else
					this.TransactionSetupMethod = (MethodType) value;
			}
		}
	}
}
