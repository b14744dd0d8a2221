/*
 * Builds Ingenico form-display requests, sends them over the pin pad transport and returns the
 * text the device sends back. Every public FormEntryAsync overload ends in the nine-argument
 * version. That version puts form fields, hide/show markers and the non-line-display update items
 * into one request string, then either writes it without reading a reply or writes it and reads
 * one. Update items whose Id contains "linedisplay" are held back and sent afterwards through
 * UpdateTextAsync, and that reply then replaces the form reply. A reply that does not begin with
 * the form prefix is first handed to the EMV tag handler, which the constructor builds on the same
 * transport.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Commands
{
    public class IngenicoFormEntry : IFormEntry
    {
        /// <summary>
        /// Read timeout in milliseconds for replies that need a person to act on the pad; reads
        /// that need no input use 500 ms instead.
        /// </summary>
        protected const int UserInputTimeout = 60000;
        private const int DefaultDelay = 1000;
        protected IPinPadTransport Transport { get; set; }
        protected GetIngenicoEMVTagResponse GetIngenicoEMVTagResponse { get; set; }

        public IngenicoFormEntry(IPinPadTransport transport)
        {
            Transport = transport;
            // The EMV tag handler is given the same transport as the form commands.
            GetIngenicoEMVTagResponse = new GetIngenicoEMVTagResponse(transport);
        }

        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput = false)
        {
            return FormEntryAsync(formName, updateTextItems, waitForInput, CancellationToken.None);
        }
        
        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput,
            CancellationToken cancellationToken)
        {
            // Passes the items as update items rather than form-entry items, so any item whose Id
            // contains "linedisplay" takes the separate UpdateTextAsync path.
            return FormEntryAsync(formName, null, null, null, waitForInput, updateTextItems, cancellationToken);
        }

        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems,
            string[] hideButtonIds, string[] showButtonIds, bool waitForInput = false)
        {
            return FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, CancellationToken.None, waitForInput);
        }

        public Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems,
            string[] hideButtonIds, string[] showButtonIds, CancellationToken cancellationToken, bool waitForInput = false)
        {
            return FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, null,
                cancellationToken);
        }

        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems,
            string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems,
            string[] hideImageIds = null, string[] showImageIds = null)
        {
                return await FormEntryAsync(formName, formEntryTextItems, hideButtonIds, showButtonIds, waitForInput, updateTextItems, CancellationToken.None, hideImageIds, showImageIds);
        }

        /// <summary>
        /// The result is the reply text after the "24." prefix and its one-character status. For
        /// example, a reply of "24.0ABC" returns "ABC", while "24.2" throws with s=2; with
        /// waitForInput false the method returns null instead.
        /// </summary>
        public async Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems,
            string[] hideButtonIds, string[] showButtonIds, bool waitForInput, List<UpdateTextItem> updateTextItems,
            CancellationToken cancellationToken, string[] hideImageIds = null, string[] showImageIds = null)
        {
            // Each item adds a field separator, a type letter, its Id, a comma and its text. For
            // example, form "tpsel.k3z" with button sel1 "Credit" that is also shown gives
            // "24.tpsel.k3z<FS>Bsel1,Credit<FS>Bsel1,S".
            var request = new StringBuilder("24.");
            request.Append(formName);
            if (formEntryTextItems != null)
            {
                foreach (var updateTextItem in formEntryTextItems)
                {
                    request.Append(PinPadTransport.StringFs);
                    switch (updateTextItem.Type)
                    {
                        case UpdateTextItem.ControlType.TextField:
                            request.Append("T");
                            break;
                        case UpdateTextItem.ControlType.Button:
                            request.Append("B");
                            break;
                        case UpdateTextItem.ControlType.Image:
                            request.Append("I");
                            break;
                    }
                    request.Append(updateTextItem.Id);
                    request.Append(",");
                    request.Append(updateTextItem.Text);
                }
            }
            if (hideButtonIds != null)
            {
                HideElements(hideButtonIds, request, "B");
            }

            if (showButtonIds != null)
            {
                ShowElements(showButtonIds, request, "B");
            }

            if (hideImageIds != null)
            {
                HideElements(hideImageIds, request, "I");
            }

            if (showImageIds != null)
            {
                ShowElements(showImageIds, request, "I");
            }

            // Collects update items for the separate line-display command; the Id match is a
            // case-sensitive substring test.
            List<UpdateTextItem> linedisplay = new List<UpdateTextItem>();

            if (updateTextItems != null)
            {
                for (int i = 0; i < updateTextItems.Count; i++)
                {
                    if(updateTextItems[i].Id.Contains("linedisplay"))
                    {
                        linedisplay.Add(updateTextItems[i]);
                    }
                    else
                    {
                        // Non-line-display update items are appended after all hide/show markers,
                        // in list order.
                        request.Append(PinPadTransport.StringFs);
                        switch (updateTextItems[i].Type)
                        {
                            case UpdateTextItem.ControlType.TextField:
                                request.Append("T");
                                break;
                            case UpdateTextItem.ControlType.Button:
                                request.Append("B");
                                break;
                        }
                        request.Append(updateTextItems[i].Id);
                        request.Append(',');
                        request.Append(updateTextItems[i].Text);
                    }   
                }
            }

            byte[] response = null;

            // Only a wait with no line-display items counts as a real input wait: it gets the 60 s
            // timeout and lets read failures propagate. A wait that has line-display items reads
            // for 500 ms and ignores a failed read, so the line-display update still goes out.
            var waitForFormEntryInput = waitForInput && linedisplay.Count == 0;
            if (waitForInput)
            {
                // Retrieve input from the form entry, input, or keypad.
                try
                {
                    response = await Transport.WriteReadPacketAsync(request.ToString(), waitForFormEntryInput ? UserInputTimeout : 500, cancellationToken);
                    // A reply without the prefix is handed to the EMV handler but kept, so unless
                    // line-display items replace it, the prefix check below then rejects it.
                    if (!response.ToAsciiString().StartsWith("24.")) // Command responses are not complete sometimes.
                    {
                        await CheckNonFormEntryCommandResponse(response);
                    }
                }
                catch (Exception)
                {
                    // Non input commands timeout
                    if (waitForFormEntryInput)
                    {
                        // If we're waiting on input from the form entry, throw the exception up
                        throw;
                    }
                }
            }
            else
            {
                // On this path no reply is read and any collected line-display items are not sent.
                await Transport.WritePacketAsync(request.ToASCIIBytes(), true, cancellationToken);
                return null;
            }

            if (linedisplay.Count > 0)
            {
                // waitForInput is true here because the false case has already returned, so
                // UpdateTextAsync reads with the 60 s timeout and rethrows failures. Its reply
                // replaces the form reply, even a null one left by an ignored timeout, and goes
                // through the same checks below.
                response = await UpdateTextAsync(linedisplay, waitForInput);
            }

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 24. response is null");
            }

            // The reply needs the three-character prefix plus one status character, so anything
            // under 4 bytes is rejected before any Substring call.
            if (response.Length < "24.".Length + 1)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"IngenicoRBA or IngenicoUPP 24. invalid response length l={response.Length}");
            }

            string checkResponse = response.ToAsciiString();
            if (!checkResponse.StartsWith("24."))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : IngenicoRBA or IngenicoUPP 24. invalid response r={checkResponse.Substring(0, 2)}");
            }

            // The single character after the prefix is the status; only "0" counts as success.
            var reason = checkResponse.Substring("24.".Length, 1);
            if (reason != "0")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.TransactionFailed} : IngenicoRBA or IngenicoUPP 24. error response s={reason}");
            }

            return checkResponse.Substring("24.".Length + 1);
        }

        /// <summary>
        /// Appends one ",S" marker per Id, using the type letter the caller passes ("B" for
        /// buttons, "I" for images).
        /// </summary>
        private static void ShowElements(string[] showButtonIds, StringBuilder request, string FormEntryCommandButtonItem)
        {
            foreach (string id in showButtonIds)
            {
                request.Append(PinPadTransport.StringFs);
                request.Append(FormEntryCommandButtonItem);
                request.Append(id);
                request.Append(",");
                request.Append("S");
            }
        }

        /// <summary>
        /// Same layout with ",H". Hide markers are appended before show markers, so an Id found in
        /// both lists gets its show marker later in the request.
        /// </summary>
        private static void HideElements(string[] hideButtonIds, StringBuilder request, string FormEntryCommandButtonItem)
        {
            foreach (string id in hideButtonIds)
            {
                request.Append(PinPadTransport.StringFs);
                request.Append(FormEntryCommandButtonItem);
                request.Append(id);
                request.Append(",");
                request.Append("H");
                
            }
        }

        /// <summary>
        /// Sends the "70." update command built from the given items, with FS between items but
        /// none before the first, unlike the form request. An empty list sends the bare prefix.
        /// When not waiting, the read uses 500 ms and any failure returns null; when waiting, it
        /// uses the 60 s timeout and rethrows.
        /// </summary>
        public async Task<byte[]> UpdateTextAsync(List<UpdateTextItem> items, bool waitForInput)
        {
            StringBuilder request = new StringBuilder("70.");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    request.Append(PinPadTransport.StringFs);
                }
                switch(items[i].Type)
                {
                    case UpdateTextItem.ControlType.TextField:
                        request.Append("T");
                        break;
                    case UpdateTextItem.ControlType.Button:
                        request.Append("B");
                        break;
                }
                request.Append(items[i].Id);
                request.Append(',');
                request.Append(items[i].Text);
            }
            try
            {
                return await Transport.WriteReadPacketAsync(request.ToString(), waitForInput ? UserInputTimeout : 500);
            }
            catch (Exception)
            {
                // Non input commands timeout
                if (!waitForInput)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace how non-form replies are handled; by default the
        /// reply goes to the EMV tag handler with its flag set to false.
        /// </summary>
        protected virtual async Task CheckNonFormEntryCommandResponse(byte[] response)
        {
            await GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(response, false);
        }
    }
}
