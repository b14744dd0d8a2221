using System.Xml.Serialization;

namespace TriPos.Hosts.Common
{
    /// <summary>
    /// The SDK's processor-independent reading of a response. Values are implicit, counting up from
    /// 0, so Unknown is the default of an unset field. Inserting a member in the middle renumbers
    /// every member after it. These numbers do not match ResponseCode's.
    /// </summary>
    public enum TriPosHostResponseCode
    {
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// The approved
        /// </summary>
        Approved,
        /// <summary>
        /// The partial approval
        /// </summary>
        PartialApproval, 
        /// <summary>
        /// The decline
        /// </summary>
        Decline,
        /// <summary>
        /// The expired card
        /// </summary>
        ExpiredCard,
        /// <summary>
        /// The duplicate
        /// </summary>
        Duplicate,
        /// <summary>
        /// The pick up card
        /// </summary>
        PickUpCard,
        /// <summary>
        /// The referral call issuer
        /// </summary>
        ReferralCallIssuer,
        /// <summary>
        /// The invalid data
        /// </summary>
        InvalidData,
        /// <summary>
        /// The approved except cashback
        /// </summary>
        ApprovedExceptCashback,
        ApprovedWithAdjustments,
        TRANS_OK_WITH_ERROR,
        /// <summary>
        /// Responses the pipeline builds itself: stored or forced offline, quick chip pre-read,
        /// and the failures of those paths.
        /// </summary>
        Success,
        Offline,
        PreReadTransaction,
        Failed,
        Rejected,
        Error,
        CommunicationError,
    }

    /// <summary>
    /// Failure kinds reported through HostErrorEventArgs. Values are implicit, counting up from 0,
    /// so an unset HostErrorCode reads as Unknown. IsHostConnectionError tests specific members, so
    /// renaming or removing one affects that check.
    /// </summary>
    public enum HostErrorCode
    {
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// The reversed
        /// </summary>
        Reversed,
        /// <summary>
        /// The needs reversal
        /// </summary>
        NeedsReversal,
        /// <summary>
        /// The serialize deserialize error
        /// </summary>
        SerializeDeserializeError,
        /// <summary>
        /// The send receive error
        /// </summary>
        SendReceiveError,
        /// <summary>
        /// The status code error
        /// </summary>
        StatusCodeError,
        /// <summary>
        /// The decode error
        /// </summary>
        DecodeError,
        /// <summary>
        /// The wait for event time out
        /// </summary>
        WaitForEventTimeOut,
        /// <summary>
        /// The processor communication error
        /// </summary>
        ProcessorCommunicationError
    }

}
