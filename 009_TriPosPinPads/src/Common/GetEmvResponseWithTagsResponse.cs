/*
 * Pairs the flags describing an EMV response with its TLV tag collection.
 */
using System;

namespace TriPos.PinPads.Common
{
    public class GetEmvResponseWithTagsResponse
    {
        public EmvResponseWithTagsType Type { get; set; }

        public TriPos.Shared.Common.TlvCollection Tags { get; set; }
    }
}
