/*
 * Groups the account and acceptor identifiers and tokens for Express XML. The four-argument
 * constructor fills all four values, and AcceptorId and AccountId are written under upper-case
 * "ID" element names.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    public class Credentials
    {
        public Credentials()
        {
        }

        public Credentials(string accountId, string accountToken, string acceptorId, string newAccountToken)
            : this()
        {
            AccountId = accountId;
            AccountToken = accountToken;
            AcceptorId = acceptorId;
            NewAccountToken = newAccountToken;
        }

        [XmlElement(ElementName = "AcceptorID")]
        public string AcceptorId { get; set; }

        [XmlElement(ElementName = "AccountID")]
        public string AccountId { get; set; }

        public string AccountToken { get; set; }

        public string NewAccountToken { get; set; }
    }
}
