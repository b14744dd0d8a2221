/*
 * Builds and sends the D21, D22 and D23 contactless commands for the MCAT, MCCT and MCRT tables.
 * D21 writes one MCAT record from an AID's payPassContactlessConfiguration, D22 writes a single
 * MCCT record made of constants, and D23 writes one MCRT record of limits from a RID's contactless
 * configuration. UpdateEestTableAsync calls D21 and D23 right after the D17 record they refer to,
 * while ConfigureContactlessEmvAsync sends D22 after D19 only when contactless EMV is enabled. All
 * three use the same packet pattern: command, a two-byte length slot back-filled last, then
 * fields. Each one checks the reply for the echoed command and "00", and pauses before returning.
 */
namespace TriPos.PinPads.Configuration
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Common;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    public partial class VerifoneXpiPinPadEmvConfig
    {
        /// <summary>
        /// Command D21 Update MasterCard Reader Contactless Aplication Table (MCAT) Table
        /// </summary>
        /// <param name="aidConfiguration"></param>
        /// <param name="recordNumber"></param>
        /// <param name="masterCardEESTRecordNumber"></param>
        /// <param name="requestGuid"></param>
        /// <param name="configurationBeginningEventArgs"></param>
        private async Task UpdateMCATTableAsync(EmvAidConfiguration aidConfiguration, int recordNumber, int masterCardEESTRecordNumber, Guid requestGuid, ConfigurationEvent configurationBeginningEventArgs)
        {
            Log.Debug("VerifoneXPI updating MCAT table", requestGuid);
            byte[] request;
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = Encoding.ASCII.GetBytes(D21Command);
                stream.Write(buffer, 0, buffer.Length);
                // Leaves two bytes, the same width as DxxLengthCount, for the payload length,
                // which is filled in after the fields are written.
                stream.Position = stream.Position + 2;
                // The first field is the D21 counter kept by the caller as three digits, followed
                // by the EEST record this entry belongs to as two digits.
                buffer = Encoding.ASCII.GetBytes(recordNumber.ToString("D3"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(masterCardEESTRecordNumber.ToString("D2"));
                stream.Write(buffer, 0, buffer.Length);
                // These capability strings are written as given, with no padding, so each value's
                // own length sets the width of its field.
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.CardInputCap);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.SecurityCapability);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.EMVCVMReqCapabilities);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.EMVNoCVMReqCapabilities);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.MagStripeCVMReqCapabilities);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.MagStripeNoCVMReqCapabilities);
                stream.Write(buffer, 0, buffer.Length);
                // The default UDOL is padded to the 20-byte D19GroupNameSize.
                buffer = aidConfiguration.payPassContactlessConfiguration.DefaultUDOL.ToPaddedByteArray(D19GroupNameSize);
                stream.Write(buffer, 0, buffer.Length);
                // Limits are sent as whole cents formatted to 12 digits. 150.00 becomes 15000,
                // then "000000015000". The int cast drops fractions of a cent.
                int maxCtlsTransLimitNoOnDeviceCVM = (int)(aidConfiguration.payPassContactlessConfiguration.RdrCTLSTransLimitNoOnDeviceCVM * 100);
                buffer = maxCtlsTransLimitNoOnDeviceCVM.ToString("D" + D19AmountSize).ToPaddedByteArray(D19AmountSize);
                stream.Write(buffer, 0, buffer.Length);
                int maxCtlsTransLimitOnDeviceCVM = (int)(aidConfiguration.payPassContactlessConfiguration.RdrCTLSTransLimitOnDeviceCVM * 100);
                buffer = maxCtlsTransLimitOnDeviceCVM.ToString("D" + D19AmountSize).ToPaddedByteArray(D19AmountSize);
                stream.Write(buffer, 0, buffer.Length);
                // Use the MSD kernel configuration when contactless MSD is enabled without contactless EMV.
                if (configurationBeginningEventArgs.ContactlessMsd && !configurationBeginningEventArgs.EmvContactlessEnabled)
                {
                    // This applies only when contactless MSD is on and contactless EMV is off.
                    // Otherwise the configured KernelConfig is sent unchanged.
                    aidConfiguration.payPassContactlessConfiguration.KernelConfig = "40";
                }
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.KernelConfig);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.ContactCVMConfig);
                stream.Write(buffer, 0, buffer.Length);
                // The length excludes the command and the two-byte slot, and is written back at
                // offset 3.
                ushort length = (ushort)(stream.Position - (D21Command.Length + DxxLengthCount));
                buffer = length.GetBytes(true);
                stream.Position = D21Command.Length;
                stream.Write(buffer, 0, buffer.Length);
                request = stream.ToArray();
            }

            // The reply must be at least five bytes, start with "D21" and carry "00" right after
            // it, or the update throws.
            var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D21 response is null");
            }

            if (responseBytes.Length < D21MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D21 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D21Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D21 response type=" + response.Substring(0, D21Command.Length));
            }

            var error = response.Substring(D21Command.Length, D21Success.Length);
            if (!error.Equals(D21Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D21 error response e=" + error);
            }

            // Pauses before control returns to the D17 loop.
            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Command D22 Update MasterCard Reader Contactless Configuration Table (MCCT) Table
        /// </summary>
        /// <param name="requestGuid"></param>
        private async Task UpdateMCCTTableAsync(Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MCCT table", requestGuid);
            byte[] request;
            using (MemoryStream stream = new MemoryStream())
            {
                // No field comes from configuration: a blank 20-byte field, then "00", "00", "0"
                // and "0".
                byte[] buffer = Encoding.ASCII.GetBytes(D22Command);
                stream.Write(buffer, 0, buffer.Length);
                stream.Position = stream.Position + 2;
                buffer = string.Empty.ToPaddedByteArray(D19GroupNameSize);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(0.ToString("D2"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(0.ToString("D2"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(0.ToString("D1"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(0.ToString("D1"));
                stream.Write(buffer, 0, buffer.Length);
                // Those fields total 20 + 2 + 2 + 1 + 1 = 26 bytes, so the slot always holds 26.
                ushort length = (ushort)(stream.Position - (D22Command.Length + DxxLengthCount));
                buffer = length.GetBytes(true);
                stream.Position = D22Command.Length;
                stream.Write(buffer, 0, buffer.Length);
                request = stream.ToArray();
            }

            // Any reply other than "D22" followed by "00" throws, which stops
            // ConfigureContactlessEmvAsync before D18.
            var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D22 response is null");
            }

            if (responseBytes.Length < D22MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D22 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D22Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D22 response type=" + response.Substring(0, D22Command.Length));
            }

            var error = response.Substring(D22Command.Length, D22Success.Length);
            if (!error.Equals(D22Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D22 error response e=" + error);
            }

            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Command D23 Update the MasterCard Reader Transaction Limit (MCRT) table
        /// </summary>
        /// <param name="ridConfiguration"></param>
        /// <param name="recordNumber"></param>
        /// <param name="requestGuid"></param>
        private async Task UpdateMCRTTableAsync(EmvRidConfiguration ridConfiguration, int recordNumber, Guid requestGuid)
        {
            //D23 Update the MasterCard Reader Transaction Limit table
            Log.Debug("VerifoneXPI updating MCRT table", requestGuid);
            byte[] request;
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = Encoding.ASCII.GetBytes(D23Command);
                stream.Write(buffer, 0, buffer.Length);
                stream.Position = stream.Position + 2;
                // The record number is the EEST record of the first Amex-kernel AID, as passed by
                // UpdateEestTableAsync, written as two digits.
                buffer = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));
                stream.Write(buffer, 0, buffer.Length);
                // The CVM-required and maximum limits are whole cents in 12 digits, so 50.00
                // becomes "000000005000". Unlike D19, no cent is added to the maximum.
                buffer = (((int)(ridConfiguration.ContactlessConfiguration.CvmRequiredLimit * 100))).ToString("D12").ToPaddedByteArray(D19AmountSize);
                stream.Write(buffer, 0, buffer.Length);
                buffer = ((int)(ridConfiguration.ContactlessConfiguration.MaximumTransactionAmount * 100)).ToString("D12").ToPaddedByteArray(D19AmountSize);
                stream.Write(buffer, 0, buffer.Length);
                // Constant fields are interleaved with the configured default and online action
                // codes. Those codes are written unpadded, so their lengths set those fields'
                // widths.
                buffer = Encoding.ASCII.GetBytes("000008");
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(ridConfiguration.ContactlessConfiguration.TerminalActionCodeDefault);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes("FFFFFFFFFF");
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(ridConfiguration.ContactlessConfiguration.TerminalActionCodeOnline);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes("00");
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes("60");
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes("08");
                stream.Write(buffer, 0, buffer.Length);
                // Two 12-digit fields, both filled with nines.
                buffer = Encoding.ASCII.GetBytes(999999999999L.ToString("D12"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(999999999999L.ToString("D12"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes("00");
                stream.Write(buffer, 0, buffer.Length);
                // Same length back-fill as the other commands: payload bytes only, written at
                // offset 3.
                ushort length = (ushort)(stream.Position - (D23Command.Length + DxxLengthCount));
                buffer = length.GetBytes(true);
                stream.Position = D23Command.Length;
                stream.Write(buffer, 0, buffer.Length);
                request = stream.ToArray();
            }

            // The reply is checked for the echoed "D23" and a "00" status before the pause.
            var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D23 response is null");
            }

            if (responseBytes.Length < D23MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D23 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D23Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D23 response type=" + response.Substring(0, D23Command.Length));
            }

            var error = response.Substring(D23Command.Length, D23Success.Length);
            if (!error.Equals(D23Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D23 error response e=" + error);
            }

            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }
    }
}
