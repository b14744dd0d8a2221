/*
 * Wraps another choice-form engine to put prompts, selection lists, yes/no questions and
 * currency-conversion choices on the pin pad. Every FormEntryAsync overload forwards to the
 * wrapped engine. The overloads without a token pass CancellationToken.None. GetChoiceAsync,
 * GetYesNoAsync and GetYesNoDCCAsync each build text items, show a named form and wait for input.
 * Each then strips line-ending characters from the reply and turns Esc into a cancellation
 * exception before mapping the rest to a result. GetConfirmAmountAsync adds the amount to its
 * prompt and reuses the yes/no path.
 */
using System;
using TriPos.PinPads.Commands;
using TriPos.PinPads.Display;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Ingenico.UPPDevice
{
    public class IngenicoS4000PinPadChoiceInput : IChoiceFormEntry
    {
        /// <summary>
        /// Form engine that every call is delegated to; apart from the display, the wrapper keeps
        /// no other state.
        /// </summary>
        private IChoiceFormEntry _choiceFormEntry;
        /// <summary>
        /// Used to pass prompt text through SpacesForInvalidCharacters before it is sent to a form.
        /// </summary>
        private IPinPadDisplay _pinpadDisplay;
        
        public IngenicoS4000PinPadChoiceInput(IChoiceFormEntry choiceFormEntry, IPinPadDisplay pinpadDisplay)
        {
            _choiceFormEntry = choiceFormEntry;
            _pinpadDisplay = pinpadDisplay;
        }

        /// <summary>
        /// Without a token, the caller has no way to cancel the wait for input.
        /// </summary>
        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput)
        {
            return _choiceFormEntry.FormEntryAsync(formName, updateTextItems, waitForInput, CancellationToken.None);
        }
        
        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput = false)
        {
            return _choiceFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, CancellationToken.None, waitForInput);
        }

        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems, string[] hideImageIds, string[] showImageIds)
        {
            return _choiceFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, updateTextItems, CancellationToken.None, hideImageIds, showImageIds);
        }

        /// <summary>
        /// The token-taking overloads await the inner call and return its reply string unchanged.
        /// </summary>
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput, CancellationToken cancellationToken)
        {
            string responseMessage = await _choiceFormEntry.FormEntryAsync(formName, updateTextItems, waitForInput, cancellationToken);
            return responseMessage;
        }
        
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, CancellationToken cancellationToken, bool waitForInput = false)
        {
             string responseMessage = await _choiceFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, cancellationToken, waitForInput);
             return responseMessage;
        }
        
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems, CancellationToken cancellationToken, string[] hideImageIds, string[] showImageIds)
        {
            string responseMessage = await _choiceFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, updateTextItems, cancellationToken, hideImageIds, showImageIds);
            return responseMessage;
        }

        public async Task<int> GetChoiceAsync(string prompt, string[] choices, int maximumChoices)
        {
            // The prompt goes on promptline1 and the choices on one comma-separated LIST, e.g.
            // {"Credit","Debit"} becomes "Credit,Debit"; the choice text itself is not cleaned.
            var updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem { Id = "promptline1", Text = _pinpadDisplay.SpacesForInvalidCharacters(prompt), Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem { Id = "LIST", Text = string.Join(",", choices), Type = UpdateTextItem.ControlType.TextField }
            };

            // Waits for a selection with no buttons hidden or shown and with no cancellation
            // token.
            var responseMessage = await _choiceFormEntry.FormEntryAsync("tpsel.k3z", updateTextItems, null, null, true).ConfigureAwait(false);
            
            var response = responseMessage;
            // Enter characters are removed anywhere in the reply, so only the selection code is
            // compared and parsed.
            response = response.Replace(new byte[] { KeyboardCodes.Enter }.ToAsciiString(), "");

            // A cancel by the user gets its own error code, so callers can tell it apart from a
            // malformed reply.
            if (response == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, Shared.Resources.ErrorMessages.TransactionCancelled);
            }

            // At least two characters are needed because the first one is skipped before the
            // number is parsed.
            if (response.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, Shared.Resources.ErrorMessages.InvalidResponse);
            }

            var _choice = 0;

            // Parses everything after the first character: a reply of "13" gives 3, which is
            // returned as the zero-based index 2.
            if (!int.TryParse(response.Substring(1), out _choice))
            {
                throw new PinPadException(PinPadErrorCode.Error, Shared.Resources.ErrorMessages.InvalidResponse);
            }
            return (_choice - 1);
        }

        public Task<bool> GetConfirmAmountAsync(string prompt, decimal totalAmount)
        {
            // The amount uses the current culture's currency format, e.g. 12.5 becomes "$12.50"
            // under en-US.
            return GetYesNoAsync(prompt + " " + totalAmount.ToString("C"));
        }

        public async Task<bool> GetYesNoAsync(string prompt)
        {
            var enterButtonValue = TriPos.Shared.Extensions.Extensions.ToAsciiString(new byte[] { KeyboardCodes.Enter });

            var updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem { Id = "promptline1", Text = _pinpadDisplay.SpacesForInvalidCharacters(prompt), Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem { Id = "LIST", Text = "Yes, No", Type = UpdateTextItem.ControlType.TextField}
            };

            string responseMessage = await _choiceFormEntry.FormEntryAsync("tpyesno.k3z", updateTextItems, null, null, true);
            var response = responseMessage;
            response = response.Replace(TriPos.Shared.Extensions.Extensions.ToAsciiString(new byte[] { KeyboardCodes.Enter }), "");

            if (response == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, Shared.Resources.ErrorMessages.TransactionCancelled);
            }
            // A reply of "11" is read as Yes, the first entry of the LIST.
            return response == "11" || response == enterButtonValue;
        }
        
        /// <summary>
        /// currencyCodes needs an entry at index 1 and currencyAmount entries at 0 and 1, or
        /// indexing throws; index 0 of currencyAmount is the USD amount.
        /// </summary>
        public async Task<int> GetYesNoDCCAsync(string prompt, string conversionRate, string[] currencyCodes, string[] currencyAmount, string markUp)
        {
            var updateTextItems = new List<UpdateTextItem>();
            
            updateTextItems.Add(new UpdateTextItem {
                Id = "PROMPTLINE1",
                Text = _pinpadDisplay.SpacesForInvalidCharacters(prompt),
                Type = UpdateTextItem.ControlType.TextField
            });
            updateTextItems.Add(new UpdateTextItem {
                Id = "PROMPTLINE2",
                Text = _pinpadDisplay.SpacesForInvalidCharacters("1 USD = " + conversionRate + " " + currencyCodes[1]),
                Type = UpdateTextItem.ControlType.TextField
            });
            // Only the exact string "0" hides the markup line; "0.0" would still show it.
            if (markUp != "0")
            {
                updateTextItems.Add(new UpdateTextItem
                {
                    Id = "PROMPTLINE3", 
                    Text = _pinpadDisplay.SpacesForInvalidCharacters("Includes a " + markUp + "% markup"),
                    Type = UpdateTextItem.ControlType.TextField
                });
            }
            // For amounts "10.00" and "9.20" with code "EUR", the list reads "USD 10.00 ,EUR
            // 9.20".
            updateTextItems.Add(new UpdateTextItem
            {
                Id = "LIST",
                Text = "USD " + currencyAmount[0] + " ," + currencyCodes[1] + " " + currencyAmount[1],
                Type = UpdateTextItem.ControlType.TextField
            });
            await Task.Delay(100).ConfigureAwait(false);

            string responseMessage = await _choiceFormEntry.FormEntryAsync("TPDCC.k3z", updateTextItems, null, null, true).ConfigureAwait(false);
            var response = responseMessage;
            // Unlike the other prompts, only carriage returns are stripped here.
            response = response.Replace("\r", "");

            if (response == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, Shared.Resources.ErrorMessages.TransactionCancelled);
            }
            // Maps "11" (the USD entry) to 0 and "12" (the foreign currency) to 1; any other reply
            // that isn't Esc gives 2.
            if (response == "11")
            {
                return 0;
            }
            else if (response == "12")
            {
                return 1;
            }
            return 2;
        }
    }
}
