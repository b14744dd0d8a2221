/*
 * Covers the request-id filter's echo, repeat and format rules, and the lane locker's rule of one
 * holder per lane id.
 */
using System;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Exceptions;
using Xunit;

namespace TriPos.Tests.Api
{
    public class RequestChecksTests
    {
        [Fact]
        public void Request_id_is_echoed_once_and_a_repeat_or_a_non_guid_is_rejected()
        {
            var filter = new RequestIdFilter(new DistHeaderRequestId());
            var requestId = Guid.NewGuid();
            var first = new FakeRequest();
            first.Headers["tp-request-id"] = requestId.ToString("N");
            var dto = new SaleRequest { LaneId = 1 };

            // The header is in N format, 32 hex digits without hyphens; the filter stores the id
            // on the DTO and echoes it in D format with hyphens.
            filter.PopulateRequestId(first, first.Response, dto);

            Assert.Equal(requestId.ToString("D"), dto.RequestId);
            Assert.Equal(requestId.ToString("D"), first.Response.GetHeader("tp-request-id"));

            // Same filter instance and same GUID, now in D format and on lane 2: it is still
            // refused, so the repeat check does not depend on the header text or the lane.
            var repeat = new FakeRequest();
            repeat.Headers["tp-request-id"] = requestId.ToString();
            Assert.Throws<InvalidRequestIdHeaderException>(() => filter.PopulateRequestId(repeat, repeat.Response, new SaleRequest { LaneId = 2 }));

            var notGuid = new FakeRequest();
            notGuid.Headers["tp-request-id"] = "12345";
            Assert.Throws<InvalidRequestIdHeaderException>(() => filter.PopulateRequestId(notGuid, notGuid.Response, new SaleRequest { LaneId = 1 }));
        }

        [Fact]
        public async Task A_locked_lane_refuses_a_second_request_until_it_is_released()
        {
            var locker = new LaneLocker();
            var holder = new RebootLaneRequest { LaneId = 7 };

            // The holder DTO is kept so the same object can be passed to ReleaseLaneAsync;
            // meanwhile another request for lane 7 fails with LaneException.
            await locker.LockLaneAsync(holder);
            var busy = await Assert.ThrowsAsync<LaneException>(() => locker.LockLaneAsync(new RebootLaneRequest { LaneId = 7 }));
            await locker.ReleaseLaneAsync(holder);
            await locker.LockLaneAsync(new RebootLaneRequest { LaneId = 7 });

            Assert.Equal("Lane 7 is currently in use.", busy.Message);
        }
    }
}
