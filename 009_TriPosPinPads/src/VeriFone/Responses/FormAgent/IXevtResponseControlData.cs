namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// The control-specific part of a form event (XEVT) reply: a button press or a key press.
    /// </summary>
    public interface IXevtResponseControlData
    {
    }
}
