/*
 * Writes one MVT record per RID with command D14, using the RID index as the record number. Each
 * record mixes binary fields from GetBytes with padded text fields that are each followed by a
 * zero byte. The random selection settings, floor limit, action codes, DOLs and acquirer ID come
 * from each RID. Country, currency, terminal capabilities and the category codes are the same in
 * every record, and the rest are constants. Records go out one at a time, each reply is checked
 * for the echoed command and "00", and a failure throws and leaves the later RIDs unwritten.
 */
namespace TriPos.PinPads.Configuration
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.PinPads.Common;

    public partial class VerifoneXpiPinPadEmvConfig
    {
        /// <summary>
        /// Command D14 Update EMV MVT TABLE
        /// </summary>
        /// <param name="emvConfiguration">The emv configuration.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="currencyCode">The currency code.</param>
        /// <param name="merchantCategoryCode">The merchant category code.</param>
        /// <param name="terminalCategoryCode">The terminal category code.</param>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D14 response type= + The response type substring
        /// or
        /// VerifoneXPI D14 response is null
        /// or
        /// VerifoneXPI D14 response len= + Response length
        /// or
        /// VerifoneXPI D14 error response e= + The error response substring
        /// </exception>
        private async Task UpdateMvtTableAsync(EmvConfiguration emvConfiguration, CountryCode countryCode, CurrencyCodeDto currencyCode, string merchantCategoryCode, string terminalCategoryCode, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MVT table", requestGuid);
            // Covers every RID, with or without a contactless configuration, so record numbers
            // equal RID indices, just as in the EST records from D15.
            for (int ridIndex = 0; ridIndex < emvConfiguration.RidConfigurations.Length; ridIndex++)
            {
                byte[] request;
                using (MemoryStream stream = new MemoryStream())
                {
                    byte[] buffer = Encoding.ASCII.GetBytes(D14Command);
                    stream.Write(buffer, 0, buffer.Length);
                    // Two bytes are reserved for the payload length and back-filled at the end.
                    stream.Position = stream.Position + 2;
                    buffer = Encoding.ASCII.GetBytes(ridIndex.ToString("D2"));
                    stream.Write(buffer, 0, buffer.Length);
                    // Binary fields come from the GetBytes extension. These -1 values pass false,
                    // while most other shorts use the default overload.
                    buffer = ((short)(-1)).GetBytes(false);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)(-1)).GetBytes(false);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)1).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)emvConfiguration.RidConfigurations[ridIndex].RandomSelectionTargetPercentage).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    // Amounts are binary whole cents, so a floor limit of 10.00 is sent as the int
                    // 1000. The cast drops fractions of a cent.
                    buffer = ((int)(emvConfiguration.RidConfigurations[ridIndex].TerminalFloorLimit * 100)).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((int)(emvConfiguration.RidConfigurations[ridIndex].RandomSelectionThreshold * 100)).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)emvConfiguration.RidConfigurations[ridIndex].RandomSelectionMaximumTargetPercentage).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    // The same zero-short buffer is written twice, and a third zero short follows.
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    // Each padded text field from here on is followed by one byte skipped with
                    // Position + 1. Because the stream is later written past that gap,
                    // MemoryStream fills the gap with a zero byte.
                    buffer = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeDefault.ToPaddedByteArray(D14EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeDenial.ToPaddedByteArray(D14EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeOnline.ToPaddedByteArray(D14EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.RidConfigurations[ridIndex].DefaultTransactionCertificateDataObjectList.ToPaddedByteArray(D14EmvMaxTdolSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.RidConfigurations[ridIndex].DefaultDynamicDataAuthenticationDataObjectList.ToPaddedByteArray(D14EmvMaxDdolSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = ((short)(-1)).GetBytes(false);
                    stream.Write(buffer, 0, buffer.Length);

                    // Auto-select is one global flag for every record, sent as an unsigned 1 or 0.
                    buffer = ((ushort)(emvConfiguration.AutoSelectApplication ? 1 : 0)).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = 0.GetBytes(false);
                    stream.Write(buffer, 0, buffer.Length);
                    int countryCodeNum = (int)countryCode;
                    // Country and currency are at least four decimal digits, so 36 becomes "0036",
                    // padded to five bytes.
                    buffer = countryCodeNum.ToString("D4").ToPaddedByteArray(D14EmvCountryCodeSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    int currencyCodeNum = (int)currencyCode;
                    buffer = currencyCodeNum.ToString("D4").ToPaddedByteArray(D14EmvCurrencyCodeSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.TerminalCapability.ToPaddedByteArray(D14EmvTermCapabilitiesSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = emvConfiguration.AdditionalTerminalCapability.ToPaddedByteArray(D14EmvAddTermCapabilitiesSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    // A constant terminal type, padded to D14EmvTermTypeSize.
                    buffer = "22".ToPaddedByteArray(D14EmvTermTypeSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    // Empty codes still write a blank field and its zero byte, so every later
                    // field keeps its offset.
                    if (string.IsNullOrEmpty(merchantCategoryCode))
                    {
                        buffer = string.Empty.ToPaddedByteArray(D14EmvMerchCatCodeSize);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Position = stream.Position + 1;
                    }
                    else
                    {
                        buffer = merchantCategoryCode.ToPaddedByteArray(D14EmvMerchCatCodeSize);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Position = stream.Position + 1;
                    }

                    if (string.IsNullOrEmpty(terminalCategoryCode))
                    {
                        buffer = string.Empty.ToPaddedByteArray(D14EmvTermCatCodeSize);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Position = stream.Position + 1;
                    }
                    else
                    {
                        buffer = terminalCategoryCode.ToPaddedByteArray(D14EmvTermCatCodeSize);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Position = stream.Position + 1;
                    }

                    // Terminal ID and merchant ID are always sent blank.
                    buffer = string.Empty.ToPaddedByteArray(D14EmvTermIdSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = string.Empty.ToPaddedByteArray(D14EmvMerchIdSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    // The acquirer ID is the only text field here that comes from the individual
                    // RID.
                    buffer = emvConfiguration.RidConfigurations[ridIndex].AcquirerId.ToPaddedByteArray(D14EmvAcquIdSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "FF".ToPaddedByteArray(D14EmvCapkIndSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "1".ToPaddedByteArray(D14FlagSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    // The value 60 is written as "060" in a three-byte field.
                    int responseTimeout = 60;
                    buffer = responseTimeout.ToString("D3").ToPaddedByteArray(D14TimeoutSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(D14FlagSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(D14FlagSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(2);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(D14FlagSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(D14PinMacroNumSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    buffer = "0".ToPaddedByteArray(D14FlagSize);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Position = stream.Position + 1;
                    // Four binary zero shorts come before the reserved text fields.
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    // This virtual hook writes the reserved text fields. An override changes the
                    // packet layout and the length computed below.
                    this.GetStringRFUs(stream);
                    buffer = ((ushort)2).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = ((short)0).GetBytes();
                    stream.Write(buffer, 0, buffer.Length);
                    // The length includes the zero gap bytes, since they lie before the final
                    // write position, and excludes the command and the slot.
                    ushort length = (ushort)(stream.Position - (D14Command.Length + DxxLengthCount));
                    buffer = length.GetBytes(true);
                    stream.Position = D14Command.Length;
                    stream.Write(buffer, 0, buffer.Length);
                    request = stream.ToArray();
                }

                // Each RID's record is sent and checked before the next record is built.
                var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
                if (responseBytes == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D14 response is null");
                }

                if (responseBytes.Length < D14MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D14 response len=" + responseBytes.Length);
                }

                var response = responseBytes.ToAsciiString();

                if (!response.StartsWith(D14Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D14 response type=" + response.Substring(0, D14Command.Length));
                }

                var error = response.Substring(D14Command.Length, D14Success.Length);
                if (!error.Equals(D14Success))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D14 error response e=" + error);
                }

                // Pauses once after each MVT record.
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }
    }
}
