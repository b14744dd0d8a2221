/*
 * Wraps outgoing message bytes, optionally without a frame, and unwraps received ones.
 */
namespace TriPos.PinPads.Transport
{
    public interface IMessageWrapper
    {
        byte[] WrapMessage(byte[] message, bool noFrame = false);
        byte[] UnwrapMessage(byte[] message);
    }
}
