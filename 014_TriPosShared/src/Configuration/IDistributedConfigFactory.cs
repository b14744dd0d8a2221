/*
 * Extends the config factory with settable locations for the config and the EMV config, change
 * notifications, and the time config was last loaded from disk.
 */
using System;

namespace TriPos.Shared.Configuration
{
    public interface IDistributedConfigFactory : IConfigFactory, IDisposable
    {
        string TriPosConfigLocation { get; set; }

        string TriPosEmvConfigLocation { get; set; }

        void NotifyOfChange();

        void NotifyOfChanging();

        System.DateTime GetLastDiskLoadTime();
    }
}
