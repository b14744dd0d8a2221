/*
 * Holds a lane's cashback settings: the preset amounts as one comma-separated string, plus
 * optional limits for entering an amount by hand.
 */
using System;

namespace TriPos.Shared.Configuration
{
    public class LaneConfigCashbackOptions
    {
        // ex. "0,20,40,60"
        public String SelectionAmounts { get; set; }
        public LaneConfigCashbackManualEntry ManualEntry { get; set; }
    }
    
    public class LaneConfigCashbackManualEntry
    {
        public int? AmountIncrement { get; set; }
        public int? MaximumAmount { get; set; }
    }
}
