/*
 * Lets listeners subscribe to LaneLockChange, which is raised with LaneLockChangeEventArgs.
 */
namespace TriPos.Shared.Common
{
    using System;
    
    public interface ILaneLockNotifier
    {
        event EventHandler<LaneLockChangeEventArgs> LaneLockChange;
    }
}
