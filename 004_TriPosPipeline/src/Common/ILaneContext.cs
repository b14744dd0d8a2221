/*
 * Describes the settable per-lane state the pipeline carries: configuration, pin pad and its id,
 * status, store settings, and quick chip data with its clearing timer. Initialize takes the lane
 * identifier and master config; the lane settings argument is optional.
 */
using System;
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.PinPads.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Common
{
	public interface ILaneContext : IRequestId
	{
		LaneConfiguration Config { get; set; }

		IQuickChipData QuickChipData { get; set; }

		IPinPad PinPad { get; set; }

		LaneStatus LaneStatus { get; set; }

		LaneStoreConfiguration StoreConfiguration { get; set; }

		int PinPadId { get; set; }

		IDisposable ClearQuickChipDataTimer { get; set; }

		void Initialize(ILaneIdentifier laneIdentifier, MasterConfig masterConfig, LaneConfigurationSettings laneConfigurationSettings = null);

		/// <summary>
		/// Both flags have defaults, so a bare call means the clear did not come from a pre-read
		/// timeout and a reset is allowed.
		/// </summary>
		Task ClearQuickChipDataAsync(bool fromPreReadTimeout = false, bool okToReset = true);

		Task ClearQuickChipDataTimerAsync();
	}
}
