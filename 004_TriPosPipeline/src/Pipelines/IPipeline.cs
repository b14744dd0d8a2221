/*
 * Declares a pipeline initialized with request-identified data and run asynchronously; TData must
 * be a class with a parameterless constructor.
 */
using System.Threading.Tasks;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines
{
	public interface IPipeline<in TIntialize, TData>
		where TIntialize : class, IRequestId
		where TData : class, new()
	{
		Task<TData> ExecuteAsync();
		void InitializePipeline(TIntialize intializeData);
	}
}
