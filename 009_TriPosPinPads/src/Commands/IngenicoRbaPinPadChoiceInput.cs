/*
 * Shows choice, yes/no, currency-conversion and amount-confirmation screens on an Ingenico pad by
 * filling named form fields and buttons, then turns the returned key or button value into a
 * result. Each screen builds a list of UpdateTextItem entries, with prompts passed through the
 * display's SpacesForInvalidCharacters. The list goes to the injected IFormEntry as form-entry
 * items with waitForInput true. A returned Esc string becomes a Cancelled PinPadException. The
 * FormEntryAsync overloads pass straight through to the same IFormEntry, adding
 * CancellationToken.None where the caller gives no token.
 */
using System.Collections.Generic;
using TriPos.PinPads.Display;
using TriPos.PinPads.Ingenico;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Resources;
using System;
using System.Threading;
using TriPos.PinPads.Transport;
using System.Linq;
using TriPos.PinPads.Ingenico.Messages;
using TriPos.Shared.Logging;


namespace TriPos.PinPads.Commands
{
    public class IngenicoRbaPinPadChoiceInput : IChoiceFormEntry, IFormEntry
    {
        /// <summary>
        /// Receives every form call; it is protected and not readonly, so a subclass can reassign
        /// it.
        /// </summary>
        protected IFormEntry _ingenicoFormEntry;
        protected readonly IPinPadDisplay _ingenicoPinPadDisplay;

        public IngenicoRbaPinPadChoiceInput(IFormEntry ingenicoFormEntry, IPinPadDisplay ingenicoPinPadDisplay)
        {
            _ingenicoFormEntry = ingenicoFormEntry;
            _ingenicoPinPadDisplay = ingenicoPinPadDisplay;
        }

        /// <summary>
        /// Buttons fill from the end of the sel range: choiceStart is maximumChoices minus the
        /// number of choices, floored at 0. For example, maximumChoices 4 with two choices gives
        /// choiceStart 2, so sel3 and sel4 show choices[0] and choices[1], and a reply of "4" maps
        /// to 4 - 2 - 1 = 1. With more choices than maximumChoices, choiceStart is 0 and only the
        /// first maximumChoices are shown.
        /// </summary>
        public virtual async Task<int> GetChoiceAsync(string prompt, string[] choices, int maximumChoices)
        {
            int choiceStart = maximumChoices - choices.Length;
            if (choiceStart < 0)
            {
                choiceStart = 0;
            }

            List<UpdateTextItem> updateTextItems = new List<UpdateTextItem>();
            List<string> showButtonIds = new List<string>();
            for (int i = choiceStart; i < maximumChoices; i++)
            {
                updateTextItems.Add(new UpdateTextItem
                {
                    Id = "sel" + (i + 1),
                    Text = choices[i - choiceStart],
                    Type = UpdateTextItem.ControlType.Button
                });
                showButtonIds.Add("sel" + (i + 1));
            }

            updateTextItems.Add(new UpdateTextItem
            {
                Id = "promptline1",
                Text = _ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt),
                Type = UpdateTextItem.ControlType.TextField
            });
            
            // Avoid Intellect command reliability issues.  Send a message but don't wait for a response.
            await Task.Delay(100).ConfigureAwait(false);

            // Uses the overload that treats the list as form-entry items, so the buttons and
            // prompt go into the form request itself, followed by a show marker for each button.
            var result = await _ingenicoFormEntry.FormEntryAsync("tpsel.k3z", updateTextItems, null, showButtonIds.ToArray(), true).ConfigureAwait(false);
            string confirmation = result;
            if (confirmation == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
            }

            // int.Parse throws a FormatException for any non-numeric reply other than Esc.
            var selecion  = int.Parse(confirmation) - choiceStart - 1;
            return selecion;
        }

        public virtual async Task<bool> GetYesNoAsync(string prompt)
        {
            // A carriage return from the Enter key counts as yes, alongside "Y".
            string enterButtonValue = '\r'.ToString();
            List<UpdateTextItem> updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem
                {
                    Id = "promptline1",
                    Text = _ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt),
                    Type = UpdateTextItem.ControlType.TextField
                }
            };
            
            string confirmation = await _ingenicoFormEntry.FormEntryAsync("tpyesno.k3z", updateTextItems, null, null, true);
            if (confirmation == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
            }

            // Any reply other than Esc, "Y" or carriage return gives false.
            return confirmation == "Y" || confirmation == enterButtonValue;
        }

        /// <summary>
        /// currencyCodes and currencyAmount each need at least two entries, since index 1 of both
        /// and index 0 of the amounts are read. Only currencyCodes[1] is shown, and the first
        /// button is always labelled USD.
        /// </summary>
        public virtual async Task<int> GetYesNoDCCAsync(string prompt, string conversionRate, string [] currencyCodes, string [] currencyAmount, string markUp)
        {
            string enterButtonValue = '\r'.ToString();
            List<UpdateTextItem> updateTextItems = new List<UpdateTextItem>();
            List<string> showButtonIds = new List<string>();
            updateTextItems.Add(new UpdateTextItem
            {
                Id = "PROMPTLINE1",
                Text = _ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt),
                Type = UpdateTextItem.ControlType.TextField
            });

            updateTextItems.Add(new UpdateTextItem
            {
                Id = "PROMPTLINE2",
                Text = _ingenicoPinPadDisplay.SpacesForInvalidCharacters("1 USD = " + conversionRate + " " + currencyCodes[1]),
                Type = UpdateTextItem.ControlType.TextField
            });

            // The markup line is left out only when markUp is exactly "0"; a value such as "0.0"
            // still shows it.
            if (markUp != "0")
            {
                updateTextItems.Add(new UpdateTextItem
                {
                    Id = "PROMPTLINE3",
                    Text = _ingenicoPinPadDisplay.SpacesForInvalidCharacters("Includes a " + markUp  + "% markup"),
                    Type = UpdateTextItem.ControlType.TextField
                });
            }

            updateTextItems.Add(new UpdateTextItem
            {
                Id = "dcc1",
                Text = "USD <br>" + currencyAmount[0],
                Type = UpdateTextItem.ControlType.Button
            });
            // Both conversion buttons are listed for showing as well as given text, so the form
            // request carries an explicit show marker for each.
            showButtonIds.Add("dcc1");

            updateTextItems.Add(new UpdateTextItem
            {
                Id = "dcc2",
                Text = currencyCodes[1] + "<br>" + currencyAmount[1],
                Type = UpdateTextItem.ControlType.Button
            });
            showButtonIds.Add("dcc2");

            
        // Avoid Intellect command reliability issues.  Send a message but don't wait for a response.
            await Task.Delay(100).ConfigureAwait(false);
            var results = await _ingenicoFormEntry.FormEntryAsync("TPDCC.k3z", updateTextItems, null, showButtonIds.ToArray(), true)
                                                    .ConfigureAwait(false);
            string confirmation = results;

            if (confirmation == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
            }

            // The reply is read as a 1-based button number, so "2" gives 1 and "1" gives 0;
            // Convert.ToInt32 throws on non-numeric text.
            int response = Convert.ToInt32(confirmation) - 1;
            return response;
        }

        /// <summary>
        /// The amount is formatted with the current culture's currency format, e.g. 12.5 becomes
        /// "$12.50" under en-US, and is appended to the prompt before the yes/no screen is shown.
        /// </summary>
        public virtual async Task<bool> GetConfirmAmountAsync(string prompt, decimal amount)
        {
            bool result = await GetYesNoAsync(prompt + " " + amount.ToString("C"));
            return result;
        }

        /// <summary>
        /// Same screen and result as GetConfirmAmountAsync.
        /// </summary>
        public async Task<bool> GetDCCAmountAsync(string prompt, decimal amount)
        {
            bool result = await GetYesNoAsync(prompt + " " + amount.ToString("C"));
            return result;
        }

        /// <summary>
        /// Always passes CancellationToken.None, so this call cannot be cancelled.
        /// </summary>
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, updateTextItems, waitForInput, CancellationToken.None);
            return results;
        }

        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput = false)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, CancellationToken.None, waitForInput);
            return results;
        }

        /// <summary>
        /// Unlike the concrete overload, this one has no defaults for the image lists; callers must
        /// pass both, and null is allowed.
        /// </summary>
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems, string[] hideImageIds, string[] showImageIds)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, updateTextItems, CancellationToken.None, hideImageIds, showImageIds);
            return results;

        }

        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput, CancellationToken cancellationToken)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, updateTextItems, waitForInput, cancellationToken);
            return results;
        }

        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, CancellationToken cancellationToken, bool waitForInput = false)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, cancellationToken, waitForInput);
            return results;
        }

        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems, CancellationToken cancellationToken, string[] hideImageIds, string[] showImageIds)
        {
            var results = await _ingenicoFormEntry.FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, updateTextItems, cancellationToken, hideImageIds, showImageIds);
            return results;
        }
    }
}
