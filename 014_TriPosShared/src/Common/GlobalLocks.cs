namespace TriPos.Shared.Common
{
    // ReSharper disable once InconsistentNaming
    internal static class GlobalLocks
    {
        /// <summary>
        /// One shared process-wide object; every caller that locks on it is serialized against
        /// every other caller.
        /// </summary>
        public static object MasterConfigLock = new object();
    }
}
