namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;

	using TriPos.PinPads.Common;
	using TriPos.PinPads.Configuration;
	using TriPos.PinPads.Exceptions;
	using TriPos.PinPads.Ingenico.Utilities;
	using TriPos.Shared.Common;
	using TriPos.Shared.Configuration;
	using TriPos.Shared.Extensions;
	using TriPos.Shared.Logging;
	using TriPos.Shared.Utilities;

	/// <inheritdoc />
	public class IngenicoUppPinPadAutomaticFileUpdate : IngenicoPinPadAutomaticFileUpdate
	{
		/// <summary>
		/// 5242880 bytes is 5 * 1024 * 1024, so an image of exactly 5 MiB still passes the size
		/// check.
		/// </summary>
		private const long CustomIdleImageMaxByteSize = 5242880;

		/// <summary>
		/// Matched case-sensitively against Path.GetExtension, so ".JPG" or ".PNG" fails
		/// validation.
		/// </summary>
		private readonly List<string> supportedCustomIdleExtensions = new List<string> { ".jpg", ".png", ".jpeg" };

		/// <summary>Initializes a new instance of the <see cref="IngenicoUppPinPadAutomaticFileUpdate" /> class.</summary>
		/// <param name="fileDownloader">The file downloader.</param>
		/// <param name="pinPadConfiguration">The PIN pad configuration.</param>
		public IngenicoUppPinPadAutomaticFileUpdate(IPinPadFileDownloader fileDownloader, IPinPadConfiguration pinPadConfiguration)
			: base(fileDownloader, pinPadConfiguration)
		{
		}

		/// <summary>Sets the type of the ingenico os.</summary>
		public override void SetIngenicoOsType()
		{
			this.osType = IngenicoOsType.UPP;
		}

		/// <summary>Loads the prompts resource.</summary>
		/// <param name="isCanadaProcessor">if set to <c>true</c> [is canada processor].</param>
		/// <returns></returns>
		public override Task LoadPromptsResource(bool isCanadaProcessor = false)
		{
			// The Canada suffix goes before the package extension, so the device receives a
			// different package name per processor rather than the same file.
			return this.LoadAsync(
			    ResourceType.Prompts,
			    "CB5BTCUSTPROMPT" + (isCanadaProcessor ? CanadaSufix : string.Empty) + PackageFileExtension,
			    ConfigIdUserVariablePromptsVersion);
		}

		/// <summary>Loads the secure execution resource.</summary>
		/// <param name="isCanadaProcessor">if set to <c>true</c> [is canada processor].</param>
		/// <returns></returns>
		public override Task LoadSecBinResource(bool isCanadaProcessor = false)
		{
			return this.LoadAsync(
			    ResourceType.Secbin,
			    "CB5BTSECBIN" + (isCanadaProcessor ? CanadaSufix : string.Empty) + PackageFileExtension,
			    ConfigIdUserVariableSecBinVersion);
		}

		/// <summary>Loads the tags XML resource.</summary>
		/// <returns></returns>
		public override Task LoadTagsXmlResource()
		{
			return this.LoadAsync(ResourceType.Xml, "TAGS.XML", ConfigIdUserVariableTagsXmlVersion);
		}

		/// <summary>
		/// Loads a custom idle image if passed in the idle configuration and the CRC checksum on the PIN
		/// pad does not match the source file.
		/// </summary>
		/// <param name="idleImage">The path to the file containing the custom idle image to load.</param>
		/// <param name="unitTest">if set to <c>true</c> [unit test].</param>
		/// <returns>The path to the file, so that the configuration looks right in the log</returns>
		public override async Task<string> LoadIdleImage(string idleImage, bool unitTest)
		{
			// Returns null for an empty path, a file missing on disk or an image that fails
			// validation; the path is returned only when the device already matches or the write
			// finishes.
			if (!string.IsNullOrEmpty(idleImage))
			{
				var imageUri = FileUtility.GetFileLocationOnDisk(idleImage);

				if (!string.IsNullOrEmpty(imageUri) && File.Exists(imageUri))
				{
					var imageBytes = File.ReadAllBytes(imageUri);

					Crc32 crc = new Crc32();
					// The CRC is formatted as uppercase hex without padding, and the device
					// checksum string must match it exactly for the download to be skipped.
					var sourceCheckSum = crc.Get(imageBytes).ToString("X");

					// The device is asked using the configured name, not the resolved disk path.
					var pinPadCheckSum = this.GetFileChecksum(idleImage);

					if (!sourceCheckSum.Equals(pinPadCheckSum))
					{
						var fileType = Path.GetExtension(imageUri);

						// The stream stays open so validation can read its Length and the same
						// stream can be handed to the downloader.
						using (FileStream fs = new FileStream(imageUri, FileMode.Open, FileAccess.Read))
						{
							// An empty Guid ties these log lines to no request.
							var requestGuid = Guid.Empty;

							var validation = this.ValidateCustomIdleImage(imageUri, fs, fileType, requestGuid);

							if (validation)
							{
								await this.fileDownloader.FileWriteAsync(imageUri, fs, unitTest).ConfigureAwait(false);
								Log.Debug("Custom idle image loaded successfully in device ", requestGuid);
								return idleImage;
							}

							Log.Debug("Failed to load custom idle image", requestGuid);
						}
					}
					else
					{
						return idleImage;
					}
				}
				else
				{
					Log.Trace("Could not find a file on disk");
				}
			}

			return null;
		}

		private bool ValidateCustomIdleImage(string imageFile, Stream stream, string customIdleImageExtension, Guid requestGuid)
		{
			var isValid = false;

			Log.Debug("Validating supported custom idle screen image type", requestGuid);

			if (this.supportedCustomIdleExtensions.Contains(customIdleImageExtension))
			{
				Log.Debug("Validating custom idle screen image file size", requestGuid);

				if (stream.Length <= CustomIdleImageMaxByteSize)
				{
					isValid = true;
				}
				else
				{
					Log.Error(string.Format("Custom idle image is too large. A max of {0:N0} bytes is supported and {1} is {2:N0} bytes", CustomIdleImageMaxByteSize, imageFile, stream.Length), requestGuid);
				}
			}
			else
			{
				Log.Error("Invalid image type for custom idle image: " + imageFile, requestGuid);
			}

			return isValid;
		}

		/// <summary>
		/// Gets the file candidate name used to perform the automatic file update with the PIN pad.
		/// </summary>
		/// <returns>rba file to be used in pinpad firmware version checking upgrade.</returns>
		public override string GetFileCandidateName()
		{
			var fileCandidateName = "CB5BTRCCSEC.PGZ";

			return fileCandidateName;
		}

		/// <summary>Gets the file from resources based on available types.</summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="resourcePrefix">The resource prefix.</param>
		/// <param name="fileNameBase">Name of the file base.</param>
		/// <param name="desiredExtension">The desired extension.</param>
		/// <returns></returns>
		internal override string GetFileFromResources(
		    Assembly assembly,
		    string resourcePrefix,
		    string fileNameBase,
		    int desiredExtension = 0)
		{
			// The prefix filter is case-sensitive, but the later base-name check ignores case, so
			// only names that pass both are considered.
			var rbaFilenames = assembly.GetManifestResourceNames()
										.Where(m => m.StartsWith(resourcePrefix + fileNameBase))
										.ToArray();

			// default value
			var rbaResourceName = string.Empty;

			// Keeps the resource with the highest numeric suffix, but returns at once if a name's
			// suffix equals desiredExtension. Example: with suffixes 5 and 9 and desiredExtension
			// 0, the ".9" resource is returned.
			foreach (var rbaFilename in rbaFilenames)
			{
				if (rbaFilename.Length > resourcePrefix.Length)
				{
					var resourceName = rbaFilename.Substring(resourcePrefix.Length);
					if (resourceName.StartsWith(fileNameBase, StringComparison.InvariantCultureIgnoreCase))
					{
						var ingenicoUppApplicationVersion = new IngenicoUppApplicationVersion(resourceName.Substring(fileNameBase.Length + 1));

						// A candidate whose version is no higher than the one already kept is
						// skipped before the desired-extension test, so a desired match that comes
						// after a newer resource is never returned.
						if (!string.IsNullOrWhiteSpace(rbaResourceName)
							&& (ingenicoUppApplicationVersion?.AppVersion
									<= rbaResourceName.Substring(resourcePrefix.Length + fileNameBase.Length + 1).ToIntWithDefault(0)))
						{
							continue;
						}

						if (resourceName.Replace(fileNameBase + ".", string.Empty)
							== desiredExtension.ToString())
						{
							return rbaFilename;
						}

						rbaResourceName = rbaFilename;
					}
				}
			}

			return rbaResourceName;
		}

		/// <summary>Pins the pad needs RBA update.</summary>
		/// <param name="fileCandidateName">Name of the file candidate.</param>
		/// <returns>boolean</returns>
		internal override bool PinPadNeedsRbaUpdate(string fileCandidateName)
		{
			var fileCandidateVersion = this.GetRbaFileVersion(fileCandidateName);
			Log.Trace(string.Format("Version of {0} on PIN pad: {1}", this.osType, this.applicationVersion?.AppVersion));
			Log.Trace(string.Format("Version of {0} file candidate: {1}", this.osType, fileCandidateVersion.AppVersion));

			// If the device version is unknown, the lifted comparison is false and no update is
			// reported.
			if (this.applicationVersion?.AppVersion < fileCandidateVersion.AppVersion)
			{
				// Candidates whose names start with "V" get the plain JCB cleaner, and only when
				// the update crosses from below AppVersionBelowSeven to at least
				// AppVersionAboveSeven. Other names get an SDK-specific cleaner chosen from the
				// device version alone.
				if (fileCandidateName.StartsWith("V"))
				{
					if (this.applicationVersion?.AppVersion < AppVersionBelowSeven && fileCandidateVersion.AppVersion >= AppVersionAboveSeven)
					{
						Log.Trace("downloading JCB Cleaner.....");
						// Blocks until the cleaner download finishes, so it always runs before the
						// caller starts the main download.
						this.LoadUPPJCBCleanerAsync(string.Empty).GetAwaiter().GetResult();
					}
				}

				if (!fileCandidateName.StartsWith("V"))
				{
					if (this.applicationVersion?.AppVersion < AppVersionBelowSeven)
					{
						Log.Trace("downloading JCB Cleaner SDK11....");
						this.LoadUPPJCBCleanerAsync(SDKEleven).GetAwaiter().GetResult();
					}
				}

				if (!fileCandidateName.StartsWith("V"))
				{
					// A device exactly at AppVersionBelowSeven matches neither SDK branch and gets
					// no cleaner.
					if (this.applicationVersion?.AppVersion > AppVersionBelowSeven)
					{
						if (this.applicationVersion?.AppVersion < AppVersionAboveSeven)
						{
							Log.Trace("downloading JCB Cleaner SDK14....");
							this.LoadUPPJCBCleanerAsync(SDKFourteen).GetAwaiter().GetResult();
						}
					}
				}

				Log.Trace($"{this.osType} file candidate is newer than {this.osType} on PIN pad. Downloading {this.osType} now.");
				return true;
			}

			return false;
		}

		/// <summary>Gets the RBA file version.</summary>
		/// <param name="filename">Name of the file.</param>
		/// <returns>version</returns>
		internal override ApplicationVersion GetRbaFileVersion(string filename)
		{
			// Takes the text after the last dot. Example: "CB5BTRCCSEC.PGZ" yields "PGZ". A name
			// with no dot returns null, and PinPadNeedsRbaUpdate would then throw on
			// fileCandidateVersion.
			var match = Regex.Match(filename, @"^.*\.([0-9A-Z]+)$", RegexOptions.IgnoreCase);
			if (!match.Success)
			{
				return null;
			}

			return new IngenicoUppApplicationVersion(match.Groups[1].Value);
		}

		/// <summary>Checks if the device is upp device.</summary>
		/// <returns>true for upp</returns>
		public override bool IsUppDevice()
		{
			return true;
		}

		/// <summary>Gets the name of the file by card data encryption.</summary>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <param name="isCanadaProcessor">if set to <c>true</c> [is canada processor].</param>
		/// <returns></returns>
		public override string GetFileNameByCardDataEncryption(IngenicoPinPadEmvContract ingenicoContract, bool isCanadaProcessor = false)
		{
			string fileName;
			// The index 5 key takes precedence over the Canada processor flag.
			if (ingenicoContract.IsP2peEncryptionKeyInIndex5)
			{
				fileName = "CB5BTOGSDE.PGZ";
			}
			else if (isCanadaProcessor)
			{
				fileName = "CB5BT3DES_CA.PGZ";
			}
			else
			{
				fileName = "CB5BTTDES.PGZ";
			}

			return fileName;
		}
	}
}
