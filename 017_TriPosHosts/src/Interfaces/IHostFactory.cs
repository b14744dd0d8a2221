/*
 * A disposable factory that returns IHost instances and takes an optional request id.
 */
using System;

namespace TriPos.Hosts.Interfaces
{
    public interface IHostFactory : IDisposable
    {
        IHost GetHost(string requestId = null);
    }
}
