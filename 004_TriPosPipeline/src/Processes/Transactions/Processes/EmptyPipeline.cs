/*
 * Rejects a null request, logs a trace entry and hands the request straight to a delegate supplied
 * at construction, with no steps in between.
 */
using System;
using System.Threading.Tasks;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class EmptyPipeline<TRequestDto, TResponseDto>
        : IProcessRequest<TRequestDto, TResponseDto>
        where TRequestDto : class, IRequestId
        where TResponseDto : class
    {
        private readonly Func<TRequestDto, Task<TResponseDto>> hostProcessRequestFunc;

        /// <summary>
        /// Protected, so only derived classes create instances and supply the delegate.
        /// </summary>
        protected EmptyPipeline(Func<TRequestDto, Task<TResponseDto>> hostProcessRequestFunc)
        {
            this.hostProcessRequestFunc = hostProcessRequestFunc;
        }

        public Task<TResponseDto> ProcessRequestAsync(TRequestDto request)
        {
            request.ThrowIfArgIsNull(nameof(request));

            Log.Trace("Processing pipeline request", request);

            // The delegate's task is returned as is, without awaiting or wrapping it.
            return hostProcessRequestFunc(request);
        }
    }
}
