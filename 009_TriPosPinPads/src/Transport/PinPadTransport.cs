/*
 * Abstract base for a pin pad link over a Stream. Derived classes supply connection handling,
 * ReadPacketAsync and WritePacketAsync(byte[], bool, CancellationToken). The overloads here encode
 * strings as ASCII and fill in CancellationToken.None and waitForAck = true before reaching that
 * core write. The class also provides a polling single-byte reader, LRC and FS-field helpers,
 * control-byte constants, suppressible event raising and disposal of the Stream. The constructor
 * creates two single-count semaphores, which are exposed to derived classes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.VeriFone;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Transport
{
    public enum PinPadStreamType
    {
        SerialPort,
        Ethernet
    }

    public abstract class PinPadTransport : IPinPadTransport
    {
        #region CONTROL CHARACTERS

        public const byte Nul = 0x00;   // <NUL> - Null
        public const byte Stx = 0x02;   // <STX> - Start of Text
        public const byte Etx = 0x03;   // <ETX> - End of Text
        public const byte Eot = 0x04;   // <EOT> - End of Transmission
        public const byte Ack = 0x06;   // <ACK> - Acknowledge
        public const byte Lf = 0x0A;    // <LF> - New Line
        public const byte Cr = 0x0D;    // <CR> - End of Line
        public const byte Nak = 0x15;   // <NAK> - Negative Acknowledge
        public const byte Sub = 0x1A;   // <SUB> - Substitute
        public const byte Esc = 0x1B;   // <ESC> - Escape
        public const byte Fs = 0x1C;    // <FS>  - File Seperator
        public const byte FsByte = Fs;
        public const char FsChar = (char)Fs;
        public const byte Gs = 0x1D;    // <GS>  - Group Separator
        public const byte Rs = 0x1E;    // <RS>  - Record Seperator
        public const byte Us = 0x15;    // <US>  - Unit Separator

        /// <summary>
        /// String forms of the control bytes, built with the ToAsciiString extension; StringEsc is
        /// written as a literal instead.
        /// </summary>
        public static readonly string StringEot = new[] { Eot }.ToAsciiString();      // End of transmission
        public static readonly string StringSub = new[] { Sub }.ToAsciiString();      // Substitute
        public const string StringEsc = "\u001B";      // Escape
        public static readonly string StringFs = new[] { Fs }.ToAsciiString();        // File Separator
        public static readonly string StringGs = new[] { Gs }.ToAsciiString();        // Group Separator
        public static readonly string StringRs = new[] { Rs }.ToAsciiString();        // Record Separator
        public static readonly string StringUs = new[] { Us }.ToAsciiString();        // Unit Separator

        #endregion CONTROL CHARACTERS

        #region CONSTANTS

        /// <summary>
        /// Defaults in milliseconds
        /// </summary>
        protected const int StreamLockTimeout = 3000;
        /// <summary>
        /// Passed as waitFor by the one-argument ReadByteAsync, where a negative value means any
        /// byte is accepted.
        /// </summary>
        protected const int InfiniteTimeout = -1;

        /// <summary>
        /// Specifies the amount of time after which a read or write operation fails.
        /// </summary>
        protected const int ReadByteTimeout = 500;

        /// <summary>
        /// Specifies the amount of time after which a read or write operation fails.
        /// </summary>
        protected const int WriteByteTimeout = 3000;

        /// <summary>
        /// Specifies the amount of time after which a read or write ACK/NAK operation fails.
        /// <para>This value should be at least as large as a typical card read/user input timeout.</para>
        /// </summary>
        protected const int AckTimeout = 5000;

        private const string NoData = "No Data";
        private const string StreamIsNotInitialized = "Stream is not initialized.";

        #endregion CONSTANTS

        /// <summary>
        /// Set only on the disposing path, so any later Dispose call does nothing.
        /// </summary>
        private bool _disposed;

        public abstract bool IsConnected { get; }
        public abstract bool IsSameConnection(IPinPadTransport transport);
        public abstract void PurgeInBuffer();

        public abstract void PurgeOutBuffer();
        public abstract void ReopenConnection();
        public abstract bool Connect();
        public abstract void StopConnection();
        public abstract Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true);
        public abstract Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken);

        #region Events

        public virtual event EventHandler<EventArgs> PinPadConnected;
        public virtual event EventHandler<EventArgs> PinPadDisconnected;
        public virtual event EventHandler<byte[]> AsynchronousPacketReceived;
        /// <summary>
        /// When true, OnPinPadConnected and OnPinPadDisconnected return without raising their
        /// events.
        /// </summary>
        public bool SuppressConnectDisconnectEvents { get; set; }
        #endregion Events

        #region Destructors

        /// <summary>
        /// Dispose(false) returns at once, so the finalizer releases nothing; the Stream is
        /// disposed only through Dispose().
        /// </summary>
        ~PinPadTransport()
        {
            Dispose(false);
        }

        #endregion Destructors

        protected Stream Stream { get; set; }
        /// <summary>
        /// Both locks are created with a count of 1, so each admits one holder at a time.
        /// </summary>
        protected SemaphoreSlim StreamLock { get; set; }
        protected SemaphoreSlim ReadStreamLock { get; set; }

        /// <summary>
        /// Set by the constructor; the parameterless constructor passes 0.
        /// </summary>
        protected int ReceivePacketDelay { get; set; }

        /// <summary>
        /// Each entry describes how to recognize a binary packet and read its length field, as
        /// defined by PinPadBinaryPacket.
        /// </summary>
        public PinPadBinaryPacket[] BinaryPackets { get; set; }

        #region Constructors

        protected PinPadTransport() : this(0)
        {
        }

        protected PinPadTransport(int receivePacketDelay)
        {
            ReceivePacketDelay = receivePacketDelay;
            if (StreamLock == null)
            {
                StreamLock = new SemaphoreSlim(1);
            }
            if (ReadStreamLock == null)
            {
                ReadStreamLock = new SemaphoreSlim(1);
            }
            SuppressConnectDisconnectEvents = false;
        }

        #endregion Constructors


        #region Connection

        /// <summary>
        /// A type implementing ITransportDecorator reports its BaseTransportType; any other type
        /// reports its own runtime type.
        /// </summary>
        public Type TransportType => (this as ITransportDecorator)?.BaseTransportType ?? GetType();


        public IPinPadTransport Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same Stream and semaphores and
            // starts with the same event subscribers as the original.
            return (IPinPadTransport) MemberwiseClone();
        }

        /// <summary>
        /// Guid.Empty unless a derived class overrides it.
        /// </summary>
        public virtual Guid RequestId => Guid.Empty;

        #endregion Connection

        #region Read/Write

        public Task<int> ReadByteAsync(int timeout)
        {
            return ReadByteAsync(timeout, InfiniteTimeout);
        }

        public Task<int> ReadByteAsync(int timeout, int waitFor)
        {
            return ReadByteAsync(timeout, waitFor < 0 ? null : new[] {waitFor});
        }

        /// <summary>
        /// Polls Stream.ReadByte until it returns a byte listed in waitFor (any byte when waitFor
        /// is null or empty) or until timeout milliseconds pass. Read timeouts, IO errors and
        /// end-of-stream results of -1 just keep the loop going. The loop runs synchronously on the
        /// caller's thread, and its result is wrapped in a completed Task. A zero or negative
        /// timeout skips the loop and returns -1.
        /// </summary>
        public Task<int> ReadByteAsync(int timeout, int[] waitFor)
        {
            var b = -1;
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeout)
            {
                try
                {
                    b = Stream.ReadByte();
                    if (b != -1 && (waitFor == null || waitFor.Length == 0 || waitFor.IsNotNullAndContains(b)))
                    {
                        break;
                    }
                }
                catch (TimeoutException)
                {
                    b = -1;
                }
                catch (IOException)
                {
                    b = -1;
                }
            }
            return Task.FromResult(b);
        }

        /// <summary>
        /// Writes the single byte to the stream passed in, not to the Stream property.
        /// </summary>
        internal Task WriteByteAsync(Stream stream, byte value)
        {
            var data = new[] {value};
            return stream.WriteAsync(data, 0, data.Length);
        }


        public virtual Task<byte[]> WriteReadPacketAsync(string writeData, int readTimeout)
        {
            return WriteReadPacketAsync(writeData, readTimeout, CancellationToken.None);
        }

        public virtual Task<byte[]> WriteReadPacketAsync(string writeData, int readTimeout,
            CancellationToken cancellationToken)
        {
            // Encoding.ASCII replaces any non-ASCII character with '?' before sending.
            return WriteReadPacketAsync(Encoding.ASCII.GetBytes(writeData), readTimeout, cancellationToken);
        }

        public virtual async Task<byte[]> WriteReadPacketAsync(byte[] writeData, int readTimeout)
        {
            var returnValue = await WriteReadPacketAsync(writeData, readTimeout, CancellationToken.None)
                .ConfigureAwait(false);
            return returnValue;
        }

        public virtual async Task<byte[]> WriteReadPacketAsync(byte[] writeData, int readTimeout,
            CancellationToken cancellationToken)
        {
            // The write goes through the overload that waits for an ACK, and the read uses
            // ReadPacketAsync's default sendAck = true. The cancellation token applies only to the
            // write.
            await WritePacketAsync(writeData, cancellationToken).ConfigureAwait(false);
            var returnValue = await ReadPacketAsync(readTimeout).ConfigureAwait(false);
            return returnValue;
        }

        public Task WritePacketAsync(string data)
        {
            return WritePacketAsync(data, CancellationToken.None);
        }

        public Task WritePacketAsync(string data, CancellationToken cancellationToken)
        {
            return WritePacketAsync(Encoding.ASCII.GetBytes(data), cancellationToken);
        }

        public Task WritePacketAsync(string data, bool waitForAck)
        {
            return WritePacketAsync(Encoding.ASCII.GetBytes(data), waitForAck, CancellationToken.None);
        }

        public Task WritePacketAsync(byte[] data)
        {
            return WritePacketAsync(data, CancellationToken.None);
        }

        public Task WritePacketAsync(byte[] data, CancellationToken cancellationToken)
        {
            // Every overload without an explicit waitForAck ends here and waits for an ACK.
            return WritePacketAsync(data, true, cancellationToken);
        }

        public virtual async Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            await WritePacketAsync(data, waitForAck, CancellationToken.None);
        }

        #endregion Read/Write

        #region Utility

        /// <summary>
        /// XORs up to length bytes starting at offset, stopping early at the end of data. Example:
        /// {0x02, 0x31, 0x03} with offset 1 and length 2 gives 0x31 ^ 0x03 = 0x32, while a length
        /// of 0 gives 0.
        /// </summary>
        public static byte CalculateLrc(byte[] data, int offset, int length)
        {
            byte lrc = 0;
            for (var i = offset; i < data.Length && i - offset < length; i++)
            {
                lrc ^= data[i];
            }
            return lrc;
        }

        public string[] GetResponseFields(byte[] response)
        {
            var responseAsString = response.ToAsciiString();
            // StringSplitOptions.None keeps empty fields, so "A<FS><FS>B" yields "A", "" and "B".
            var fields = responseAsString.Split(Fs, StringSplitOptions.None);
            return fields;
        }

        #endregion Utility


        #region Private Methods

        protected void OnPinPadConnected()
        {
            if (SuppressConnectDisconnectEvents)
            {
                return;
            }
            PinPadConnected?.Invoke(this, new EventArgs());
        }

        protected void OnPinPadDisconnected()
        {
            if (SuppressConnectDisconnectEvents)
            {
                return;
            }
            try
            {
                // BeginInvoke starts the handlers asynchronously, so the transport does not wait
                // for them. An exception thrown while starting them is logged and printed rather
                // than rethrown.
                PinPadDisconnected?.BeginInvoke(this, new EventArgs(), null, null);
            }
            catch (Exception e)
            {
                Log.Error(e);
                Console.WriteLine(e.Message);
            }
        }

        protected void OnAsynchronousPacketReceived(byte[] packet)
        {
            // Started with BeginInvoke like the disconnect event, but any exception from that call
            // reaches the caller.
            AsynchronousPacketReceived?.BeginInvoke(this, packet, null, null);
        }

        #endregion Private Methods

        #region IDispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal does any work, and only the first time.
            if (_disposed || !disposing)
            {
                return;
            }
            if (Stream != null)
            {
                // The Stream is disposed and then cleared, so later code sees null.
                Stream.Dispose();
                Stream = null;
            }
            _disposed = true;
        }

        #endregion IDispose
    }
}
