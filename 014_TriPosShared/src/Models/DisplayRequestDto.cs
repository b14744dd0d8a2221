/*
 * Sends text to a display, tagged as mapped to the client API DisplayRequest type.
 */
using System.Collections.Generic;
using AutoMapper;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.DisplayRequest))]
    public class DisplayRequestDto : RequestBaseDto
    {
        public string Text { get; set; }

        /// <summary>
        /// MultiLineText is flagged to be ignored by that mapping, so only Text is carried across.
        /// </summary>
        [PosApiMapped(IgnoreMap = true)]
        public List<string> MultiLineText { get; set; }
    }
}
