/*
 * Base runner for a typed pipeline. InitializePipeline stores the request, and ExecuteAsync
 * validates it, builds a new TData, fills it, then passes that one object through each registered
 * operation in list order. Operations are added with RegisterOperation and can be reordered or
 * removed before a run; OperationTypes is a separate list of types that subclasses fill.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Shared.Requests;
using ServiceStack;

namespace TriPos.Pipeline.Pipelines
{
    public abstract class Pipeline<TInitialize, TData> : IPipeline<TInitialize, TData>, IPipelineOperationDependent
        where TInitialize : class, IRequestId
        where TData : class, new()
    {
        protected readonly List<IOperation> Operations;
        protected bool IsInitialized;
        protected TInitialize InitializationData;

        protected Pipeline()
        {
            OperationTypes = new List<Type>();
            Operations = new List<IOperation>();
        }

        [ExcludeFromCodeCoverage]
        public List<Type> OperationTypes { get; }

        /// <summary>
        /// The argument is cast to IOperation, so an object that doesn't implement it throws
        /// InvalidCastException here rather than during a run.
        /// </summary>
        public void RegisterOperation(object operation)
        {
            Operations.Add((IOperation)operation);
        }

        public void InitializePipeline(TInitialize initializeData)
        {
            initializeData.ThrowIfNull(nameof(initializeData));

            InitializationData = initializeData;
            IsInitialized = true;
        }

        public virtual async Task<TData> ExecuteAsync()
        {
            CheckIfPipelineCanRun();

            var data = new TData();

            InitializePipelineData(data);

            foreach (var operation in Operations)
            {
                try
                {
                    await operation.ExecuteAsync(data).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await HandleOperationExceptionAsync(ex, data).ConfigureAwait(false);
                    // The first failing operation ends the run: after the subclass handles the
                    // exception, no later operation runs, and the partly filled data is still
                    // returned.
                    break;
                }
            }

            return data;
        }

        public void RemoveOperation(Type operationType)
        {
            foreach (var registeredOperation in Operations)
            {
                if (registeredOperation.GetType() == operationType)
                {
                    // Breaking right after Remove is required, because continuing a foreach over a
                    // modified List throws InvalidOperationException. Only the first operation of
                    // exactly that runtime type is removed; derived types never match.
                    Operations.Remove(registeredOperation);
                    break;
                }
            }
        }

        public void MoveOperation(int moveToIndex, Type operationType)
        {
            foreach (var registeredOperation in Operations)
            {
                if (registeredOperation.GetType() == operationType)
                {
                    Operations.Remove(registeredOperation);
                    // moveToIndex counts positions after the removal. With A, B, C, moving A to
                    // index 2 gives B, C, A. An index above the shortened count makes Insert throw
                    // after the operation was already removed.
                    Operations.Insert(moveToIndex, registeredOperation);
                    break;
                }
            }
        }

        protected abstract void InitializePipelineData(TData data);
        protected abstract void CheckIfPipelineCanRun();
        protected abstract Task HandleExceptionAsync(Exception exception, TData data);
        protected abstract Task HandleOperationExceptionAsync(Exception exception, TData data);
    }
}
