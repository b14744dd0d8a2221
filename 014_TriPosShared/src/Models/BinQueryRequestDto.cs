/*
 * Marks a BIN query request, tagged as mapped to the client API BinQueryRequest type.
 */
using AutoMapper;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.BinQueryRequest))]
    public class BinQueryRequestDto : RequestBaseDto
    {
        public bool InvokeManualEntry { get; set; }
    }
}
