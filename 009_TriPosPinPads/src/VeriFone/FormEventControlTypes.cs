/*
 * Codes for the control that raised a form event. The values are explicit and sparse, and -1 marks
 * an undetected control.
 */
namespace TriPos.PinPads.VeriFone
{
    public enum FormEventControlTypes
    {
        Undetected = -1,
        Keypad = 0,
        HardKeyPadKeyPress = 1,
        Button = 2,
        Image = 3,
        CheckBox = 6,
        ListBox = 7,
        Animation = 8,
        RadioButton = 14,
        Video = 17,
        HardKeyPad = 20,
        HardKeyPadCancel = 27,
        SlotNum = 50,
        NFC = 60,
        WICCard = 70
    }
}
