/*
 * Validates a custom idle-screen image file and copies it to a VeriFone Form Agent PIN pad only
 * when its SHA-256 checksum differs from the one stored on the device.
 * ValidateAndStoreCustomIdleImageAsync opens one stream and passes it through the extension, size
 * and resolution checks and then the store step, which rewinds the stream before each read. The
 * device keeps the checksum in a configuration variable that is written after the image, so an
 * interrupted update is retried on the next call. Failures are logged and reported as false
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.VeriFone;
using TriPos.PinPads.WriteFile;

namespace TriPos.PinPads.IdleImage
{
    public class VeriFoneFormAgentIdleImage
    {
        private readonly IResourceHandler resourceHandler;
        private readonly VeriFoneHelper veriFoneHelper;
        /// <summary>
        /// Reads and writes the device's configuration variables; here it handles only the stored
        /// checksum.
        /// </summary>
        private readonly VeriFoneFormAgentConfiguration verifoneConfiguration;
        private readonly VeriFoneFormAgentFileHelper veriFoneFormAgentFileHelper;
        private const string CustomIdleImageName = "CustomIdle";
        private const string CustomIdleImageChecksumVariable = "CustomIdleChecksum";
        /// <summary>
        /// This is 5 × 1024 × 1024 bytes, and a file of exactly this size still passes.
        /// </summary>
        private const long CustomIdleImageMaxByteSize = 5242880; // 5MB
        /// <summary>
        /// Compared case-sensitively with the result of Path.GetExtension, which keeps the dot, so
        /// ".JPG" and ".jpeg" are rejected.
        /// </summary>
        private readonly List<string> supportedCustomIdleExtensions = new List<string> { ".jpg", ".png" };

        public VeriFoneFormAgentIdleImage(IResourceHandler resourceHandler, VeriFoneHelper veriFoneHelper, IRequestHandler requestHandler)
        {
            this.resourceHandler = resourceHandler;
            this.veriFoneHelper = veriFoneHelper;
            verifoneConfiguration = new VeriFoneFormAgentConfiguration(requestHandler);
            veriFoneFormAgentFileHelper = new VeriFoneFormAgentFileHelper(requestHandler);
        }


        /// <summary>
        /// Returns true only when the image passed every check and the device copy already matched
        /// or was updated. A blank path returns false without logging.
        /// </summary>
        public async Task<bool> ValidateAndStoreCustomIdleImageAsync(string imageFile, Guid requestGuid, MxType type)
        {
            bool isCustomIdleEnabled = false;

            if (!string.IsNullOrWhiteSpace(imageFile))
            {
                Log.Debug("Attempting to load custom idle image", requestGuid);
                try
                {
                    // One stream serves both validation and upload, and it is disposed only after
                    // the awaited store finishes.
                    using (var imageStream = RetrieveCustomIdleImage(imageFile))
                    {
                        var customIdleImageExtension = Path.GetExtension(imageFile);
                        var validationStage = ValidateCustomIdleImage(imageFile, imageStream, customIdleImageExtension, requestGuid, type);
                        if (validationStage)
                        {
                            // Runs only after validation passed, and a failed store turns the
                            // result back to false.
                            validationStage = await StoreCustomIdleImageAsync(imageStream, customIdleImageExtension, requestGuid);
                        }

                        if (validationStage)
                        {
                            isCustomIdleEnabled = true;
                            Log.Debug("Custom idle image loaded successfully", requestGuid);
                        }
                        else
                        {
                            Log.Debug("Failed to load custom idle image", requestGuid);
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    // Thrown by RetrieveCustomIdleImage when the resolved path does not exist.
                    Log.Error("Custom idle image cannot be found at the following location: " + imageFile, requestGuid);
                }
                catch (Exception exception)
                {
                    // Any other error from opening or validating ends here, for example an MxType
                    // with no ScreenSizes entry.
                    Log.Error("An error occurred while trying to validate custom idle image.", exception, requestGuid);
                }
            }

            return isCustomIdleEnabled;

        }

        private bool ValidateCustomIdleImage(string imageFile, Stream stream, string customIdleImageExtension, Guid requestGuid, MxType type)
        {
            bool validationStage = false;
            Log.Debug("Validating supported custom idle screen image type", requestGuid);
            if (supportedCustomIdleExtensions.Contains(customIdleImageExtension))
            {
                Log.Debug("Validating custom idle screen image file size", requestGuid);
                if (stream.Length <= CustomIdleImageMaxByteSize)
                {
                    validationStage = ValidateImageResolution(imageFile, stream, requestGuid, type);
                }
                else
                {
                    Log.Error(
                        $"Custom idle image is too large. A max of {CustomIdleImageMaxByteSize:N0} bytes is supported and {imageFile} is {stream.Length:N0} bytes",
                        requestGuid);
                }
            }
            else
            {
                Log.Error("Invalid image type for custom idle image: " + imageFile, requestGuid);

            }

            return validationStage;
        }

        private bool ValidateImageResolution(string imageFile, Stream stream, Guid requestGuid, MxType type)
        {
            bool validationStage = false;
            // Looked up by the MxType's numeric value, so the enum order must match the order of
            // ScreenSizes.
            var screenSize = veriFoneHelper.ScreenSizes[(int)type];
            // Allows up to twice the screen size in each dimension: a 320×480 screen accepts
            // images up to 640×960.
            var maxResolution = new ScreenSize
            {
                Width = screenSize.Width * 2,
                Height = screenSize.Height * 2
            };
            // Rewound so the resolution reader starts at the first byte, whatever position
            // GetResource left.
            stream.Position = 0;
            var resolution = resourceHandler.GetImageResourceResolution(stream);

            if (resolution.Width <= maxResolution.Width && resolution.Height <= maxResolution.Height)
            {
                validationStage = true;
            }
            else
            {
                Log.Error($"Custom idle image has a resolution that is too high: {imageFile} Max Resolution Allowed W:{maxResolution.Width} H:{maxResolution.Height}", requestGuid);
            }

            return validationStage;
        }

        private Stream RetrieveCustomIdleImage(string imageFile)
        {
            if (!string.IsNullOrWhiteSpace(imageFile))
            {
                // Turns the given name into its location on disk before the existence check.
                imageFile = FileUtility.GetFileLocationOnDisk(imageFile);
            }

            if (!resourceHandler.Exists(imageFile))
            {
                // The message is the resolved path, not the name the caller passed.
                throw new FileNotFoundException(imageFile);
            }

            return resourceHandler.GetResource(imageFile);
        }

        private async Task<bool> StoreCustomIdleImageAsync(Stream stream, string customIdleImageExtension, Guid requestGuid)
        {
            using (var sha256 = SHA256.Create())
            {
                bool successful = false;
                try
                {
                    Log.Debug("Comparing custom idle image checksum with PIN pad", requestGuid);
                    var CustomIdleImageFullName = CustomIdleImageName + customIdleImageExtension;
                    // Rewound because the resolution check already read the stream. ComputeHash
                    // reads from the current position, so hashing from the middle would give a
                    // wrong checksum.
                    stream.Position = 0;
                    string streamHash = sha256.ComputeHash(stream).ToHexString();
                    // Compares the image's hex SHA-256 with the checksum stored on the device. If
                    // they are equal, the upload is skipped.
                    if (await verifoneConfiguration.GetConfigurationAsync(CustomIdleImageChecksumVariable, requestGuid) != streamHash)
                    {
                        Log.Debug("Custom idle image checksum does not match PIN pad's, updating image", requestGuid);
                        // The image is written before the checksum, so a failed write leaves the
                        // old checksum in place and the next call uploads again.
                        await veriFoneFormAgentFileHelper.FileWriteAsync(CustomIdleImageFullName, stream, true, requestGuid);
                        Log.Debug("Setting new custom idle image checksum value", requestGuid);
                        await verifoneConfiguration.SetConfigurationAsync(CustomIdleImageChecksumVariable, streamHash, requestGuid);
                    }
                    else
                    {
                        Log.Debug("Custom idle image checksum matches PIN pad's, no need to update", requestGuid);
                    }
                    successful = true;
                }
                catch (Exception ex)
                {
                    // Store errors are logged here and returned as false, so they never reach the
                    // caller's catch blocks.
                    Log.Error("Failed to store custom idle image on PIN pad.", ex, requestGuid);
                }
                return successful;
            }
        }
    }
}
