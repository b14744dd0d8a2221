/*
 * Hands out the MasterConfig and is disposable, so its owner is expected to dispose it.
 */
using System;

namespace TriPos.Shared.Configuration
{
    public interface IConfigFactory : IDisposable
    {
        MasterConfig GetMasterConfig();
    }
}
