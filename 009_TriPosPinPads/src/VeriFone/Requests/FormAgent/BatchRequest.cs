/*
 * Packs several requests into one XBATCH command. Each inner request's encoded bytes are turned
 * back into an ASCII string, and the results are joined with the record separator after a single
 * field separator. CreateTypeResponse walks the same list in the same order, so the response list
 * lines up with the requests by position. Requests that expect no reply get a placeholder
 * response. Validate requires a non-null list with at least one inner request.
 */
using System.Text;
using System.Collections.Generic;

using TriPos.PinPads.Common;

using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

using TriPos.PinPads.VeriFone.Responses.FormAgent;
using System.Diagnostics.CodeAnalysis;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class BatchRequest : RequestHasResponseBase<BatchResponse>
    {
        private const string Command = "XBATCH";

        public List<IRequest> Requests { get; set; } = new List<IRequest>();
        
        [ExcludeFromCodeCoverage]
        public class BatchRequestWithNoResponse : ResponseBase
        {
            public override bool Successful
            {
                get
                {
                    return true;
                }
            }

            public override bool ParseResponse(byte[] response)
            {
                return true;
            }
        }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);

            for (int i = 0; i < Requests.Count; i++ )
            {
                builder.Append(Encoding.ASCII.GetString(Requests[i].CreateRequest()));
                // The separator goes only between entries. Requests A, B and C give XBATCH, FS, A,
                // RS, B, RS, C, with no trailing RS, and a single request gives XBATCH, FS, A.
                if (i < Requests.Count - 1)
                    builder.Append(PinPadTransport.StringRs);
            }

            return builder.ToASCIIBytes();
        }

        public override BatchResponse CreateTypeResponse()
        {
            var responses = new List<IResponse>();
            foreach (var request in Requests)
            {
                // Requests without a response still get an entry here, so the list keeps one slot
                // per request in send order.
                if (request is IRequestHasResponse)
                    responses.Add(((IRequestHasResponse)request).CreateResponse());
                else
                    responses.Add(new BatchRequestWithNoResponse());
            }
            return new BatchResponse(responses);
        }

        public override bool Validate()
        {
            return Requests != null && Requests.Count > 0;
        }
    }
}
