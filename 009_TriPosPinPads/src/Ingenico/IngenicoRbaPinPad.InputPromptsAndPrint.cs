/*
 * Lazily builds the pin pad's prompt table and input-format table, and covers several device
 * interactions: the PIN-bypass check on EMV tags, a cashback entry loop, receipt printing, and
 * turning failed on-demand card reads into exceptions. The two tables live in shared fields that
 * are filled once and then reused. Every DefaultFormatType used by a prompt entry is also a key in
 * the format table, so the two tables are meant to be read together. Printing is a write-then-read
 * exchange: it sends one "91." packet and reads one reply, whose status character decides between
 * success and an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Extensions;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Fills InputPrompts with one entry per supported prompt type. Each entry carries a device
        /// prompt index, minimum and maximum entry lengths, whether letters are allowed, a default
        /// input format and the character shown while typing. The table is built only once, so the
        /// isCanada value passed on the first call is the only one that ever counts.
        /// </summary>
        protected override void LoadInputPrompts(bool isCanada)
        {
            // A table that is already loaded is kept as it is. A later call with a different
            // isCanada value therefore does not rebuild the ZipCode entry.
            if (InputPrompts != null) return;

            // Notes on the entries: ZipCode accepts letters only when IsUppDevice() is true and
            // isCanada is set; otherwise it is numeric with 5 to 10 entries. Vin and UnitNumber
            // are fixed length (10 and 4), since their minimum equals their maximum. UnitNumber is
            // the only entry that echoes '*' instead of '0'. Entries with MinEntries 0, such as
            // the amount prompts, accept an empty entry. The Amount, PostalCode, NumericOrAlpha
            // and Numeric formats used here must stay keys of the format table.
            InputPrompts = new Dictionary<InputPromptType, Prompt>
            {
                {
                    InputPromptType.CashbackAmount,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.CashbackAmount,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Amount,
                        PromptIdx = 301,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.TipAmount,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.TipAmount,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Amount,
                        PromptIdx = 16,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.ExtraCharge,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.ExtraCharge,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Amount,
                        PromptIdx = 19,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.ZipCode,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.ZipCode,
                        IsAlphaNumeric = IsUppDevice() && isCanada,
                        MinEntries = 5,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 251,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.Vin,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.Vin,
                        IsAlphaNumeric = false,
                        MinEntries = 10,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.NumericOrAlpha,
                        PromptIdx = 1,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.UnitNumber,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.UnitNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 4,
                        MaxEntries = 4,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 302,
                        DisplayChar = '*',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter1,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter1,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 20,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 242,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter2,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter2,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 236,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter3,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter3,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 8,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 237,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter4,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter4,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 8,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 238,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter5,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter5,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 239,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter6,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter6,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 303,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter7,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter7,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 20,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 304,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter8,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter8,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 306,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.RetailCustomParameter9,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.RetailCustomParameter9,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 305,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter1,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter1,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 20,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 307,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter2,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter2,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 6,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 308,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter3,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter3,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 309,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter4,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter4,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 310,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter5,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter5,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        PromptIdx = 311,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.LodgingCustomParameter6,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.LodgingCustomParameter6,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 312,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.CustomParameter1,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.CustomParameter1,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 2,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 313,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.CustomParameter2,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.CustomParameter2,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 314,
                        DisplayChar = '0',
                    }
                },
                {
                    InputPromptType.CustomParameter3,
                    new IngenicoRbaInputPrompt
                    {
                        PromptType = InputPromptType.CustomParameter3,
                        IsAlphaNumeric = true,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.PostalCode,
                        PromptIdx = 315,
                        DisplayChar = '0',
                    }
                }
            };
        }

        /// <summary>
        /// Fills the inputFormats field that maps each InputFormatType to a device format index.
        /// Like the prompt table, it is built once and then left untouched.
        /// </summary>
        private void LoadInputFormats()
        {
            // The null check keeps this method idempotent, so calling it more than once keeps the
            // existing dictionary instead of replacing it.
            if (inputFormats != null) return;

            // Only the Amount format sets its own MaxEntries (8). The other formats leave that
            // property at its default. Date and Dynamic appear here but are not the default format
            // of any prompt in the prompt table.
            inputFormats = new Dictionary<InputFormatType, IngenicoRbaInputFormat>
            {
                {
                    InputFormatType.PostalCode,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 2
                    }
                },
                {
                    InputFormatType.Date,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 1
                    }
                },
                {
                    InputFormatType.Dynamic,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 25
                    }
                },
                {
                    InputFormatType.Amount,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 3,
                        MaxEntries = 8
                    }
                },
                {
                    InputFormatType.NumericOrAlpha,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 7
                    }
                },
                {
                    InputFormatType.Numeric,
                    new IngenicoRbaInputFormat
                    {
                        FormatIdx = 11
                    }
                },
            };
        }

        /// <summary>
        /// Sets pinByPassed to true only when the EMV data shows that PIN was bypassed and not
        /// required. It never sets the flag back to false, so the caller's earlier value survives
        /// every other case.
        /// </summary>
        public override void GetPinByPassedFlag(TlvCollection keyValuePairs, ref bool pinByPassed)
        {
            // Both tags must be present before either is read, which avoids a lookup of a missing
            // key. For example, PinByPassed "1" with PinRequired "0" sets the flag. PinByPassed
            // "1" with PinRequired "1", or a missing PinRequired tag, leaves the flag unchanged.
            if (keyValuePairs != null && keyValuePairs.ContainsKey(EmvTag.PinByPassed) && keyValuePairs.ContainsKey(EmvTag.PinRequired))
                if (keyValuePairs[EmvTag.PinByPassed].ToAsciiString() == "1" && keyValuePairs[EmvTag.PinRequired].ToAsciiString() == "0") //PIN was bypassed and PIN was not required
                    pinByPassed = true;
        }

        /// <summary>
        /// Prompts for a cashback amount and repeats the prompt until the value is within the
        /// allowed maximum and is a multiple of the allowed increment. It returns 0 without
        /// prompting when the event args are null or their action is anything other than Continue.
        /// </summary>
        public override async Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs)
        {
            decimal cashbackAmount = default;

            // Null event args are replaced with Skip args, so a caller that passes nothing gets 0
            // back instead of a prompt.
            getCashbackEntryBeginningEventArgs = getCashbackEntryBeginningEventArgs ?? new GetCashbackEntryBeginningEventArgs(BeginningEventAction.Skip);

            // Only Continue leads to the prompt; every other action returns the default amount of
            // 0.
            if (getCashbackEntryBeginningEventArgs.Action != BeginningEventAction.Continue) return cashbackAmount;

            string input;
            decimal amount;

            // The loop ends only on an acceptable value. For example, with MaximumAmount 100 and
            // AmountIncrement 20, an entry of 50 gives a remainder of 10 and the prompt is shown
            // again, while an entry of 60 is accepted.
            do
            {
                // The returned text is parsed as it comes from the device, with no decimal scaling
                // in this method.
                input = await GetInputAsync(16, 25, 0, 10, false, '0').ConfigureAwait(false);
                // A blank or whitespace entry counts as 0. Zero passes both loop checks whenever
                // the maximum is not negative, so an empty entry ends the loop with no cashback.
                // Other input is parsed as an int and then widened to decimal, so "1500" becomes
                // 1500.
                amount = string.IsNullOrWhiteSpace(input) ? 0 : int.Parse(input);
            } while (amount > getCashbackEntryBeginningEventArgs.MaximumAmount || amount % getCashbackEntryBeginningEventArgs.AmountIncrement != 0);

            cashbackAmount = amount;

            return cashbackAmount;
        }

        /// <summary>
        /// Base version that does nothing and completes at once. Its status and interface arguments
        /// are ignored here, and derived pin pads can override it to show a form.
        /// </summary>
        protected virtual async Task DisplaySwitchInterfaceForm(string status, string SwitchInterface)
        {
            //Default implementation.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Sends the text as one print packet and waits for the device's reply. It returns
        /// PrintResult.Default only when the status character after "91." is "0"; every other
        /// outcome throws a PinPadException.
        /// </summary>
        public override async Task<PrintResult> Print(string printData)
        {
            // The cut marker is appended before the packet prefix is added, so it ends up at the
            // very end of the payload.
            printData = AppendCut(printData);

            // The payload is the "91.0" prefix followed directly by the content, with no
            // separator.
            await WritePacketAsync("91.0" + printData).ConfigureAwait(false);

            // The reply is awaited with 60000 passed as the timeout.
            byte[] response = await ReadPacketAsync(60000, true).ConfigureAwait(false);

            // A null reply is turned into a PinPadException instead of being passed on to the
            // ASCII conversion below.
            if (response == null) throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 91. response is null");

            string s = response.ToAsciiString();

            // A reply that does not start with "91." belongs to some other exchange. Its first
            // three characters are put into the message.
            if (!s.StartsWith("91.")) throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP 91. response type={s.Substring(0, "91.".Length)}");

            // The single character right after the "91." prefix is the print status. For example,
            // the reply "91.3" gives "3".
            string result = s.Substring("91.".Length, 1);

            // The description stays empty for any status the switch does not list, so an unknown
            // non-zero code still throws, with a blank description.
            string errorType = "";

            // Maps the known failure codes to readable text for the exception message. "3" becomes
            // "Paper out" and "N" becomes "No Printer found".
            switch (result)
            {
                case "3":
                    errorType = "Paper out";
                    break;
                case "4":
                    errorType = "Printer error";
                    break;
                case "5":
                    errorType = "Request error";
                    break;
                case "N":
                    errorType = "No Printer found";
                    break;
                case "O":
                    errorType = "Input Limit Exceeded";
                    break;
            }

            // Every status other than "0" throws, including codes that have no description. The
            // reply "91.3" therefore ends with a "Paper out" exception.
            if (result != "0") throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPPs 91. response error = {errorType}");

            // Returned only for status "0"; the rest of the reply after the status character is
            // not read.
            return PrintResult.Default;
        }

        /// <summary>
        /// Append the cut command to the printer content.
        /// </summary>
        /// <param name="ContentToPrint"></param>
        /// <returns>Returns the content to print with the Cut command appended.</returns>
        private string AppendCut(string ContentToPrint)
        {
            // The marker is joined straight to the end of the content, so it follows every line of
            // text.
            return ContentToPrint + "<@Cut>";
        }

        /// <summary>
        /// Turns a failed on-demand card read into an exception. Every path through this method
        /// throws, and the card source decides which error code is used.
        /// </summary>
        protected async Task OnDemandCardReadErrorHandler(string onDemandCardReadCommand, string onDemandCardReadSourceSmartCard, string source, string status)
        {
            // This check must come before the general smart-card check below. An unattended
            // terminal reports BadCard for a failed chip read, while an attended one falls through
            // to ChipError.
            if (source == onDemandCardReadSourceSmartCard && isUnattended)
            {
                throw new PinPadException(PinPadErrorCode.BadCard, "IngenicoRBA or IngenicoUPP Unable to read EMV card. No Fall back allowed");
            }

            // A failed chip read on an attended terminal is reported as ChipError.
            if (source == onDemandCardReadSourceSmartCard)
            {
                throw new PinPadException(PinPadErrorCode.ChipError, "IngenicoRBA or IngenicoUPP error reading chip card");
            }

            //Default implementation.
            await Task.FromResult(0);

            // Any other source is reported as an incomplete contactless read, and the message
            // includes the command name and the raw status text.
            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.IncompleteContactlessRead + $" : IngenicoRBA or IngenicoUPP {onDemandCardReadCommand} error s=" + status);
        }
    }
}
