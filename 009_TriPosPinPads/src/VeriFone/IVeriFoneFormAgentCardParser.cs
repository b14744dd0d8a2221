using System;
using TriPos.Shared.Common;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Turns raw FormAgent card responses into card data.
    /// </summary>
    public interface IVeriFoneFormAgentCardParser
    {
        /// <summary>
        /// Parse the response from a customer entering in a PIN number on a debit card.
        /// </summary>
        CardData ParseVsdCardData(string vsdData, CardData cardData, Guid requestGuid);

        /// <summary>
        /// After a RFID contact less card is read in a FormAgent device, the resultant byte array is extracted into useful data.
        /// </summary>
        ContactlessMagneticStripeCardData ExtractRfidData(string rfidData, Guid requestGuid);
    }
}
