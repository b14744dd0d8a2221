/*
 * Carries the inputs for a BIN query (application, credentials, signature, test mode, lane, card
 * data) and its outcome flags BinQuerySuccessful and Prepaid. All members are settable, so one
 * object serves as request and result.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IBinQueryDto : IRequestId
    {
        ApplicationSection ApplicationSection { get; set; }
        CredentialsSection Credentials { get; set; }
        string AuthorizationSignature { get; set; }
        bool ReturnLogs { get; set; }
        TestModeDto TestMode { get; set; }
        ILaneContext Lane { get; set; }
        CardData CardData { get; set; }
        bool BinQuerySuccessful { get; set; }
        bool Prepaid { get; set; }
    }
}
