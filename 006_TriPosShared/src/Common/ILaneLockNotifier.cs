using System;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Components that are responsible for locking lanes should expose themselves through this interface.
    /// </summary>
    public interface ILaneLockNotifier
    {
        /// <summary>
        /// Event raised when a lane lock or unlock occurs.
        /// </summary>
        event EventHandler<LaneLockChangeEventArgs> LaneLockChange;
    }
}
