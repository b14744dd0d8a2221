/*
 * Small helpers for PIN pad code: turning an enum into number text for RBA configuration, a
 * blocking socket connect with a timeout, and mapping an entry-mode name onto
 * TransactionDataEntryModeDto.
 */
using System;
using System.Net;
using System.Net.Sockets;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.PinPads.Extensions
{
    public static class Extensions
    {
        public static string ToRbaConfigString(this Enum value)
        {
            // Writes the enum's numeric value in decimal, so a member with value 3 becomes "3".
            return Convert.ToInt32(value).ToString();
        }

        public static void Connect(this Socket socket, EndPoint endpoint, int timeout)
        {
            var result = socket.BeginConnect(endpoint, null, null);
            // Blocks for up to timeout milliseconds. On timeout the socket is closed, so the
            // caller must create a new one before retrying.
            var success = result.AsyncWaitHandle.WaitOne(timeout, true);
            if (success)
            {
                // EndConnect rethrows any error from a connect that finished within the timeout.
                socket.EndConnect(result);
            }
            else
            {
                socket.Close();
                throw new SocketException((int)SocketError.TimedOut);
            }
        }

        public static TransactionDataEntryModeDto ToTransactionDataEntryModeDto ( this string value )
        {
            switch ( value )
            {
                case "ContactChip":
                    return TransactionDataEntryModeDto.ContactIcc;
                case "ContactlessChip":
                    return TransactionDataEntryModeDto.ContactlessChip;
                default:
                    // Other names go to Enum.Parse, which is case-sensitive, also accepts numeric
                    // text, and throws on an unknown name.
                    return ( TransactionDataEntryModeDto ) Enum.Parse( typeof ( TransactionDataEntryModeDto ), value );
            }
        }
    }
}
