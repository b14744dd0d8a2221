namespace TriPos.PinPads.PaymentDevices
{
    /// <summary>
    /// A device's contactless reader (chip or magnetic stripe data from a tapped card).
    /// </summary>
    public interface IContactlessReader
    {
    }

    /// <summary>
    /// The contactless reader that reads chip (EMV) data.
    /// </summary>
    public interface IContactlessChipReader : IContactlessReader
    {
    }

    /// <summary>
    /// The contactless reader that reads magnetic stripe (MSD) data.
    /// </summary>
    public interface IContactlessMSDReader : IContactlessReader
    {
    }
}
