namespace TriPos.Shared.Common
{
    /// <summary>
    /// Encapsulates a security code, if present and the reason if it is not.
    /// </summary>
    public class SecurityCodeData : CloneShallowBase<SecurityCodeData>
    {
        /// <summary />
        public SecurityCodeData(SecurityCodeNotPresentReason notPresentReason, string data)
        {
            // Both values are stored as given with no validation, and they are read-only after
            // construction.
            NotPresentReason = notPresentReason;
            Data = data;
        }

        /// <summary />
        public string Data { get; private set; }

        /// <summary />
        public SecurityCodeNotPresentReason NotPresentReason { get; private set; }
    }
}
