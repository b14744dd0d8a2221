/*
 * Checks pin pad responses by byte length, string length, field count, string prefix, or the value
 * at a field index. Each check names the command it belongs to. The minimum length is optional in
 * the length checks.
 */
namespace TriPos.PinPads.Common
{
    public interface IPacketValidator
    {
        void ValidateResponseLength(byte[] response, string command, int? minLength = null);
        void ValidateResponseStringLength(string responseString, string command, int? minLength = null);
        void ValidateResponseFieldsLength(string[] fields, string command, int? minFieldsLength);
        void ValidateResponseStringStartsWith(string responseString, string command, string startsWith);
        void ValidateResponseFieldsIndex(string[] fields, string command, int index, string expectedValue);
    }
}
