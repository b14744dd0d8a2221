/*
 * Defines named constants for the 32 ASCII control bytes and a table from each byte to a bracketed
 * display name, such as "[Stx]" for 0x02. The table's keys are the constants themselves, so both
 * stay in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TriPos.Shared.Common
{
    public static class AsciiControlCodes
    {
        /// <summary>
        /// Values run 0x00 through 0x1F in code order. DEL (0x7F) is not included. Being const
        /// bytes, they can be used as case labels and as the table's keys.
        /// </summary>
        public const byte
            Nul = 0x00,
            Soh = 0x01,
            Stx = 0x02,
            Etx = 0x03,
            Eot = 0x04,
            Enq = 0x05,
            Ack = 0x06,
            Bel = 0x07,
            Bs = 0x08,
            Tab = 0x09,
            Lf = 0x0A,
            Vt = 0x0B,
            Ff = 0x0C,
            Cr = 0x0D,
            So = 0x0E,
            Si = 0x0F,
            Dle = 0x10,
            Dc1 = 0x11,
            Dc2 = 0x12,
            Dc3 = 0x13,
            Dc4 = 0x14,
            Nak = 0x15,
            Syn = 0x16,
            Etb = 0x17,
            Can = 0x18,
            Em = 0x19,
            Sub = 0x1A,
            Esc = 0x1B,
            Fs = 0x1C,
            Gs = 0x1D,
            Rs = 0x1E,
            Us = 0x1F;

        /// <summary>
        /// Expression-bodied, so each read builds a new Dictionary and wrapper; cache the result
        /// when reading it in a loop. Only bytes 0x00–0x1F are keys, so indexing with any other
        /// byte, such as 0x20, throws KeyNotFoundException; use TryGetValue when the byte may be
        /// printable.
        /// </summary>
        public static ReadOnlyDictionary<byte, string> NameByCode =>
            new ReadOnlyDictionary<byte, string>(
                new Dictionary<byte, string>
                {
                    [Nul] = "[Nul]",
                    [Soh] = "[Soh]",
                    [Stx] = "[Stx]",
                    [Etx] = "[Etx]",
                    [Eot] = "[Eot]",
                    [Enq] = "[Enq]",
                    [Ack] = "[Ack]",
                    [Bel] = "[Bel]",
                    [Bs] = "[Bs]",
                    [Tab] = "[Tab]",
                    [Lf] = "[Lf]",
                    [Vt] = "[Vt]",
                    [Ff] = "[Ff]",
                    [Cr] = "[Cr]",
                    [So] = "[So]",
                    [Si] = "[Si]",
                    [Dle] = "[Dle]",
                    [Dc1] = "[Dc1]",
                    [Dc2] = "[Dc2]",
                    [Dc3] = "[Dc3]",
                    [Dc4] = "[Dc4]",
                    [Nak] = "[Nak]",
                    [Syn] = "[Syn]",
                    [Etb] = "[Etb]",
                    [Can] = "[Can]",
                    [Em] = "[Em]",
                    [Sub] = "[Sub]",
                    [Esc] = "[Esc]",
                    [Fs] = "[Fs]",
                    [Gs] = "[Gs]",
                    [Rs] = "[Rs]",
                    [Us] = "[Us]"
                });
    }
}
