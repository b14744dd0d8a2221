/*
 * An empty EventArgs type that carries no data of its own.
 */
namespace TriPos.PinPads.Transport
{
    using System;

    public class PinPadDisconnectedEventArgs : EventArgs { }
}
