/*
 * Holds one lane's terminal settings: its identity (account, acceptor, lane and request ids),
 * serial-port and IP connection parameters, screen and card-entry options, timeouts, reboot time
 * and per-lane store limits. Many yes/no and numeric options are kept as strings. StopBits,
 * Handshake and RebootTime are nullable typed values, so null means unset.
 */
using System;
using System.IO.Ports;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Settings.Models
{
    public class LaneSetting : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// AccountId and AcceptorId have getters only, and this class has no constructor or
        /// initializer that sets them, so object initializers cannot assign them.
        /// </summary>
        public string AccountId
        {
            get;
        }
        public string AcceptorId
        {
            get;
        }

        public int LaneId
        {
            get;
            set;
        }

        public string RequestId
        {
            get;
            set;
        }
        public string Description { get; set; }
        public TerminalType TerminalType { get; set; }
        public PinPadType Driver { get; set; }
        public string ComPort { get; set; }
        public string DataBits { get; set; }
        public string Parity { get; set; }
        public StopBits? StopBits { get; set; }
        public Handshake? Handshake { get; set; }
        public string BaudRate { get; set; }
        public string IsManualEntryAllowed { get; set; }
        public string IsContactlessMsdEntryAllowed { get; set; }
        public string IsContactlessEmvEntryAllowed { get; set; }
        public string IpAddress { get; set; }
        public string IpPort { get; set; }
        public string TerminalId { get; set; }
        public string IdleScreenMessage { get; set; }
        public string IdleScreenImage { get; set; }
        public string IsUnattended { get; set; }
        public string IsDisplayCustomAidScreen { get; set; }
        public string PreferredAid { get; set; }
        public string UserInputTimeout { get; set; }
        public string CardReadTimeout { get; set; }public TimeSpan? RebootTime { get; set; }
        public string IsConfirmTotalAmountScreenDisplayed { get; set; }
        public string IsConfirmCreditSurchargeScreenDisplayed { get; set; }
        /// <summary>
        /// Store starts as a new instance, so it is non-null unless it is explicitly set to null.
        /// </summary>
        public LaneStoreConfig Store { get; set; } = new LaneStoreConfig();
    }
}
