/*
 * Factories hand out the MasterConfig. The distributed variant also holds a config location,
 * change notifications and the last disk load time.
 */
using System;

namespace TriPos.Shared.Configuration
{
    public interface IConfigFactory : IDisposable
    {
        MasterConfig GetMasterConfig();
    }

    public interface IDistributedConfigFactory : IConfigFactory, IDisposable
    {
        string      TriPosConfigLocation    { get; set; }
        void    NotifyOfChange();
        void    NotifyOfChanging();
        DateTime GetLastDiskLoadTime();
    }
}
