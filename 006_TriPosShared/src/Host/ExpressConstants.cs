using System;

namespace TriPos.Shared.Host
{
    public  class ExpressConstants
    {
        /// <summary>
        /// This type maybe inheritted by all clients that talk to the Transaciton and
        /// be very useful in WCF / Web serialization issues.
        /// </summary>
        public const Int32 EnumDefaultValue = -2147483648; // Int32.MinValue;
    }
}
