namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains static lock objects to protect shared resources.
	/// </summary>
	internal static class GlobalLocks
	{
		/// <summary>
		/// This is the global lock object to protect access to the master configuration.
		/// </summary>
		public static object MasterConfigLock = new object();
	}
}
