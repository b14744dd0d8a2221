using System;

namespace TriPos.PinPads.Transport;

/// <summary>
///     An Exception Thrown when the Tcp/IP Client Disconnects
/// </summary>
public class DisconnectException : Exception
{
    /// <summary>
    ///     Constructor
    /// </summary>
    public DisconnectException()
    {
    }
}
