/*
 * Chooses which of six injected sale pipeline instances handles a card sale. The choice depends on
 * the standardized-flow feature flag, the lane's quick-chip data and whether tips are allowed.
 * Create returns the stored instances rather than new ones, so callers passing the same inputs get
 * the same object.
 */
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines
{
    public class SalePipelineFactory : ISalePipelineFactory
    {
        private CardSalePipeline _cardSalePipeline;
        private StandardCardSalePipeline _standardCardSalePipeline;
        private StandardCardSaleWithTipEnabled _standardCardSalewithTipEnabled;
        private StandardStandaloneQCCardSalePipeline _standardStandaloneQCCardSalePipeline;
        private StandardStandaloneQCTipCardSalePipeline _standardStandaloneQCTipCardSalePipeline;
        private StandardPRQCCardSalePipeline _standardPRQCCardSalePipeline;
        private readonly StandarizedFlowFeatureFlag _standarizedFlowFeatureFlag;

        public SalePipelineFactory(CardSalePipeline cardSalePipeline, StandardCardSalePipeline standardCardSalePipeline, StandardCardSaleWithTipEnabled standardCardSalewithTipEnabled, StandardStandaloneQCCardSalePipeline standardStandaloneQCCardSalePipeline, StandardStandaloneQCTipCardSalePipeline standardStandaloneQCTipCardSalePipeline, StandardPRQCCardSalePipeline standardPRQCCardSalePipeline, StandarizedFlowFeatureFlag standarizedFlowFeatureFlag)
        {
            _cardSalePipeline = cardSalePipeline;
            _standardCardSalePipeline = standardCardSalePipeline;
            _standardCardSalewithTipEnabled =  standardCardSalewithTipEnabled;
            _standardStandaloneQCCardSalePipeline = standardStandaloneQCCardSalePipeline;
            _standardStandaloneQCTipCardSalePipeline = standardStandaloneQCTipCardSalePipeline;
            _standardPRQCCardSalePipeline = standardPRQCCardSalePipeline;
            _standarizedFlowFeatureFlag = standarizedFlowFeatureFlag;
        }
        public CardSalePipelineBase Create(ILaneContext laneContext, bool isTipAllowed)
        {
            // With the flag off, the legacy card sale pipeline is returned whatever the lane or
            // tip setting, and laneContext is never read.
            if (_standarizedFlowFeatureFlag.Enabled)
            {
                //Bypass gating feature flag validation for V3 - Quick Chip
                var quickChipData = laneContext.QuickChipData;
                if (quickChipData !=null &&  quickChipData.IsQuickChipEnabledInConfig)
                {
                    // Pre-read or quick-chip mode takes precedence over the tip setting: tip and
                    // non-tip sales get the same pipeline.
                    if (quickChipData.PreRead || quickChipData.QuickChip)
                    {
                        return _standardPRQCCardSalePipeline;
                    }
                }

                if (quickChipData != null && quickChipData.IsQuickChipEnabledInConfig)
                {
                    // Example: flag on, quick chip enabled in config, PreRead and QuickChip both
                    // false, tips allowed, gives the standalone quick-chip tip pipeline.
                    if (isTipAllowed)
                        return _standardStandaloneQCTipCardSalePipeline;
                    
                    return _standardStandaloneQCCardSalePipeline;
                
                }

                // Reached when quick-chip data is null or quick chip is not enabled in config.
                if (isTipAllowed)
                    return _standardCardSalewithTipEnabled;

                return _standardCardSalePipeline;
            }

            return _cardSalePipeline;
        }
    }
}
