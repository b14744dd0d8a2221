/*
 * Writes the EST table one RID at a time. D15 stores a RID's label and identifier in a record, and
 * D13 then fills that record's ten AID slots. ConfigureUpdateEstTableAsync calls
 * UpdateEstTableAsync and then UpdateAidInEstTable with the same RID index as the record number.
 * Every request is sent through Transport and its reply is checked for the echoed command and a
 * "00" status, and any other outcome throws a PinPadException.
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
    using TriPos.PinPads.VeriFone.Responses.Xpi;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    public partial class VerifoneXpiPinPadEmvConfig
    {
        /// <summary>
        /// Command D13 Update acceptable AID List
        /// </summary>
        /// <param name="recordNumber">The record number.</param>
        /// <param name="emvRidConfiguration">The emv rid configuration.</param>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D13 response type= + The response type substring
        /// or
        /// VerifoneXPI D13 error response e= + The error response substring
        /// or
        /// VerifoneXPI D13 response is null
        /// or
        /// VerifoneXPI D13 response len= + Response length
        /// </exception>
        private async Task UpdateAidInEstTable(int recordNumber, EmvRidConfiguration emvRidConfiguration, Guid requestGuid)
        {
            // Always sends exactly D13MaximumNumberOfAids (10) requests per RID. Configured AIDs
            // fill the first slots and the rest are sent blank, and AIDs past the tenth are not
            // sent.
            for (var emvAidIndex = 0; emvAidIndex < D13MaximumNumberOfAids; emvAidIndex++)
            {
                EmvAidConfiguration emvAidConfiguration;

                if (emvAidIndex < emvRidConfiguration.AidConfigurations.Length)
                {
                    emvAidConfiguration = emvRidConfiguration.AidConfigurations[emvAidIndex];
                }
                else
                {
                    // A blank AID built from empty strings, so the padded fields below still reach
                    // their full widths for unused slots.
                    emvAidConfiguration = new EmvAidConfiguration
                    {
                        ApplicationVersionNumber = string.Empty,
                        Name = string.Empty,
                        Pix = string.Empty,
                    };
                }

                byte[] request;
                using (var stream = new MemoryStream())
                {
                    // Unlike D15, the D13 packet has no length slot: the fields follow the command
                    // directly.
                    var buffer = Encoding.ASCII.GetBytes(D13Command);
                    stream.Write(buffer, 0, buffer.Length);
                    // The record number is the RID index as two digits, followed by a 1-based slot
                    // number, so one RID's slots run from 01 to 10.
                    buffer = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = Encoding.ASCII.GetBytes((emvAidIndex + 1).ToString("D2"));
                    stream.Write(buffer, 0, buffer.Length);
                    // Used slots carry RID plus PIX padded to 32 bytes, and blank slots send a
                    // field made only of padding.
                    buffer = emvAidIndex < emvRidConfiguration.AidConfigurations.Length ? (emvRidConfiguration.Rid + emvAidConfiguration.Pix).ToPaddedByteArray(D13AidLength) : string.Empty.ToPaddedByteArray(D13AidLength);
                    stream.Write(buffer, 0, buffer.Length);
                    // Blank slots have an empty PIX, so this always yields 1 for them.
                    buffer = this.GetAllowPartialNameBytes(emvRidConfiguration, emvAidConfiguration);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = emvAidConfiguration.ApplicationVersionNumber.ToPaddedByteArray(D13AvnLength);
                    stream.Write(buffer, 0, buffer.Length);

                    // A six-byte blank field sits between the version number and the name.
                    buffer = string.Empty.ToPaddedByteArray(6);
                    stream.Write(buffer, 0, buffer.Length);

                    buffer = emvAidConfiguration.Name.ToPaddedByteArray(D13NameLength);
                    stream.Write(buffer, 0, buffer.Length);
                    request = stream.ToArray();
                }

                // Each slot is its own request with its own reply check, so a failure on one slot
                // leaves the later slots unsent.
                var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
                if (responseBytes == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D13 response is null");
                }

                if (responseBytes.Length < D13MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D13 response len=" + responseBytes.Length);
                }

                var response = responseBytes.ToAsciiString();

                if (!response.StartsWith(D13Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D13 response type={response.Substring(0, D13Command.Length)}");
                }

                var error = response.Substring(D13Command.Length, D13Success.Length);
                if (!error.Equals(D13Success))
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D13 error response e={error}");
                }

                // Pauses after every slot, so one RID takes ten delays in this method alone.
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }








        /// <summary>
        /// Command D15 Update EST table
        /// </summary>
        /// <param name="recordNumber">The record number.</param>
        /// <param name="label">The label.</param>
        /// <param name="rid">The rid.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D15 label too long
        /// or
        /// VerifoneXPI D15 RID too long
        /// or
        /// VerifoneXPI D15 response type= + The response type substring
        /// or
        /// VerifoneXPI D15 error response e= + The error response substring
        /// or
        /// VerifoneXPI D15 response is null
        /// or
        /// VerifoneXPI D15 response len= + Response length
        /// </exception>
        private async Task UpdateEstTableAsync(int recordNumber, string label, string rid)
        {
            // The lengths are checked before anything is built or sent, against the 36-byte label
            // field and 11-byte RID field below. A longer value throws instead of reaching the pin
            // pad.
            if (label.Length > 36)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 label too long");
            }

            if (rid.Length > 11)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 RID too long");
            }

            // D15{length}{recordnumber}{flag}{label}{rid}{csn}{index}{RFU}
            byte[] request;
            using (var stream = new MemoryStream())
            {
                var buffer = Encoding.ASCII.GetBytes(D15Command);
                stream.Write(buffer, 0, buffer.Length);
                stream.Position += DxxLengthCount;
                buffer = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));
                stream.Write(buffer, 0, buffer.Length);
                // The flag field is the int 0 encoded by GetBytes, followed by the label and RID
                // padded to their fixed widths.
                buffer = 0.GetBytes();
                stream.Write(buffer, 0, buffer.Length);
                buffer = label.ToPaddedByteArray(36);
                stream.Write(buffer, 0, buffer.Length);
                buffer = rid.ToPaddedByteArray(11);
                stream.Write(buffer, 0, buffer.Length);
                // The CSN name is the RID with ".CSN" appended, padded to 32 bytes, so an
                // 11-character RID gives a 15-character name.
                buffer = (rid + ".CSN").ToPaddedByteArray(32);
                stream.Write(buffer, 0, buffer.Length);
                // The record number appears twice: once as two-digit text after the length slot,
                // and here as the binary value from GetBytes.
                buffer = recordNumber.GetBytes();
                stream.Write(buffer, 0, buffer.Length);

                // RFU - Reserved For Future
                buffer = string.Empty.ToPaddedByteArray(31);
                stream.Write(buffer, 0, buffer.Length);
                // Sets the stream length to the current write position before measuring, so the
                // computed length and ToArray both end at the last field written.
                stream.SetLength(stream.Position);
                // The length excludes the three-byte command and the two-byte slot. The slot is
                // then filled by rewinding to offset 3.
                var lenght = (ushort)(stream.Position - (D15Command.Length + DxxLengthCount));
                buffer = lenght.GetBytes(true);
                stream.Position = D15Command.Length;
                stream.Write(buffer, 0, buffer.Length);
                request = stream.ToArray();
            }

            // Send Command
            var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 response is null");
            }

            // This method takes no pause of its own, because ConfigureUpdateEstTableAsync waits
            // after it. The minimum length covers the echoed command plus the two-character status
            // read below.
            if (responseBytes.Length < D15MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D15Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 response type=" + response.Substring(0, D15Command.Length));
            }

            var error = response.Substring(D15Command.Length, D15Success.Length);
            if (!error.Equals(D15Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 error response e=" + error);
            }
        }
    }
}
