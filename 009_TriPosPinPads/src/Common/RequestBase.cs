/*
 * Base request: waiting for an acknowledgement is on unless WaitForAck is set false.
 */
namespace TriPos.PinPads.Common
{
    public abstract class RequestBase : IRequest
    {
        public bool WaitForAck { get; set; } = true;

        public abstract byte[] CreateRequest();

        public abstract bool Validate();
    }
}
