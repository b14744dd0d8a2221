using System;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Decorator for transports.
    /// </summary>
    public interface ITransportDecorator
    {
        /// <summary>
        /// The transport contained within the decorator.
        /// </summary>
        IPinPadTransport Transport { get; set; }

        /// <summary>
        /// The actual transport that is innermost contained within the decorator.
        /// </summary>
        Type BaseTransportType { get; }
    }
}
