namespace TriPos.Shared.Host
{
    /// <summary>
    /// ExpressConstants
    /// </summary>
    public class ExpressConstants
    {
        /// <summary>
        /// The enum default value
        /// </summary>
        public const int EnumDefaultValue = int.MinValue;
    }
}
