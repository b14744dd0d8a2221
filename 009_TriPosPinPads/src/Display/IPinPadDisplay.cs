/*
 * Declares the text output a pin pad display offers: single-line, timed and multi-line text,
 * scrolling content, and two string helpers for fitting text to the screen. Nearly every call
 * carries a request Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Shared.Common;
using TriPos.Shared.Interfaces;

namespace TriPos.PinPads.Display
{
    public interface IPinPadDisplay
    {
        Task DisplayMessageAsync(string text, Guid requestGuid);
        Task DisplayTextAsync(string text, Guid requestGuid);
        Task DisplayTextAsync(string text, int timeout, Guid requestGuid);
        Task DisplayMultiLineTextAsync(List<string> text, int timeout, Guid requestGuid);
        Task ScrollAsync(ScrollingDisplayData scrollingData, Guid requestGuid);
        string SpacesForInvalidCharacters(string text);
        string[] SplitTextForDisplay(string text, int maximumLength, int maximumCount, Guid requestGuid);
    }
}
