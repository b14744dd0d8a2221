using System;
using System.Collections.Generic;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// EMV application data printed on receipts. Tags holds any further key and value pairs and may
    /// be null.
    /// </summary>
    public class ReceiptEmvDto
    {
        /// <summary>
        /// Displays the Application Identifier
        /// </summary>
        /// <remarks>EMV Tag 84</remarks>
        public string ApplicationIdentifier { get; set; }
        /// <summary>
        /// s the Application Label
        /// </summary>
        /// <remarks>EMV Tag 50</remarks>
        public string ApplicationLabel { get; set; }
        /// <summary>
        /// Gets or sets the Application Preferred Name
        /// </summary>
        /// <remarks>EMV Tag 9F12</remarks>
        public string ApplicationPreferredName { get; set; }
        /// <summary>
        /// Gets or sets the Cryptogram
        /// </summary>
        /// <remarks>EMV Tag 9F26</remarks>
        public string Cryptogram { get; set; }
        /// <summary>
        /// Gets or sets the Tags
        /// </summary>
        public List<TagDto> Tags { get; set; }
        /// <summary>
        /// Gets or sets the Issuer Code Table Index
        /// </summary>
        public string IssuerCodeTableIndex { get; set; }

    }
}
