using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
	public class LaneStoreConfiguration
	{
		public StoreForwardModeDto StoreMode { get; set; }

		public decimal? TransactionAmountLimit { get; set; }

		public bool? ContactlessMsdEnabled { get; set; }

		public bool? ContactlessEmvEnabled { get; set; }

		public bool? QuickChipEnabled { get; set; }

		public uint? QuickChipDataLifetime { get; set; }
	}
}
