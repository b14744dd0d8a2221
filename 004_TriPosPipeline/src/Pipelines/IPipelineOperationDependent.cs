/*
 * Lists the operation types something depends on and accepts operation instances to register.
 */
using System;
using System.Collections.Generic;

namespace TriPos.Pipeline.Pipelines
{
	public interface IPipelineOperationDependent
	{
		List<Type> OperationTypes { get; }

		void RegisterOperation(object operation);
	}
}
