using System;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Base class for initiating beginning emv events
    /// </summary>
    public abstract class BeginningEventArgs : EventArgs
    {
        /// <summary>
        /// New events start as USA, English and US dollars. Callers in other regions must overwrite
        /// all three.
        /// </summary>
        protected BeginningEventArgs(BeginningEventAction action)
        {
            Action = action;
            CountryCode = CountryCode.Usa;
            LanguageCode = LanguageCode.English;
            CurrencyCode = CurrencyCodeDto.Usd;
        }

        /// <summary>
        /// Gets or sets the action routine related to this request.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public BeginningEventAction Action { get; set; }

        /// <summary>
        /// Gets or sets the prompt.
        /// </summary>
        /// <value>
        /// The prompt.
        /// </value>
        public string Prompt { get; set; }

        /// <summary>
        /// Gets or sets the decline prompt.
        /// </summary>
        /// <value>
        /// The decline prompt.
        /// </value>
        public string DeclinePrompt { get; set; }

        /// <summary>
        /// Gets or sets the type of the payment.
        /// </summary>
        /// <value>
        /// The type of the payment.
        /// </value>
        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Unlike PaymentType, this has no constructor default, so it takes the enum's zero value
        /// unless set.
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>
        /// The country code.
        /// </value>
        public CountryCode CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the language code.
        /// </summary>
        /// <value>
        /// The language code.
        /// </value>
        public LanguageCode LanguageCode { get; set; }

        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        /// <value>
        /// The currency code.
        /// </value>
        public CurrencyCodeDto CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [quick chip enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [quick chip enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool QuickChipEnabled { get; set; }

        /// <summary>
        /// These flags are false unless the caller sets them.
        /// </summary>
        public bool IsPreReadTransaction { get; set; }

        public bool IsEmvAuthorizationConfirmation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this instance is canada processor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is canada processor; otherwise, <c>false</c>.
        /// </value>
        public bool IsCanadaProcessor { get; set; }

        public bool IsFullRefundEnabled { get; set; }

        public string TerminalCapability { get; set; }

        public bool IsFleetEnabled { get; set; }

        /// <summary>
        /// Takes the enum's zero value unless set.
        /// </summary>
        public ProcessorName ProcessorName { get; set; }
    }
}
