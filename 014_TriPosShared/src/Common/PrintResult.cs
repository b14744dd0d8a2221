/*
 * Printer outcomes; PrintSuccess is 0, so an unset value reads as success.
 */
namespace TriPos.Shared.Common
{
    public enum PrintResult
    {
        PrintSuccess,
        PrintFailure,
        NoPrinter,
        InvalidPrintDataFormat,
        OutOfPaper,
        PrintProblem
    }
}
