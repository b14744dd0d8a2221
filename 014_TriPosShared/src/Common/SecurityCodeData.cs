/*
 * Pairs a security code string with the reason it may be absent. Both are set once in the
 * constructor, and CloneShallow returns a member-wise copy.
 */
namespace TriPos.Shared.Common
{
    public class SecurityCodeData : CloneShallowBase<SecurityCodeData>
    {
        public SecurityCodeData(SecurityCodeNotPresentReason notPresentReason, string data)
        {
            NotPresentReason = notPresentReason;
            Data = data;
        }

        public string Data { get; private set; }

        public SecurityCodeNotPresentReason NotPresentReason { get; private set; }
    }
}
