/*
 * Guards for strings and for objects bound from configuration. Each method returns its input
 * unchanged when the check passes, so it can wrap an assignment; otherwise it throws with the
 * message text followed by the caller location.
 */
using Welsavo.TriPos.Validation.Contracts.Const;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Welsavo.TriPos.Validation.Contracts.Logic
{
    public static partial class Guard
    {
        /// <summary>
        /// A null object is returned as null without throwing. Only a non-null object whose
        /// properties are all null is rejected.
        /// </summary>
        public static object ThrowIfAllConfigurationPropertiesAreNull(
            object objectToCheck,
            string nameOfObject,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            if (objectToCheck == null)
            {
                return null;
            }

            if (AllPropertiesNull(objectToCheck) == false)
            {
                return objectToCheck;
            }

            throw new ArgumentException(
                $"{ValidationMessages.InvalidConfigurationSection(nameOfObject)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
        }

        public static bool AllPropertiesNull(object objectToCheck)
        {
            if (objectToCheck == null) return true;

            // Reads every public property by reflection, static ones included. A type with no
            // public properties counts as all null, because All on an empty sequence is true, so
            // the guard above throws for it.
            return objectToCheck.GetType().GetProperties().Select(pi => pi.GetValue(objectToCheck)).All(value => value == null);
        }

        public static string ThrowIfNullOrWhitespace(
            string value, 
            string objectName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException(
                    $"{ValidationMessages.ValueCannotBeNull(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
            }

            return value;
        }

        public static string ThrowIfNullOrEmpty(
            string value,
            string objectName,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Unlike ThrowIfNullOrWhitespace, "   " passes here; only null and "" throw.
            if (!String.IsNullOrEmpty(value))
            {
                return value;
            }

            throw new ArgumentNullException(
                $"{ValidationMessages.ValueCannotBeNullOrEmpty(objectName)}:caller:{BuildCaller(callerPath, callerName, lineNumber)}");
        }
    }
}
