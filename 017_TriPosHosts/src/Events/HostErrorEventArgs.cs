/*
 * Carries a host failure as an error code and message, groups the codes counted as connection
 * failures, and formats both for logging; its static helper lets a mapping fill a response's
 * processor details from the whole event.
 */
using System;
using System.Text;
using AutoMapper;
using TriPos.Hosts.Common;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Events
{
    public class HostErrorEventArgs : EventArgs
    {
        public HostErrorEventArgs()
        {
        }

        public HostErrorCode HostErrorCode { get; set; }

        public bool IsHostConnectionError
        {
            get
            {
                // Only these four codes count as connection errors; StatusCodeError, DecodeError,
                // Reversed, ProcessorCommunicationError and Unknown do not, so a new instance
                // reports false until its code is set.
                return HostErrorCode == HostErrorCode.SendReceiveError
                    || HostErrorCode == HostErrorCode.WaitForEventTimeOut
                    || HostErrorCode == HostErrorCode.SerializeDeserializeError
                    || HostErrorCode == HostErrorCode.NeedsReversal;
            }   
        }

        public string HostErrorMessage { get; set; }

        /// <summary>
        /// Member option for a response's Processor: it is filled from the whole event through
        /// the HostErrorEventArgs to ProcessorDto map.
        /// </summary>
        public static void MapToProcessorResponse<TDestination>(IMemberConfigurationExpression<HostErrorEventArgs, TDestination, ProcessorDto> opt)
        {
            opt.MapFrom(src => src);
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("ProcessorErrorCode: [{0}]{1}", HostErrorCode, Environment.NewLine);
            stringBuilder.AppendFormat("ProcessorErrorCode (text): [{0}]{1}", HostErrorCode.ToString(),
                Environment.NewLine);
            stringBuilder.AppendFormat("ProcessorErrorMessage: [{0}]{1}", HostErrorMessage, Environment.NewLine);
            return stringBuilder.ToString();
        }
    }

}
