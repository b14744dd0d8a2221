/*
 * Abstract base for request and response messages, with each optional section exposed as an
 * XML-serializable property. Namespace is excluded from the XML and is set by each subclass
 * constructor to match its XmlRoot. CreateReversal picks a reversal type from the message's
 * runtime type and copies most sections into a new instance. MessageFromXml wraps a raw response
 * in an Express element, deserializes it, and separately deserializes query or reporting item
 * lists that the Express schema does not map, attaching them to the response. ToString serializes
 * compactly through MessageHelper.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using AutoMapper;
using TriPos.Hosts.Express.Helpers;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.Messages
{
	public abstract class Message
	{
		/// <summary>
		/// Set by constructors only and never written to XML; the parameterless constructor leaves
		/// it empty rather than null.
		/// </summary>
		[XmlIgnore]
		internal string Namespace { get; set; }

		public Application Application { get; set; }
		public Credentials Credentials { get; set; }
		public Transaction Transaction { get; set; }
		public Terminal Terminal { get; set; }
		public Card Card { get; set; }
		public PaymentAccount PaymentAccount { get; set; }
		public PaymentAccountParameters PaymentAccountParameters { get; set; }
		public Address Address { get; set; }
		public Parameters Parameters { get; set; }
		public Batch Batch { get; set; }
		public TransactionSetup TransactionSetup { get; set; }
		public ExtendedParameters ExtendedParameters { get; set; }
		public Paging Paging { get; set; }
		[XmlElement(ElementName = "BIN")]
		public Bin Bin { get; set; }
		[XmlElement(ElementName = "EnhancedBIN")]
		public EnhancedBin EnhancedBin { get; set; }
		public Healthcare Healthcare { get; set; }
		public Identification Identification { get; set; }
		public Lodging Lodging { get; set; }
		public ScheduledTask ScheduledTask { get; set; }
		public DemandDepositAccount DemandDepositAccount { get; set; }
		public UpdateDetail UpdateDetail { get; set; }
		public TokenWithVaultId Token { get; set; }
		[ExpressBrowsable(false)]
		public Response Response { get; set; }

		public Message()
		{
			Namespace = string.Empty;
		}

		protected Message(string nameSpace)
		{
			Namespace = nameSpace;
		}

		protected Message(Credentials credentials, Application application, string nameSpace)
		{
			Credentials = credentials;
			Application = application;
			Namespace = nameSpace;
		}

		/// <summary>
		/// Returns null when the runtime type is not one of the listed sale, credit, return or gift
		/// card types, for example any PaymentAccount or Token message.
		/// </summary>
		internal Message CreateReversal()
		{
			Message reversal = null;
			Type messageType = null;
			
			if (this is CreditCardSaleMessage 
				|| this is CreditCardAuthorizationMessage 
				|| this is CreditCardForceMessage 
				|| this is CreditCardCreditMessage
				|| this is CreditCardReturnMessage)
			{
				messageType = typeof(CreditCardReversalMessage);
			}
			else if (this is DebitCardSaleMessage || this is DebitCardReturnMessage)
			{
				messageType = typeof(DebitCardReversalMessage);
			}
			else if (this is CheckSaleMessage || this is CheckCreditMessage || this is CheckReturnMessage)
			{
				messageType = typeof(CheckReversalMessage);
			}
			else if (this is GiftCardActivateMessage 
				|| this is GiftCardSaleMessage 
				|| this is GiftCardCreditMessage 
				|| this is GiftCardReloadMessage 
				|| this is GiftCardUnloadMessage 
				|| this is GiftCardBalanceTransferMessage 
				|| this is GiftCardCloseMessage
				|| this is GiftCardAuthorizationMessage 
				|| this is GiftCardAuthorizationCompletionMessage 
				|| this is GiftCardReturnMessage)
			{
				messageType = typeof(GiftCardReversalMessage);
			}

			if (messageType != null)
			{
				ConstructorInfo constructor;
				// GetConstructor with an empty type array finds only a public parameterless
				// instance constructor; without one the method returns null.
				if ((constructor = messageType.GetConstructor(new Type[] { })) != null)
				{
					if ((reversal = (Message)constructor.Invoke(new object[] { })) != null)
					{
						// Fourteen sections are assigned to the reversal. Bin, EnhancedBin,
						// Healthcare, Identification, Lodging, ScheduledTask,
						// DemandDepositAccount, UpdateDetail and Response are not carried over,
						// and neither is Namespace.
						reversal.Application = Application;
						reversal.Credentials = Credentials;
						reversal.Transaction = Transaction;
						reversal.Terminal = Terminal;
						reversal.Card = Card;
						reversal.PaymentAccount = PaymentAccount;
						reversal.PaymentAccountParameters = PaymentAccountParameters;
						reversal.Address = Address;
						reversal.Parameters = Parameters;
						reversal.Batch = Batch;
						reversal.TransactionSetup = TransactionSetup;
						reversal.ExtendedParameters = ExtendedParameters;
						reversal.Paging = Paging;
						reversal.Token = Token;
					}
				}
			}

			return reversal;
		}

		/// <summary>
		/// LoadXml runs first, so malformed input throws XmlException before any deserializing, and
		/// the parsed root name later selects which unknown element to handle. A
		/// TransactionQueryResponse document is wrapped as
		/// &lt;Express&gt;&lt;TransactionQueryResponse&gt;…&lt;/TransactionQueryResponse&gt;&lt;/Express&gt;.
		/// </summary>
		public static Message MessageFromXml(string xml)
		{
			var doc = new XmlDocument();
			// A null resolver keeps the parser from fetching external resources referenced by the
			// document.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			var xmsg = "<Express>" + xml + "</Express>";

			QueryDataItem[] queryDataItems = null;
			ReportingDataItem[] reportingDataItems = null;

			var serializer = new XmlSerializer(typeof(Express));
			// The serializer raises this event for elements that the Express type does not map.
			// The handler pairs the root name with the element name: Results under a record-count
			// response becomes a one-item array, and Items under the three other listed roots
			// becomes the item arrays. A later matching element overwrites an earlier one.
			serializer.UnknownElement += (sender, args) =>
			{
				try
				{
					if (doc.DocumentElement != null && (doc.DocumentElement.Name == "PaymentAccountQueryRecordCountResponse" && args.Element.Name == "Results"))
					  {
						XmlSerializer recordCountItemSerializer = new XmlSerializer(typeof(PaymentAccountQueryRecordCountItem));
						var recordCountItem = recordCountItemSerializer.Deserialize(new StringReader(args.Element.OuterXml));
						queryDataItems = new QueryDataItem[] { (PaymentAccountQueryRecordCountItem)recordCountItem };
					}
					else if (doc.DocumentElement != null && (doc.DocumentElement.Name == "PaymentAccountQueryResponse" && args.Element.Name == "Items"))
					{
						XmlSerializer recordCountItemsSerializer = new XmlSerializer(typeof(PaymentAccountQueryItems));
						var recordCountItems = recordCountItemsSerializer.Deserialize(new StringReader(args.Element.OuterXml));
						queryDataItems = ((PaymentAccountQueryItems)recordCountItems).Items;
					}
					else if (doc.DocumentElement != null && (doc.DocumentElement.Name == "PaymentAccountQueryTokenReportResponse" && args.Element.Name == "Items"))
					{
						XmlSerializer tokenReportItemsSerializer = new XmlSerializer(typeof(PaymentAccountTokenReportItems));
						var tokenReportItems = tokenReportItemsSerializer.Deserialize(new StringReader(args.Element.OuterXml));
						queryDataItems = ((PaymentAccountTokenReportItems)tokenReportItems).Items;
					}
					else if (doc.DocumentElement != null && (doc.DocumentElement.Name == "TransactionQueryResponse" && args.Element.Name == "Items"))
					{
						XmlSerializer transactionQueryItemsSerializer = new XmlSerializer(typeof(ReportingDataItems));
						var transactionQueryItems = transactionQueryItemsSerializer.Deserialize(new StringReader(args.Element.OuterXml));
						reportingDataItems = ((ReportingDataItems)transactionQueryItems).Items;
					}
				}
				catch (InvalidOperationException ex)
				{
				    Log.Error("Error deserializing query/reporting data", ex);
				}
			};
			// The event handler runs synchronously inside this call, so the captured item arrays
			// are filled by the time it returns.
			var express = serializer.Deserialize(new StringReader(xmsg)) as Express;

			if (express == null)
			{
				throw new InvalidOperationException("Deserialized Express object is null.");
			}

			// The separately parsed items are attached only after deserializing, because the main
			// serializer skipped those elements.
			if (queryDataItems != null)
			{
				express.ResponseMessage.Response.QueryData = queryDataItems;
			}

			if (reportingDataItems != null)
			{
				express.ResponseMessage.Response.ReportingData = reportingDataItems;
			}

			return express.ResponseMessage;
		}

		/// <summary>
		/// True only for the five credit card types listed, checked against the runtime type.
		/// </summary>
		public bool IsAutoRentalCapable =>
			this is CreditCardSaleMessage ||
			this is CreditCardForceMessage ||
			this is CreditCardAuthorizationMessage ||
			this is CreditCardAuthorizationCompletionMessage ||
			this is CreditCardIncrementalAuthorizationMessage;

		/// <summary>
		/// Because prettyPrint is false, the output has no indentation or line breaks.
		/// </summary>
		public override string ToString()
		{
			return MessageHelper.ConvertMessageToXmlSerializedString(this, false);
		}
	}
}
