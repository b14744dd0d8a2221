/*
 * Shows a named form on the pin pad and returns a string, with overloads that layer on optional
 * inputs. The first two set only text items. The middle pair adds button ids to hide and show. The
 * last pair adds separate update text items and image ids to hide and show. Each shape has a twin
 * that takes a CancellationToken, so a form can be abandoned.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Ingenico;

namespace TriPos.PinPads.Commands
{
    public interface IFormEntry
    {
        /// <summary>
        /// waitForInput defaults to false here and in the button overloads; the token overload
        /// makes the caller pass it.
        /// </summary>
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput = false);
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> updateTextItems, bool waitForInput, CancellationToken cancellationToken);
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput = false);
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, CancellationToken cancellationToken, bool waitForInput = false);
        /// <summary>
        /// Takes two text lists, formEntryTextItems and updateTextItems, so the same form call can
        /// fill both.
        /// </summary>
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput,
            List<UpdateTextItem> updateTextItems, string[] hideImageIds, string[] showImageIds);
        Task<string> FormEntryAsync(string formName, List<UpdateTextItem> formEntryTextItems, string[] hideButtonIds, string[] showButtonIds, bool waitForInput,
            List<UpdateTextItem> updateTextItems, CancellationToken cancellationToken, string[] hideImageIds, string[] showImageIds);
    }
}
