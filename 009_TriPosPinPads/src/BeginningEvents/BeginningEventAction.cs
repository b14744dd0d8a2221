namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Returned by a beginning-event handler to run the prompt, skip it or cancel the flow.
    /// </summary>
    public enum BeginningEventAction
    {
        Skip,
        Continue,
        Cancel
    }
}
