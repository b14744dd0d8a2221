using System.Xml.Serialization;
using AutoMapper;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.Messages
{
    /// <summary>
    /// The transaction namespace keeps IntegrationType in the serialized request.
    /// </summary>
    [XmlRoot(ElementName = "TransactionUpdate", Namespace = "https://transaction.elementexpress.com")]
    public class TransactionUpdateMessage : Message
    {
        public TransactionUpdateMessage() : base("https://transaction.elementexpress.com") { }

        /// <summary>
        /// Create a new TransactionUpdateMessage from a previous Request message
        /// </summary>
        /// <param name="previousRequestMessage">Previous request message</param>
        public TransactionUpdateMessage(Message previousRequestMessage)
        {
            // The Message to TransactionUpdateMessage map is registered in TransactionUpdateResponseDtoMap.
            // Copies the previous request's mapped properties; Namespace is XmlIgnored, so it is
            // copied by hand afterwards.
            this.PopulateUsing(previousRequestMessage);
            this.Namespace = previousRequestMessage.Namespace;
        }

        public TransactionUpdateMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
