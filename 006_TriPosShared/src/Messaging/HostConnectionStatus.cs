/*
 * Holds a host-online flag that several threads can read and write. Every access takes the same
 * lock, so a reader sees the latest written value.
 */
namespace TriPos.Shared.Messaging
{
    public class HostConnectionStatus
    {
        private readonly object lockObj = new object();

        private bool isOnline;

        public bool IsOnline
        {
            get
            {
                lock (lockObj)
                {
                    return isOnline;
                }
            }
            set
            {
                lock (lockObj)
                {
                    isOnline = value;
                }
            }
        }
    }
}
