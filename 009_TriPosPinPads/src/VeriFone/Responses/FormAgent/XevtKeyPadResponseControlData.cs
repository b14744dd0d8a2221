/*
 * Holds a keypad event decoded from its text code, together with the value as received.
 */
using System;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class XevtKeyPadResponseControlData : IXevtResponseControlData
    {
        public enum KeyEvent
        {
            UnDetected = -1,
            OnKeyPress = 1,
            OnEnter = 2,
            OnCancel = 3,
            OnTimeOut = 4,
            OnClearKey = 5,
        }

        public string Value { get; }

        public KeyEvent Key = KeyEvent.UnDetected;

        public XevtKeyPadResponseControlData(string keyEventResponse, string value)
        {
            // Numeric text such as "3" and the name "OnCancel" both parse to OnCancel.
            Enum.TryParse(keyEventResponse, out Key);
            Value = value;
        }
    }
}
