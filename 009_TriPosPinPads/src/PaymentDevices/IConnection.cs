using System;
using System.Threading.Tasks;

namespace TriPos.PinPads.PaymentDevices
{
    /// <summary>
    /// A connection able to communicate but without details of how such communications are constructed or instantiated
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Returns whether the link responds.
        /// </summary>
        Task<bool> CheckConnectionAsync(Guid requestGuid);
    }
}
