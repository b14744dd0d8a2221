/*
 * Defines an async operation step with an untyped overload and a contravariant generic overload
 * for class data.
 */
using System.Threading.Tasks;

namespace TriPos.Pipeline.Pipelines
{
	public interface IOperation
	{
		Task ExecuteAsync(object data);
	}
	public interface IOperation<in T> : IOperation
		where T : class
	{
		Task ExecuteAsync(T data);
	}
}
