/*
 * Defines a single synchronous initialization entry point that accepts a cancellation token.
 */
using System.Threading;

namespace TriPos.Pipeline
{
	public interface ITriPosSetup
	{
		void InitializeTriPos(CancellationToken cancellationToken);
	}
}
