/*
 * An abstract base for parsed financial tracks. It holds the fields that derived parsers set
 * through protected setters and offers a reflective generic entry to each type's static Parse.
 */
using System.Reflection;
using TriPos.Shared.Extensions;
namespace TriPos.Shared.Common
{
    public abstract class FinancialTrackData : Track
    {
        public string AccountNumber { get; protected set; }

        public const int MaximumAccountNumberLength = 19;
        public const int MaximumExpirationDateLength = 4;
        public const int MaximumNameLength = 26;
        public const int MaximumServiceCodeLength = 3;
        public const int MinimumAccountNumberLength = 13;

        public string DiscretionaryData { get; protected set; }

        public string ExpirationDate { get; protected set; }
        public string ServiceCode { get; protected set; }

        protected FinancialTrackData(string data)
            : base(data)
        { }

        /// <summary>
        /// GetMethod without binding flags sees only public methods, so it finds the public static
        /// Parse(string) and not the private instance one. Exceptions from Parse arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        public static T Parse<T>(string data)
           where T : FinancialTrackData
        {
            object track = typeof(T).GetMethod("Parse").Invoke(null, new object[] { data });

            return (T)track;
        }
    }
}
