/*
 * Drives an Ingenico pin pad display by filling named text controls on device forms through
 * IFormEntry. Plain messages go into the promptline1 field of msg.k3z, and scrolling totals go
 * into three amount fields of TPSCROLL.K3Z. Before anything is sent, SpacesForInvalidCharacters
 * replaces every character outside printable ASCII, except line feed, with a space. Values that
 * parse as whole numbers get a leading space. SplitTextForDisplay is a separate word wrapper that
 * works on the same filtered text.
 */
namespace TriPos.PinPads.Display
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Shared.Common;
    using Commands;
    using Ingenico;

    public class IngenicoPinPadDisplay : IPinPadDisplay
    {
        private readonly IFormEntry _formEntry;

        private const string IdleFormWithLogo = "IDLEL.K3Z";
        private const string IdleFormWithPrompt = "IDLEP.K3Z";
        private const string FormName = "msg.k3z";

        public IngenicoPinPadDisplay(IFormEntry formEntry)
        {
            _formEntry = formEntry;
        }

        public string DeviceNumber { get; set; }

        public virtual async Task DisplayTextAsync(string text, Guid requestGuid)
        {
            // add leading space, so when digits are displayed in 
            // the NUM field, the digits are separated from static text preview text.
            int amount;
            // int.TryParse accepts signed whole numbers, so "125" becomes " 125" and "-5" becomes
            // " -5", while "12.50" or "$5" is left unchanged.
            if (int.TryParse(text, out amount))
                text = " " + text;

            var updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem 
                {
                    Id = "promptline1",
                    Text = SpacesForInvalidCharacters(text),
                    Type = UpdateTextItem.ControlType.TextField
                }
            };
            await _formEntry.FormEntryAsync(FormName, updateTextItems).ConfigureAwait(false);
        }

        public Task DisplayMessageAsync(string text, Guid requestGuid)
        {
            return DisplayTextAsync(text, requestGuid);
        }

        /// <summary>
        /// The form shows one text field, so the lines go into it separated by line breaks.
        /// </summary>
        public Task DisplayMultiLineTextAsync(List<string> text, int timeout, Guid requestGuid)
        {
            // The "\n" separators survive SpacesForInvalidCharacters, which keeps line feeds. The
            // timeout is passed on but dropped by the three-argument DisplayTextAsync.
            return DisplayTextAsync(string.Join("\n", text), timeout, requestGuid);
        }

        /// <summary>
        /// Wraps the text by word into at most maximumCount lines of at most maximumLength
        /// characters; a longer word is cut, and what does not fit is dropped.
        /// </summary>
        public string[] SplitTextForDisplay(string text, int maximumLength, int maximumCount, Guid requestGuid)
        {
            var lines = new List<string>();
            // Null, empty or all-whitespace text gives an empty array.
            if (string.IsNullOrWhiteSpace(text))
                return lines.ToArray();

            var line = new StringBuilder();
            // Only spaces separate words, so a line feed stays inside a word and counts toward
            // that word's length.
            foreach (var word in SpacesForInvalidCharacters(text).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var rest = word;
                while (rest.Length > 0)
                {
                    // Room left on the current line, less one for the joining space when the line
                    // already holds text. With maximumLength 10, after "hello" the room is 10 - 5
                    // - 1 = 4, so "wonderful" does not fit and "hello" is flushed first.
                    var room = maximumLength - line.Length - (line.Length > 0 ? 1 : 0);
                    if (rest.Length <= room)
                    {
                        if (line.Length > 0) line.Append(' ');
                        line.Append(rest);
                        rest = string.Empty;
                    }
                    else if (line.Length > 0)
                    {
                        // The word stays in rest and is retried on the now empty line in the next
                        // pass.
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    else
                    {
                        // Only a word longer than a whole empty line reaches here. For example,
                        // "abcdefghijkl" with maximumLength 10 adds "abcdefghij" and carries "kl"
                        // on, where it may share a line with the next word.
                        lines.Add(rest.Substring(0, maximumLength));
                        rest = rest.Substring(maximumLength);
                    }
                }
            }
            if (line.Length > 0)
                lines.Add(line.ToString());

            // Lines are built for the whole text, and the surplus beyond maximumCount is dropped
            // only here.
            return lines.Take(maximumCount).ToArray();
        }

        /// <summary>
        /// Fixed two-second wait, independent of any display call.
        /// </summary>
        public async Task DelayDisplay() => await Task.Delay(2000).ConfigureAwait(false);

        public async Task DisplayTextAsync(string text, int timeout, Guid requestGuid)
        {
            await DisplayTextAsync(text, requestGuid).ConfigureAwait(false);
        }

        public string SpacesForInvalidCharacters(string text)
        {
            // Null or empty input gives null rather than an empty string, and that null is what
            // the form update receives.
            if (string.IsNullOrEmpty(text))
                return null;

            var builder = new StringBuilder();
            foreach (var textCharacter in text)
            {
                // Each character outside space through tilde, apart from line feed, becomes one
                // space, so the length never changes. Tab, carriage return or "é" each turn into a
                // single space.
                if ((textCharacter < ' ' ||
                    textCharacter > '~') && !IsLineBreakCharacter(textCharacter))
                    builder.Append(' ');
                else
                    builder.Append(textCharacter);
            }

            return builder.ToString();
        }

        public virtual async Task ScrollAsync(ScrollingDisplayData scrollingData, Guid requestGuid)
        {
            // The padded amounts are written back into scrollingData through ref, and those padded
            // values are what the three fields receive.
            FormatDisplayAmountStrings(ref scrollingData);
            var updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem
                {
                    Id = "LBLSUBTOTALVAL",
                    Text = SpacesForInvalidCharacters(scrollingData.SubTotal),
                    Type = UpdateTextItem.ControlType.TextField
                },
                new UpdateTextItem
                {
                    Id = "LBLTAXVAL",
                    Text = SpacesForInvalidCharacters(scrollingData.Tax),
                    Type = UpdateTextItem.ControlType.TextField
                },
                new UpdateTextItem
                {
                    Id = "LBLTOTALVAL",
                    Text = SpacesForInvalidCharacters(scrollingData.Total),
                    Type = UpdateTextItem.ControlType.TextField
                }
            };
            await _formEntry.FormEntryAsync("TPSCROLL.K3Z", updateTextItems).ConfigureAwait(false);
        }


        /// <summary>
        /// Applies the same whole-number rule as DisplayTextAsync to each amount separately. Null
        /// or values such as "1.25" fail int.TryParse and stay unpadded.
        /// </summary>
        private void FormatDisplayAmountStrings(ref ScrollingDisplayData scrollingData)
        {            
            int amount;
            if (int.TryParse(scrollingData.SubTotal, out amount))
                scrollingData.SubTotal = " " + scrollingData.SubTotal;

            if (int.TryParse(scrollingData.Total, out amount))
                scrollingData.Total = " " + scrollingData.Total;

            if (int.TryParse(scrollingData.Tax, out amount))
                scrollingData.Tax = " " + scrollingData.Tax;
        }
        private bool IsLineBreakCharacter(char textCharacter)
        {
            return textCharacter.Equals('\n');
        }
    }
}
