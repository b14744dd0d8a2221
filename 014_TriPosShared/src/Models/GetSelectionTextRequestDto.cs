using System;

using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class GetSelectionTextRequestDto : RequestBaseDto
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Pipe-separated: "Yes|No" splits into two entries. A null value gives an empty array, and
        /// a new array is built on every read.
        /// </summary>
        public string Options { get; set; }

        /// <summary>
        /// Gets Options as an array.
        /// </summary>
        /// <value>The split options.</value>
        public string[] SplitOptions => Options?.Split(new Char[] { '|' }) ?? new string[0];
    }
}
