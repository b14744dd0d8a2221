 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Asks the pin pad to show a contract text with header lines and capture a signature.
    /// </summary>
    public class RequestContractSignatureDto : RequestBaseDto
    {
        /// <summary>
        /// Header description to display for the user (a.k.a. ADF 1)
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// Sub-Header description to display for the user (a.k.a ADF 2)
        /// </summary>
        public string SubHeader { get; set; }
        /// <summary>
        /// Main part of the message to display for the user
        /// </summary>
        public string Text { get; set; }
    }
}
