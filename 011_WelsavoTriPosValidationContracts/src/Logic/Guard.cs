/*
 * Core guard methods. Each checks one condition on a value and returns the value unchanged when it
 * holds, so calls can be chained into assignments; otherwise it throws with a ValidationMessages
 * text followed by the caller location from BuildCaller. The two validation guards pass the caller
 * file, member and line on to ModelValidation, so a validation exception names the code that
 * called the guard rather than the guard itself.
 */
using Welsavo.TriPos.Validation.Contracts.Const;
using Welsavo.TriPos.Validation.Contracts.Validations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using static Welsavo.TriPos.Validation.Contracts.Const.ValidationMessages;


namespace Welsavo.TriPos.Validation.Contracts.Logic
{
    public static partial class Guard
    {
        public static void ThrowIfFileNotFound(
            string filePath,
            string variableName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // File.Exists also returns false for null, empty or malformed paths, for directories
            // and for files the process cannot see, so all of these throw here.
            if (File.Exists(filePath))
            {
                return;
            }

            throw new FileNotFoundException(
                $"{FileNotFound(filePath)}:variable:{variableName}:caller: {BuildCaller(callerPath, callerName, lineNumber)}");
        }

        /// <summary>
        /// Ensures that <paramref name="value"/> is not null, otherwise it will throw an exception.
        /// </summary>
        /// <typeparam name="T">Any "object" type.</typeparam>
        /// <param name="value">This is the parameter being checked.</param>
        /// <param name="objectName">What the object is named.</param>
        public static T ThrowIfNull<T>(
            T value,
            string objectName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // For a non-nullable value type this test is always false, so an int is never rejected
            // here; a Nullable<T> without a value is rejected.
            if (value == null)
            {
                throw new ArgumentNullException(
                    $"{ValueCannotBeNull(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
            }

            return value;
        }

        /// <summary>
        /// Ensures that <paramref name="value"/> is not null or the default value for the type. i.e. if the
        /// parameter is a long and the value is 0, it will throw an exception.
        /// </summary>
        /// <typeparam name="T">Any "object" type.</typeparam>
        /// <param name="value">This is the parameter being checked.</param>
        /// <param name="objectName">What the object is named.</param>
        public static T ThrowIfNullOrDefault<T>(
            T value,
            string objectName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            if (value == null)
            {
                throw new ArgumentNullException(
                    $"{ValueCannotBeNull(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
            }


            // Reached only with a non-null value, so default(T) matters for value types: 0, false
            // or Guid.Empty throw, while a string "" passes because default(string) is null.
            if (value.Equals(default(T)))
            {
                throw new ArgumentNullException(
                    $"{ValueCannotBeNullOrEmpty(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
            }

            return value;
        }

        public static IList<T> ThrowIfNullOrEmpty<T>(
            IList<T> value,
            string objectName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // The null-conditional gives null for a null list, and null > 0 is false, so both a
            // null list and an empty one throw.
            if (value?.Count > 0)
            {
                return value;
            }

            throw new ArgumentNullException(
                $"{ValueCannotBeNullOrEmpty(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
        }

        public static TModel ThrowIfValidationFails<TModel> (
            TModel value,
            string nameOfObject,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) where TModel : ModelValidation
        {
            // The caller values are forwarded, so a null failure also points at the original call
            // site.
            ThrowIfNull(value, nameOfObject, callerPath, callerName, lineNumber);

            // With throwExceptions true, a failing model raises ModelValidationException, so
            // reaching the return means every validator passed.
            value.Validate(throwExceptions:true, callerFilePath: callerPath, callerName: callerName, callerLine:lineNumber);
            return value;
        }

        public static async Task<TModel> ThrowIfValidationFailsAsync<TModel>(
            TModel value,
            string nameOfObject,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) where TModel : ModelValidation
        {
            ThrowIfNull(value, nameOfObject, callerPath, callerName, lineNumber);

            // No cancellation token is passed, so a run cannot be cancelled through this guard.
            await value.ValidateAsync(
                    throwExceptions: true,
                    callerFilePath: callerPath,
                    callerName: callerName,
                    callerLine: lineNumber)
                .ConfigureAwait(false);
            return value;
        }

        /// <summary>
        /// Reorders the arguments into GetCallerString's name, path, line order.
        /// </summary>
        private static string BuildCaller(string callerPath, string callerName, int lineNumber = 0)
        {
            return GetCallerString(callerName, callerPath, lineNumber);
        }
    }
}
