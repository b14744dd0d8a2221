using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
    /// <summary>
    /// This class can be used to digest the current lane context and PinPad configuration to determine
    /// which features are supported on a given PinPad for a given Lane.
    /// 
    /// For example, although an old USA-based PinPad may not support contact EMV card entry, an updated
    /// configuration may add support for this Lane feature on a given PinPad.
    /// </summary>
    public class ConfigurationDigest : IConfigurationDigest
    {
        /// <summary>
        /// Builds the allowed entry methods as a flag set, each flag added only when both
        /// configuration and the PinPad allow it; starts empty as NotSpecified.
        /// </summary>
        public CardDataEntryMethods GetAllowedEntryMethods(ILaneContext laneContext)
        {
            var allowedEntryMethods = CardDataEntryMethods.None;
            allowedEntryMethods = AddKeyedIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactIccIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactlessMsdIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactlessIccIfAllowed(allowedEntryMethods, laneContext);
            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddKeyedIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.PinPad.IsManualEntryAllowed && laneContext.PinPad.CanDoKeyedCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.Keyed;
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactIccIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            // Contact ICC is allowed when EMV is supported and the PinPad can read contact ICC.
            if (laneContext.Config.Transaction.IsEmvSupported)
            {
                if (laneContext.PinPad.CanDoContactIccCardEntry)
                {
                    allowedEntryMethods |= CardDataEntryMethods.ContactIcc;
                }
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactlessMsdIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.PinPad.IsContactlessMsdEntryAllowed && laneContext.PinPad.CanDoContactlessMsdCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessMsd;
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactlessIccIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            // Contactless ICC needs EMV support and PinPad ability, then either the PinPad setting
            // or the store setting may enable it.
            if (laneContext.Config.Transaction.IsEmvSupported && laneContext.PinPad.CanDoContactlessIccCardEntry)
            {
                if (laneContext.Config.PinPad.IsContactlessEmvEntryAllowed ||
                    laneContext.StoreConfiguration.ContactlessEmvEnabled.GetValueOrDefault())
                {
                    allowedEntryMethods |= CardDataEntryMethods.ContactlessIcc;
                }

            }

            return allowedEntryMethods;
        }
    }
}
