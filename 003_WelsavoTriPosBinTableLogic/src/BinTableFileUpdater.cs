/*
 * Runs one update cycle. It clears or creates Staging, downloads the archive to
 * ApplicationPath/FileName under a retry policy, extracts it into Staging, and deletes the
 * download. It then hands the first ".gz" file found in Staging to the file mover for validation
 * and installation. The policy is built once in the constructor from the options, so retry
 * settings are fixed per instance.
 */
namespace Welsavo.TriPos.BinTable.Logic;

using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Contracts.Interfaces;
using Models;
using Polly;
using Utility;
using Validation.Contracts.Logic;

public class BinTableFileUpdater : IBinTableFileUpdater
{
    #region fields

    private readonly BinTableUpdateOptions _binTableUpdateOptions;
    private readonly IBinFileMovement _binFileMovement;
    private readonly IBinTableFileDownloader _binTableFileDownloader;
    private readonly IAsyncPolicy _retryPolicy;

    #endregion fields

    #region ctor

    public BinTableFileUpdater(
        BinTableUpdateOptions binTableUpdateOptions,
        IBinTableFileDownloader binTableFileDownloader,
        IBinFileMovement binFileMovement = null)
    {
        _binTableUpdateOptions = Guard.ThrowIfNull(binTableUpdateOptions, nameof(binTableUpdateOptions));
        _binTableFileDownloader = Guard.ThrowIfNull(binTableFileDownloader, nameof(binTableFileDownloader));

        // The default mover is built without a comparer, so the unchanged-signature check is
        // skipped unless a mover is injected.
        _binFileMovement = binFileMovement ?? new BinFileMovement();
        _retryPolicy = CreatePolicy();
    }

    #endregion ctor

    #region interface implementation

    public async Task UpdateAsync()
    {
        var stagingPath = Path.Combine(_binTableUpdateOptions.ApplicationPath, "Staging");

        if (!Directory.Exists(stagingPath))
        {
            Directory.CreateDirectory(stagingPath);
        }
        else
        {
            // Emptying Staging before the download keeps leftovers from an earlier run from being
            // picked up by the "*.gz" search below.
            _binFileMovement.CleanUpFolder(stagingPath);
        }

        await DownloadBinFileAsync().ConfigureAwait(false);

        // extract from gz to staging
        GzUnZip.ExtractFilesToStaging(new FileInfo(Path.Combine(_binTableUpdateOptions.ApplicationPath, _binTableUpdateOptions.FileName)), stagingPath);

        var filePath = Path.Combine(_binTableUpdateOptions.ApplicationPath, _binTableUpdateOptions.FileName);

        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        // Get only the bin file in the extracted bin file name
        var binFileName = Path.GetFileName(Directory.GetFiles(stagingPath, "*.gz").FirstOrDefault());

        if (string.IsNullOrEmpty(binFileName))
        {
            // Staging is emptied before the null guard runs, so a failed extraction leaves no
            // partial files behind.
            _binFileMovement.CleanUpFolder(stagingPath);
        }

        Guard.ThrowIfNull(binFileName, nameof(binFileName));

        await _binFileMovement.ValidateAndMoveAsync(_binTableUpdateOptions.ApplicationPath, binFileName)
                .ConfigureAwait(false);
    }

    #endregion interface implementation

    #region private methods

    private async Task DownloadBinFileAsync()
    {
        // Each retry repeats the whole download to the same target path.
        await _retryPolicy.ExecuteAsync(
                async () =>
                {
                    await _binTableFileDownloader.DownloadToAsync(Path.Combine(_binTableUpdateOptions.ApplicationPath, _binTableUpdateOptions.FileName)).ConfigureAwait(false);
                })
            .ConfigureAwait(false);
    }

    private IAsyncPolicy CreatePolicy()
    {
        // Retries on any exception. Polly numbers retries from 1, so the delay is base × (n − 1):
        // with the defaults of 3 retries and 60 s, it waits 0 s, 60 s and 120 s, for up to 4
        // attempts in all.
        return Policy.Handle<System.Exception>()
            .WaitAndRetryAsync(
                retryCount: _binTableUpdateOptions.RetryAttemptCount,
                sleepDurationProvider: (retryCount) => System.TimeSpan.FromSeconds(_binTableUpdateOptions.BaseRetryDelayInSeconds * (retryCount - 1)));
    }

    #endregion private methods
}
