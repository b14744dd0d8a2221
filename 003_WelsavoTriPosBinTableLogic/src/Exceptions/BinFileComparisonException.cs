/*
 * An exception that keeps a list of messages; its Message joins the base message and that list
 * with commas. The string and list constructors skip the caller entry on empty input. The
 * Exception-wrapping and list constructors append the compiler-supplied caller file, member and
 * line as a final entry.
 */
using Welsavo.TriPos.BinTable.Contracts.Const;

namespace Welsavo.TriPos.BinTable.Logic.Exceptions;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

[Serializable]
public class BinFileComparisonException: Exception
{
    /// <summary>
    /// Example: the string constructor calls the parameterless base, so Message begins with the
    /// default "Exception of type ..." text, then a comma, the given message, the caller entry.
    /// With an empty list, it ends in a trailing comma.
    /// </summary>
    public override string Message => $"{base.Message}," + string.Join(",", Messages);
    public IList<string> Messages { get; set; } = new List<string>();

    public BinFileComparisonException()
    {
    }

    public BinFileComparisonException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    [ExcludeFromCodeCoverage]
    protected BinFileComparisonException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    public BinFileComparisonException(
        Exception ex,
        [CallerFilePath] string callerFilePath = "",
        [CallerMemberName] string callerName = "",
        [CallerLineNumber] int lineNumber = 0)
        : base("BinTable Library caught an exception. Please review logs for more details.", ex)
    {
        AddCallerInfo(callerFilePath, callerName, lineNumber);
    }

    public BinFileComparisonException(
        string message,
        [CallerFilePath] string callerFilePath = "",
        [CallerMemberName] string callerName = "",
        [CallerLineNumber] int lineNumber = 0)
    {
        // A blank message leaves Messages empty and adds no caller entry.
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }
            
        Messages.Add(message);
        AddCallerInfo(callerFilePath, callerName, lineNumber);
    }

    public BinFileComparisonException(
        IList<string> messages,
        [CallerFilePath] string callerFilePath = "",
        [CallerMemberName] string callerName = "",
        [CallerLineNumber] int lineNumber = 0)
    {
        if (messages == null || !messages.Any())
        {
            return;
        }
            
        ((List<string>)Messages).AddRange(messages);
        AddCallerInfo(callerFilePath, callerName, lineNumber);
    }
        
    private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
    {
        Messages.Add(typeof(BinFileComparisonException).Name + ": " + 
                     BinFileComparisonMessages.GetCallerString(callerName, callerFilePath, lineNumber));
    }
}
