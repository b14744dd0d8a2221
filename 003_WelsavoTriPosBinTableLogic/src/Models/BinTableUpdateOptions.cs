/*
 * Holds the updater's settings: the folder where the downloaded, staged, archived and error files
 * live, the download's file name, and the retry count and base delay. Each value passes through
 * Guard before it is stored, and the values cannot change afterwards.
 */
namespace Welsavo.TriPos.BinTable.Logic.Models;

using Validation.Contracts.Logic;

public class BinTableUpdateOptions
{
    public string ApplicationPath { get; private set; }

    public string FileName { get; private set; }

    public int RetryAttemptCount { get; private set; }

    public int BaseRetryDelayInSeconds { get; private set; }

    /// <summary>
    /// The defaults give 3 retries with delays of 0 s, 60 s and 120 s.
    /// </summary>
    public BinTableUpdateOptions(string applicationPath, string fileName, int retryAttemptCount = 3, int baseRetryDelayInSeconds = 60)
    {
        ApplicationPath = Guard.ThrowIfNullOrWhitespace(applicationPath, nameof(applicationPath));
        FileName = Guard.ThrowIfNullOrWhitespace(fileName, nameof(fileName));
        RetryAttemptCount = Guard.ThrowIfNullOrDefault(retryAttemptCount, nameof(retryAttemptCount));
        BaseRetryDelayInSeconds = Guard.ThrowIfNullOrDefault(baseRetryDelayInSeconds, nameof(baseRetryDelayInSeconds));
    }
}
