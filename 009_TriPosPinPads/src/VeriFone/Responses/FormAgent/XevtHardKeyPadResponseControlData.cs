/*
 * Holds a hard keypad event decoded from its text code, together with the key value text stored
 * unchanged.
 */
using System;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class XevtHardKeyPadResponseControlData : IXevtResponseControlData
    {
        public enum KeyEvent
        {
            Unknown = -1,
            OnKeyPress = 1,
            OnEnter = 2,
            OnCancel = 3,
            OnTimeOut = 4,
            OnClearKey = 5,
        }

        public const string KeyValueCancel = "27";

        public string Value { get; }

        public KeyEvent Key = KeyEvent.Unknown;

        public XevtHardKeyPadResponseControlData(string keyEventResponse, string value)
        {
            // Enum.TryParse accepts either a member name or its number, so "2" and "OnEnter" both
            // give OnEnter.
            Enum.TryParse(keyEventResponse, out Key);
            Value = value;
        }
    }
}
