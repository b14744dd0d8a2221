/*
 * Structured log entry that carries request, account, lane and transaction context along with a
 * message object. It builds a one-line text from the request id, source file name, method name and
 * action.
 */
using System;
using System.Net;

namespace TriPos.Shared.Logging
{
    public class LoggingObject
    {
        /// <summary>
        /// Two markers separate a name that was never assigned (the getter returns SPECIAL_UNSET)
        /// from one assigned blank (stored as SPECIAL_UNDEFINED).
        /// </summary>
        public const string SPECIAL_UNSET = "Unset-TriPos.Shared";
        public const string SPECIAL_UNDEFINED = "Undefined-TriPos.Shared";
        private string _resourceGroupName;
        private string _regionName;

        public Guid? RequestId { get; set; }

        public Guid? CommandId { get; set; }

        public string SourceFilePath { get; set; }

        public string MethodName { get; set; }

        public string Action { get; set; }

        public string ExpressResponseCode { get; set; }

        public object MessageObject { get; set; }

        public string AcceptorId { get; set; }

        public int AccountId { get; set; }

        public int LaneId { get; set; }

        public string ApplicationId { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public decimal Amount { get; set; }

        public string APIEndpoint { get; set; }

        public string TransactionId { get; set; }

        public string SocketKey { get; set; }

        public string ResourceGroupName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_resourceGroupName)) return SPECIAL_UNSET;
                return _resourceGroupName;
            }
            // A null, empty or whitespace value is stored as SPECIAL_UNDEFINED, so the getter
            // never returns a blank name.
            set => _resourceGroupName = string.IsNullOrWhiteSpace(value) ? SPECIAL_UNDEFINED : value;
        }

        public string RegionName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_regionName)) return SPECIAL_UNSET;
                return _regionName;
            }
            set => _regionName = string.IsNullOrWhiteSpace(value) ? SPECIAL_UNDEFINED : value;
        }


        /// <summary>
        /// True only for a real name. It is false while the field is still null, after a blank
        /// assignment, or when either marker string was assigned directly.
        /// </summary>
        public bool IsResourceGroupNameSet()
        {
            return _resourceGroupName != null && !_resourceGroupName.Equals(SPECIAL_UNSET) &&
                   !_resourceGroupName.Equals(SPECIAL_UNDEFINED);
        }

        public bool IsRegionNameSet()
        {
            return _regionName != null && !_regionName.Equals(SPECIAL_UNSET) && !_regionName.Equals(SPECIAL_UNDEFINED);
        }

        public override string ToString()
        {
            // Path.GetFileName drops the directories, so a SourceFilePath ending in "Foo.cs" with
            // method "Run" gives "Foo.cs.Run:".
            return $"{RequestId} {System.IO.Path.GetFileName(SourceFilePath)}.{MethodName}:{Action} {MessageObject}";
        }

        /// <summary>
        /// Builds the same prefix as ToString but puts the given text in place of MessageObject;
        /// null or empty text returns null rather than a bare prefix.
        /// </summary>
        public string FormatDetailMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
                return null;

            return $"{RequestId} {System.IO.Path.GetFileName(SourceFilePath)}.{MethodName}:" +
                   $"{Action} {message}";
        }
    }
}
