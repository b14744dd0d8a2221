namespace TriPos.PinPads.VeriFone.Responses
{
    using TriPos.PinPads.Common;

    /// <summary>
    /// Used to detail scenarios where a response is expected, but an invalid response is received.
    /// Any response handlers expecting an event result will receive this message when the data
    /// does not match a known event response message.  ie. User Timeout Event.
    /// </summary>
    public class UnexpectedResponse : ResponseBase
    {
        /// <summary>
        /// This type never reports success, so any handler that receives it treats the reply as
        /// failed.
        /// </summary>
        public override bool Successful
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Parsing always fails; the bytes are not inspected at all.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            return false;
        }
    }
}
