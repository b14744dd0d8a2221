using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico.Configuration;
using TriPos.PinPads.Ingenico.Utilities;
using TriPos.PinPads.Transport;
using TriPos.PinPads.Utilities;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Ingenico
{
    /// <summary>
    /// Implements the automatic file update for the Ingenico PIN Pads, including:
    /// <see cref="TetraDevices.RBA"/>, 
    /// <see cref="TetraDevices.EFTPOS"/>, 
    /// <see cref="TetraDevices.MX925"/>, 
    /// <see cref="TetraDevices.M000Pro"/>, 
    /// <see cref="TetraDevices.MX915Canada"/>, 
    /// <see cref="TetraDevices.WISERoamer"/>, 
    /// and <see cref="TetraDevices.DX8000"/>; and both OS-types:
    /// <see cref="IngenicoOsType.RBA"/> and 
    /// <see cref="IngenicoOsType.UPP"/>.
    /// </summary>
    public class IngenicoPinPadAutomaticFileUpdate
    {
        #region Ingenico File Candidate File Extensions
        private const string RbaFileExtension = ".OGZ";

        /// <summary>
        /// File extension for the EPG, communications file.
        /// </summary>
        protected const string PackageFileExtension = ".PGZ";

        private const string FormsFileExtension = ".TGZ";

        /// <summary>
        /// File extension for the EMV XML config file.
        /// </summary>
        protected const string TagsFileExtension = ".XML";
        #endregion

        private const string PinPadResourcesPrefix = "TriPos.PinPads.Resources.";
        private const string DefaultSignedExtension = ".tri";
        private const string DiskResourcesPrefix = "Resources";
        /// <summary>
        /// This is the embedded JSON list that maps file base names to the signed version required
        /// on disk.
        /// </summary>
        private const string DownloadFileListFileName = "IngenicoPinPadDownloadList.json";

        /// <summary>
        /// The configuration variable containing the version of the Tags XML File (EMVCONTACT.XML) which is on the pin pad
        /// </summary>
        protected const string ConfigIdUserVariableTagsXmlVersion = "0014_0021";

        /// <summary>
        /// The configuration variable containing the version of the JCB Cleaner File (UPPJCBCleaner.OGZ) which is on the UPP pin pad
        /// </summary>
        protected const string ConfigIdUserVariableJcbCleanerVersion = "0014_0022";

        /// <summary>
        /// The configuration variable containing the version of the Forms File ([PinpadModel].TGZ) which is on the pin pad
        /// </summary>
        private const string ConfigIdUserVariableFormsVersion = "0014_0025";

        /// <summary>
        /// The configuration variable containing the version of the Prompts File (CUSTPROMPT.PGZ) which is on the pin pad
        /// </summary>
        /// 
        protected const string ConfigIdUserVariablePromptsVersion = "0014_0024";

        /// <summary>
        /// The configuration variable containing the version of the Security Bin File (BIN_[PinpadModel].PGZ) which is on the pin pad
        /// </summary>
        protected const string ConfigIdUserVariableSecBinVersion = "0014_0023";

        private const string EMVContactFileName = "EMVCONTACT2.XML";
        private const string EMVContactlessFileName = "EMVCLESS2.XML";

        /// <summary>
        /// File name prefix (letter "V") for the validated RBA File (V[PinpadModel].OGZ)
        /// </summary>
        protected const string ValidatedPrefix = "V";

        /// <summary>
        /// File name suffix (letters "_CA") for the RBA File ([PinpadModel]_CA.OGZ) in Canada region
        /// </summary>
        protected const string CanadaSufix = "_CA";

        /// <summary>
        /// Timeout, in milliseconds, for PIN pad requests that need no user interaction.
        /// </summary>
        protected const int NonUserInputTimeout = 10000;

        /// <summary>
        /// Used to determine the RBA type of the PIN pad.
        /// </summary>
        protected RbaType rbaType;

        /// <summary>
        /// Application Version, used to determine if the required forms are at the appropriate levels.
        /// </summary>
        protected ApplicationVersion applicationVersion;

        /// <summary>
        /// Object to communciate with the PIN pad.
        /// </summary>
        protected readonly IPinPadFileDownloader fileDownloader;

        /// <summary>
        /// Object to manage the configuration of the PIN pad.
        /// </summary>
        protected readonly IPinPadConfiguration pinPadConfiguration;

        /// <summary>
        /// Used to determine the OS type of the PIN pad.
        /// </summary>
        protected IngenicoOsType osType;

        /// <summary>
        /// Used to determine the driver will be used on Ingenico. Check for Validated Driver accordingly
        /// </summary>
        protected bool IsValidatedUpp;

        private readonly List<IngenicoDiskFileDownloadItem> jSonFileContent;

        /// <summary>
        /// 70000 is the app-version threshold below which the "_70000" RBA file name is used.
        /// </summary>
        protected const int AppVersionBelowSeven = 70000;
        protected const int AppVersionAboveSeven = 78331;
        protected const string AppVersionBelowSevenUnderScore = "_70000";
        protected const string JCBCleaner = "UPPJCBCleaner";
        protected const string SDKEleven = "SDK11";
        protected const string SDKFourteen = "SDK14";
        protected const string JCBVersion = ".0001";
        #region Constructors

        /// <summary>
        /// Constructs the automatic file update for the Ingenico RBA and the Ingenico UPP operating systems.
        /// </summary>
        /// <param name="fileDownloader">Object to communciate with the PIN pad.</param>
        /// <param name="pinPadConfiguration">Object to manage the configuration of the PIN pad.</param>
        public IngenicoPinPadAutomaticFileUpdate(IPinPadFileDownloader fileDownloader, IPinPadConfiguration pinPadConfiguration)
        {
            this.fileDownloader = fileDownloader;
            this.pinPadConfiguration = pinPadConfiguration;
            // The download list is read once per instance. If the resource stream cannot be found,
            // construction fails.
            this.jSonFileContent = this.GetJsonFileFromManifestResource();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the RBA Type and version to <see cref="rbaType"/> and <see cref="applicationVersion"/> respectively.
        /// </summary>
        /// <param name="type"><see cref="TetraDevices"/> - Pin pad type.</param>
        /// <param name="appVersion"><see cref="IApplicationVersion"/> - Version number of the Application, such as SRED4.40.15400.7062</param>
        public void SetPinPadRbaTypeAndVersion(RbaType type, IApplicationVersion appVersion, bool isValidatedUpp = false)
        {
            this.rbaType = type;

            this.SetIngenicoOsType();

            // TetraDevices names must use the UPP OS type, and all other models must use RBA. Any
            // other pairing stops configuration here, before any version is stored.
            if ((Enum.IsDefined(typeof(TetraDevices), type.ToString()) && this.osType != IngenicoOsType.UPP)
                || (!Enum.IsDefined(typeof(TetraDevices), type.ToString()) && this.osType != IngenicoOsType.RBA))
            {
                throw new PinPadException(PinPadErrorCode.ModelAndDriverMismatch, "Device Model and Driver Mismatch. " + type.ToString() + " doesn't support Ingenico" + this.osType.ToString() + " Driver.");
            }

            // Other IApplicationVersion implementations are ignored, which leaves the previous
            // version in place.
            if (appVersion is ApplicationVersion)
            {
                this.applicationVersion = (ApplicationVersion)appVersion;
            }

            this.IsValidatedUpp = isValidatedUpp;
        }

        /// <summary>
        /// Sets the RBA Type and version to <see cref="rbaType"/> and <see cref="applicationVersion"/> respectively.
        /// </summary>
        /// <param name="appVersion"><see cref="IApplicationVersion"/> - Version number of the Application, such as SRED4.40.15400.7062</param>
        public void SetApplicationVersion(IApplicationVersion appVersion)
        {
            if (appVersion is ApplicationVersion)
            {
                this.applicationVersion = (ApplicationVersion)appVersion;
            }
        }

        /// <summary>
        /// Implements the less-specific RBA file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="isCanadaProcessor">Flag that indicates whether the Canada RBA per processor or generic should be loaded.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public async Task LoadRbaResourceAsync(bool isCanadaProcessor)
        {
            var fileCandidateNameBase = this.GetFileCandidateNameBase(isCanadaProcessor);

            var requireFile = this.GetRequireFileNameFromJsonList(fileCandidateNameBase);

            using (var fileCandidateResourceStream =
                this.GetFileCandidateResourceStream(fileCandidateNameBase, PinPadResourcesPrefix, out var fileCandidateName, requireFile, ResourceType.Rba))
            {
                // A null stream means either that no update is needed or that no file was found.
                // In both cases the pad is left untouched.
                if (fileCandidateResourceStream == null || string.IsNullOrWhiteSpace(fileCandidateName))
                {
                    return;
                }

                // A signed candidate was already compared with the pad's version before the lookup.
                if (!new ValidateFileSignature().IsValidateFileSignatureRequire(requireFile) && !this.PinPadNeedsRbaUpdate(fileCandidateName))
                {
                    return;
                }

                // Setting the stored version variables to 0 before the firmware write makes every
                // later Forms, Prompts, SecBin and XML check see the pad as older. Those files are
                // then resent after this firmware.
                await this.ResetFilesVersionAsync().ConfigureAwait(false);

                await this.fileDownloader.FileWriteAsync(fileCandidateNameBase, fileCandidateResourceStream, false);

                // The cached version is taken from the file just sent, so later P2PE and form
                // checks compare against it rather than against the old pad version.
                this.applicationVersion = this.GetRbaFileVersion(fileCandidateName);
            }
        }

        /// <summary>
        /// Implements the less-specific RBA file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, compares the version on the PIN pad with the file candidate and returns a flag that indicates whether a 
        /// file update is required.
        /// </summary>
        /// <param name="fileCandidateName">Name of the file that will be downloaded to the PIN pad.</param>
        /// <returns><see cref="bool"/> - Determines whether the file should get updated to the PIN pad.</returns>
        internal virtual bool PinPadNeedsRbaUpdate(string fileCandidateName)
        {
            ApplicationVersion fileCandidateVersion = this.GetRbaFileVersion(fileCandidateName);

            Log.Trace(string.Format("Version of {0} on PIN pad: {1}", this.osType, this.applicationVersion?.AppVersion));
            Log.Trace(string.Format("Version of {0} file candidate: {1}", this.osType, fileCandidateVersion.AppVersion));

            // An update is reported only when CompareVersion returns 0. If no application version
            // is known, the null-conditional makes the comparison false, so no update is reported.
            if (this.applicationVersion?.CompareVersion(fileCandidateVersion) == 0)
            {
                Log.Trace(string.Format("{0} file candidate is newer than {1} on PIN pad. Downloading {2} now.", this.osType, this.osType, this.osType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Implements the P2PE file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public async Task LoadP2PeResourceAsync()
        {
            string fileCandidateName;

            var fileCandidateNameBase = this.GetFileCandidateName();

            var requireFile = this.GetRequireFileNameFromJsonList(fileCandidateNameBase);

            // The version check runs after the JSON lookup, but before any stream is opened.
            // Without a version, no P2PE file is selected.
            if (this.applicationVersion == null)
            {
                return;
            }

            using (var fileCandidateResourceStream =
                this.GetFileCandidateResourceStream(fileCandidateNameBase, PinPadResourcesPrefix, out fileCandidateName, requireFile, ResourceType.P2P, this.applicationVersion.AppVersion))
            {
                if (fileCandidateResourceStream == null || string.IsNullOrWhiteSpace(fileCandidateName))
                {
                    return;
                }

                if (this.PinPadNeedsP2PeUpdate(fileCandidateName))
                {
                    await this.fileDownloader.FileWriteAsync(fileCandidateNameBase, fileCandidateResourceStream, false);
                }
            }
        }

        /// <summary>
        /// Gets the file candidate name. IngenicoRBA and IngenicoUPP does not check Card encryption. 
        /// </summary>
        /// <returns>The file candidate name.</returns>
        public virtual string GetFileCandidateName()
        {
            // Only application version 23, adaptation 50, minor 16 uses the EPS50 variant. Every
            // other version, or an unknown one, gets the generic EPSP2PE file.
            if (this.applicationVersion != null && this.applicationVersion.MajorVersion == 23 && this.applicationVersion.SpecificAdaptation == 50 && this.applicationVersion.MinorVersion == 16)
            {
                var pinPadFileCandidateName50 = "EPS50P2PE" + PackageFileExtension;
                return pinPadFileCandidateName50;
            }

            var pinPadFileCandidateName = "EPSP2PE" + PackageFileExtension;

            return pinPadFileCandidateName;
        }

        /// <summary>
        /// Implements the less-specific P2PE file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="ingenicoContract"><see cref="IngenicoPinPadEmvContract"/> - Object that contains the EMV key identifiers and card data encryption flag (true or false).</param>
        /// <param name="isCanadaProcessor">Flag that indicates whether the Canada RBA per processor or generic should be loaded.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public async Task LoadP2PeResourceAsync(IngenicoPinPadEmvContract ingenicoContract, bool isCanadaProcessor)
        {
            string fileCandidateName;

            string fileCandidateNameBase = this.GetFileNameByCardDataEncryption(ingenicoContract, isCanadaProcessor);

            string requireFile = this.GetRequireFileNameFromJsonList(fileCandidateNameBase);

            if (this.applicationVersion == null)
            {
                return;
            }

            using (var fileCandidateResourceStream = 
                this.GetFileCandidateResourceStream(fileCandidateNameBase, PinPadResourcesPrefix, out fileCandidateName, requireFile, ResourceType.P2P, this.applicationVersion.AppVersion))
            {
                if (fileCandidateResourceStream == null || string.IsNullOrWhiteSpace(fileCandidateName))
                {
                    return;
                }

                if (this.PinPadNeedsP2PeUpdate(fileCandidateName))
                {
                    await this.fileDownloader.FileWriteAsync(fileCandidateNameBase, fileCandidateResourceStream, false);
                }
            }
        }

        /// <summary>
        /// Gets the file name by card data encryption.
        /// </summary>
        /// <returns>The file name by card data encryption.</returns>
        /// <param name="ingenicoContract">Ingenico contract.</param>
        /// <param name="isCanadaProcessor">If set to <c>true</c> is canada processor.</param>
        public virtual string GetFileNameByCardDataEncryption(IngenicoPinPadEmvContract ingenicoContract, bool isCanadaProcessor = false)
        {
            // Callers must use an overriding type. The base type always throws here.
            throw new NotImplementedException("Not implemented for IngenicoRBA which returns different encryption files based on card data encryption");
        }

        /// <summary>
        /// Implements the less-specific P2PE file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if the major version on the PIN pad is not higher than the file candidate, return a flag that indicates a 
        /// file update is required.
        /// </summary>
        /// <param name="fileCandidateName">Name of the file that will be downloaded to the PIN pad.</param>
        /// <returns><see cref="bool"/> - Determines whether the file should get updated to the PIN pad.</returns>
        internal bool PinPadNeedsP2PeUpdate(string fileCandidateName)
        {
            ApplicationVersion fileCandidateVersion = this.GetRbaFileVersion(fileCandidateName);

            Log.Trace(string.Format("Version of {0} on PIN pad: {1}", this.osType, this.applicationVersion?.AppVersion));
            Log.Trace(string.Format("Version of P2PE file candidate: {0}", fileCandidateVersion.AppVersion));

            // This compares major versions only, and "less than or equal" counts as needing the
            // file. So a matching major version always triggers a download. If the pad version is
            // unknown, the comparison with null is false.
            if (this.applicationVersion?.MajorVersion <= fileCandidateVersion.MajorVersion)
            {
                Log.Trace(string.Format("Major version of P2PE file candidate matches current {0} version. Downloading P2PE now.", this.osType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Implements the less-specific FORMS file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="unitTest">Flag that indicates whether or not the Forms file should be loaded for Unit Testing.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        internal Task LoadFormsResource(bool unitTest)
        {
            return this.LoadAsync(ResourceType.Forms, this.rbaType + FormsFileExtension, ConfigIdUserVariableFormsVersion);
        }

        /// <summary>
        /// Implements the less-specific PROMPTS file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="isCanadaProcessor">Flag that indicates whether or not the Canada RBA per processor or generic should be loaded.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public virtual Task LoadPromptsResource(bool isCanadaProcessor = false)
        {
            return this.LoadAsync(ResourceType.Prompts, "CUSTPROMPT" + PackageFileExtension, ConfigIdUserVariablePromptsVersion);
        }

        /// <summary>
        /// Implements the less-specific SECBIN file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="isCanadaProcessor">Flag that indicates whether or not the Canada RBA per processor or generic should be loaded.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public virtual Task LoadSecBinResource(bool isCanadaProcessor = false)
        {
            return this.LoadAsync(ResourceType.Secbin, "BIN_" + this.rbaType + PackageFileExtension, ConfigIdUserVariableSecBinVersion);
        }

        /// <summary>
        /// This method is only implemented for IngenicoRBA and returns null for the IngenicoUPP
        /// Implements the less-specific XML file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        public virtual Task LoadTagsXmlResource()
        {
            // The base name "XML" has no extension, so disk and resource files must start with
            // "XML" to be found.
            return this.LoadAsync(ResourceType.Xml, "XML", ConfigIdUserVariableTagsXmlVersion);
        }
        #endregion
        /// <summary>
        /// Load EPG idle image file.
        /// </summary>
        /// <param name="idleImage">EPG idle image.</param>
        /// <param name="unitTest">Unit test flag.</param>
        /// <returns>EPG Idle Image File Name</returns>
        public virtual Task<string> LoadIdleImage(string idleImage, bool unitTest)
        {
            return Task.FromResult(idleImage);
        }

        #region Protected Methods


        /// <summary>
        /// Implements the less-specific file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if there is a version of the file in the local resources that has a higher version number (newer version) 
        /// than the file that is currently on the PIN pad, it will transfer the newer file to the PIN pad and <see cref="PinPad.Ready"/> the application.
        /// </summary>
        /// <param name="resourceType"><see cref="ResourceType"/> - The type of resource to be loaded.</param>
        /// <param name="fileCandidateNameBase">The name of the file to be loaded.</param>
        /// <param name="configVarVersion">String containing more details about the version of the file.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        protected async Task LoadAsync(ResourceType resourceType, string fileCandidateNameBase, string configVarVersion)
        {
            string fileCandidateName;

            var requireFile = this.GetRequireFileNameFromJsonList(fileCandidateNameBase);

            using (var fileCandidateResourceStream =
                this.GetFileCandidateResourceStream(fileCandidateNameBase, PinPadResourcesPrefix, out fileCandidateName, requireFile, resourceType, 0, configVarVersion))
            {
                if (fileCandidateResourceStream == null || string.IsNullOrWhiteSpace(fileCandidateName))
                {
                    return;
                }

                var needsUpdate = await this.PinPadNeedsUpdateAsync(resourceType, fileCandidateName, configVarVersion);

                if (needsUpdate)
                {
                    var fileCandidateVersion = this.GetFileVersion(fileCandidateName);

                    // The version variable is written together with the file, so the next
                    // comparison sees the new number.
                    var setVariables = new System.Collections.Specialized.OrderedDictionary(1)
                                                        {
                                                            { configVarVersion, fileCandidateVersion }
                                                        };

                    var fileInfo = new System.IO.FileInfo(fileCandidateNameBase);
                    await this.fileDownloader.FileWriteAndUpdateVersionVarAsync(
                                                fileInfo.Name,
                                                fileInfo.Extension,
                                                fileCandidateResourceStream,
                                                false,
                                                useFileNameForDestination: string.Empty,
                                                variables: setVariables);
                }
            }
        }

        /// <summary>
        /// Implements the less-specific file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if the version on the PIN pad is lower (older) than the file candidate, return a flag that indicates a 
        /// file update is required.
        /// </summary>
        /// <param name="resourceType"><see cref="ResourceType"/> - The type of resource to be loaded.</param>
        /// <param name="fileCandidateName">Name of the file that will be downloaded to the PIN pad.</param>
        /// <param name="configVarVersion">The configuration variable containing the version of the corresponding file already located on the pin pad.</param>
        /// <returns><see cref="bool"/> - Determines whether the file should get updated to the PIN pad.</returns>
        internal async Task<bool> PinPadNeedsUpdateAsync(ResourceType resourceType, string fileCandidateName, string configVarVersion)
        {
            var configurationResponse = await this.pinPadConfiguration.GetConfigurationAsync(configVarVersion);
            string pinPadFileCandidateVersion = configurationResponse;
            int fileCandidateVersion = this.GetFileVersion(fileCandidateName);

            Log.Trace(string.Format("Version of {0} on PIN pad: {1}", resourceType, pinPadFileCandidateVersion));
            Log.Trace(string.Format("Version of {0} file candidate: {1}", resourceType, fileCandidateVersion));

            // A missing or non-numeric pad value counts as 0. Any candidate with a numeric suffix
            // above 0 is then sent, e.g. candidate "CUSTPROMPT.PGZ.3" against an empty variable.
            if (fileCandidateVersion > pinPadFileCandidateVersion.ToIntWithDefault(0))
            {
                Log.Trace(string.Format("Version of {0} file candidate is greater than current {1} version. Downloading forms now.", resourceType, resourceType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Implements the less-specific EMV config file automatic update, if needed.
        /// 
        /// Upon <see cref="PinPad.Beginning"/> event, if the EMV config generated from the configuration differs from the file that is currently on the PIN pad, 
        /// it will transfer the new file to the PIN pad and, when requested, reboot it.
        /// </summary>
        /// <param name="configurationBeginningEventArgs"><see cref="ConfigurationEvent"/> - Object containing configuration options, such as EMV config values used by the application.</param>
        /// <returns><see cref="Task"/> - An asynchronous operation.</returns>
        internal async Task LoadEMVConfigFileAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            var setVariables = new System.Collections.Specialized.OrderedDictionary();
            var rebootNeeded = false;
            var config = RbaEMVConfigFactory.CreateEmvConfgurationAsString(configurationBeginningEventArgs).FormatXml();
            var needsUpdate = await this.pinPadConfiguration.GetConfigurationAsync("0019_0010").ConfigureAwait(false);

            // The variable must name the EMV contact file. A different value is replaced, and a
            // reboot is marked as needed.
            if (!needsUpdate.Equals(EMVContactFileName))
            {
                Log.Info("0019_0010 needs update.");
                rebootNeeded = true;
                setVariables.Add("0019_0010", EMVContactFileName);
            }

            // The contactless variable and file are checked only when contactless is enabled. When
            // it is disabled, any existing setting is left as is.
            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                var needsUpdateContactlessEmv = await this.pinPadConfiguration.GetConfigurationAsync("0019_0011").ConfigureAwait(false);
                if (!needsUpdateContactlessEmv.Equals(EMVContactlessFileName))
                {
                    Log.Info(needsUpdateContactlessEmv + " needs update.");
                    rebootNeeded = true;
                    setVariables.Add("0019_0011", EMVContactlessFileName);
                }
            }

            if (setVariables.Count > 0)
            {
                await this.pinPadConfiguration.SetConfigurationAsync(setVariables).ConfigureAwait(false);
            }

            // The generated XML is encoded as ASCII, so non-ASCII characters become '?' before the
            // CRC. The pad file must hold the same bytes for the checksums to match.
            var configBytes = Encoding.ASCII.GetBytes(config);
            var ingenicoCrc32 = new Crc32();
            // The CRC is formatted as uppercase hex without leading zeros, which matches the
            // uppercased checksum text returned by GetFileChecksum. A missing file returns an
            // empty string and forces a write.
            var configCrc = ingenicoCrc32.Get(configBytes).ToString("X");
            var fileCrc = this.GetFileChecksum(EMVContactFileName);

            if (!configCrc.Equals(fileCrc))
            {
                Log.Info("EMV Config file needs update.");
                rebootNeeded = true;
                using (var stream = config.GenerateStreamFromString())
                {
                    await this.fileDownloader.FileWriteAsync(EMVContactFileName, "xml", stream, configurationBeginningEventArgs.UnitTest, EMVContactFileName);
                }
            }

            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                var configEmvContactless = RbaEMVConfigFactory.CreateEmvConfgurationAsString(configurationBeginningEventArgs, configurationBeginningEventArgs.EmvContactlessEnabled, this.rbaType.ToString()).FormatXml();
                configBytes = Encoding.ASCII.GetBytes(configEmvContactless);
                var configEmvContactlessCrc = ingenicoCrc32.Get(configBytes).ToString("X");
                var fileEmvContactlessCrc = this.GetFileChecksum(EMVContactlessFileName);

                if (!configEmvContactlessCrc.Equals(fileEmvContactlessCrc))
                {
                    Log.Info("EMV Contactless Config file needs update.");
                    rebootNeeded = true;
                    using (var stream = configEmvContactless.GenerateStreamFromString())
                    {
                        await this.fileDownloader.FileWriteAsync(EMVContactlessFileName, "xml", stream, configurationBeginningEventArgs.UnitTest, EMVContactlessFileName);
                    }
                }
            }

            // Even when files changed, the pad reboots only if ForceReboot is set. The else branch
            // logs "no changes" in both cases.
            if (rebootNeeded && configurationBeginningEventArgs.ForceReboot)
            {
                Log.Info("Reboot required due to one or more changes reported above.");
                // The pad is taken offline before the reboot command, using the short default read
                // timeout.
                this.OfflineAsync();
                await this.fileDownloader.RebootAsync(false).ConfigureAwait(false);
            }
            else
            {
                Log.Info("No reboot required as no changes were made to EMV and/or EMV Contactless config settings.");
            }
        }

        /// <summary>
        /// Gets implemented by IngenicoUPP.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsUppDevice()
        {
            return false;
        }

        #region EMV Methods
        private async Task EmvSetVariablesAsync(string fileName)
        {
            // "C" is used only for the contactless file name. Every other name is sent as "E".
            string fileType = (fileName == EMVContactlessFileName) ? "C" : "E";
            string functionString = $"33.08.0000{PinPadTransport.StringFs}" +
                $"{fileType}{PinPadTransport.StringFs}" +
                $"H:{fileName.ToUpper()}{PinPadTransport.StringFs}";

            byte[] functionResult = await this.fileDownloader.Transport.WriteReadPacketAsync(functionString, NonUserInputTimeout);

            // A valid reply needs at least the "33.08." header plus two status characters, i.e. 8
            // bytes.
            int EXPECTED_STATUS_LENGTH = "33.08.".Length + "00".Length;

            if (functionResult.Length < EXPECTED_STATUS_LENGTH)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.08. response length=" + functionResult.Length.ToString());
            }

            string functionStatus = functionResult.ToAsciiString();

            if (!functionStatus.StartsWith("33.08."))
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.08. response type=" + functionStatus);
            }

            string functionStatusCode = functionStatus.Substring("33.08.".Length, "00".Length);

            if (functionStatusCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.08. status code=" + functionStatusCode);
            }
        }

        /// <summary>
        /// Gets the file checksum.
        /// </summary>
        /// <returns>The file checksum.</returns>
        /// <param name="fileName">File name.</param>
        public string GetFileChecksum(string fileName)
        {
            StringBuilder functionStringBuilder = new StringBuilder("63.");
            functionStringBuilder.Append("/HOST/" + fileName.ToUpper());
            functionStringBuilder.Append(PinPadTransport.StringFs);
            functionStringBuilder.Append("1");

            // This blocks synchronously on the transport call. A null reply throws rather than
            // returning an empty checksum.
            byte[] functionResult = this.fileDownloader.Transport.WriteReadPacketAsync(functionStringBuilder.ToString(), NonUserInputTimeout).GetAwaiter().GetResult();

            if (functionResult == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 63. (GetFileChecksum) response is null");
            }

            // A reply must hold "63." plus one status character. Only status "0" carries a
            // checksum, in the field after the first FS (0x1C) separator.
            if (functionResult.Length < "63.".Length + 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 63. response len=" + functionResult.Length.ToString());
            }

            string functionStatus = functionResult.ToAsciiString();

            string functionStatusCode = functionStatus.Substring("63.".Length, 1);

            if (functionStatusCode == "0")
            {
                string[] tempArr = functionStatus.Split(PinPadTransport.FsChar);

                if (tempArr.Length > 1)
                {
                    return tempArr[1].ToUpper();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Executes the 00.0000 Function which exits EMV Configuration.
        /// </summary>
        /// <param name="timeout">Amount of time to wait for the PIN pad response.</param>
        public void OfflineAsync(int timeout = 1000)
        {
            // The write must succeed, but a missing reply within the timeout is tolerated. Only a
            // TimeoutException is swallowed.
            this.fileDownloader.Transport.WritePacketAsync("00.0000").GetAwaiter().GetResult();
            try
            {
                this.fileDownloader.Transport.ReadPacketAsync(timeout, true).GetAwaiter().GetResult();
            }
            catch (TimeoutException)
            {
            }
        }

        #endregion

        internal int GetFileVersion(string filename)
        {
            // This takes the trailing all-digit extension as the version, e.g. "BIN_X.PGZ.12"
            // gives 12. Names without a numeric last segment yield 0, which never beats a pad
            // value.
            var match = Regex.Match(filename, @"^.*\.([0-9]+)$");
            if (!match.Success)
            {
                return 0;
            }

            return match.Groups[1].Value.ToIntWithDefault(0);
        }

        internal virtual ApplicationVersion GetRbaFileVersion(string filename)
        {
            // Unlike GetFileVersion, this accepts letters in the last segment and returns null
            // when there is no match. Callers dereference the result, so candidate names must end
            // in a dot-separated token.
            var match = Regex.Match(filename, @"^.*\.([0-9A-Z]+)$", RegexOptions.IgnoreCase);
            if(!match.Success)
            {
                return null;
            }

            return new ApplicationVersion(match.Groups[1].Value);
        }

        private Stream GetFileCandidateResourceStream(string fileNameBase, string resourcePrefix, out string fileName, string requiredFile,
            ResourceType resourceType, int desiredExtension = 0, string configVarVersion = null)
        {
            var validateFileSignature = new ValidateFileSignature();

            // When the base name requires a signed disk file, the pad's version is checked against
            // the JSON-listed required file before any disk or resource lookup. A "no update"
            // answer returns null without touching files.
            if (validateFileSignature.IsValidateFileSignatureRequire(requiredFile))
            {
                switch (resourceType)
                {
                    case ResourceType.Rba:
                        if (!this.PinPadNeedsRbaUpdate(requiredFile))
                        {
                            fileName = null;
                            return null;
                        }
                        break;

                    case ResourceType.P2P:
                        if (!this.PinPadNeedsP2PeUpdate(requiredFile))
                        {
                            fileName = null;
                            return null;
                        }
                        break;

                    case ResourceType.Forms:
                    case ResourceType.Prompts:
                    case ResourceType.Xml:
                        // The async check is run on the thread pool and blocked on, because this
                        // method is synchronous and returns an out parameter. Task.Wait rethrows
                        // any failure wrapped in an AggregateException.
                        Task<bool> task = Task.Run(async () =>
                        {
                            var needsUpdate = await this.PinPadNeedsUpdateAsync(resourceType, requiredFile, configVarVersion);
                            return needsUpdate;
                        });
                        task.Wait();
                        if (!task.Result)
                        {
                            fileName = null;
                            return null;
                        }
                        break;

                    // Secbin and other types are not pre-checked here. Their version check happens
                    // afterwards, in LoadAsync.
                    default:
                        break;
                }
            }

            var assembly = Assembly.GetExecutingAssembly();
            var diskFileName = this.GetFileWithNewestVersionFromDisk(assembly, fileNameBase, requiredFile);
            Log.Trace("File found on disk: " + diskFileName);

            var resourceFileName = this.GetFileFromResources(assembly, resourcePrefix, fileNameBase, desiredExtension);
            Log.Trace("File found on disk: " + resourceFileName);

            if (string.IsNullOrWhiteSpace(resourceFileName)
                && string.IsNullOrWhiteSpace(diskFileName))
            {
                Log.Trace("Could not find a file on disk or in resources");
                fileName = null;
                return null;
            }

            var manifestResourceName = string.IsNullOrWhiteSpace(resourceFileName)
                ? null
                : resourceFileName.Substring(resourcePrefix.Length);

            Log.Trace("File found in resources: " + manifestResourceName);
            // The disk name is a full path while the resource name has its prefix stripped. Both
            // end in the version, so GetFileVersion can compare them.
            fileName = this.SelectNewestFile(diskFileName, manifestResourceName);
            Log.Trace("File selected as newest is: " + fileName);

            // The disk stream is chosen only when the selected name equals the disk path. On a
            // version tie SelectNewestFile prefers disk, so disk wins ties.
            var fileCandidateResourceStream = fileName.Equals(diskFileName)
                ? this.GetResourceStreamFromDisk(diskFileName)
                : this.GetResourceStreamFromResources(assembly, resourceFileName);

            if (fileCandidateResourceStream == null)
            {
                Log.Trace("Could not load file into stream");
            }

            return fileCandidateResourceStream;
        }
        internal virtual string GetFileWithNewestVersionFromDisk(Assembly assembly, string fileNameBase, string requiredFile)
        {
            FileInfo assemblyFileInfo = new FileInfo(assembly.Location);
            if (assemblyFileInfo.Directory == null)
            {
                return null;
            }

            string fileCandidateName = null;
            var fileCandidateVersion = string.Empty;
            IEnumerable<FileInfo> files;
            ValidateFileSignature validateFileSignature = new ValidateFileSignature();

            // Signed files are looked up under the Resources folder next to the assembly, by the
            // exact required name. Otherwise any file in the assembly folder that starts with the
            // base name is matched. In both cases, ".tri" signature files are excluded from the
            // candidates.
            if (validateFileSignature.IsValidateFileSignatureRequire(fileNameBase))
            {
                files = assemblyFileInfo.Directory.GetFiles(Path.Combine(DiskResourcesPrefix, requiredFile)).Where(s => !s.Name.EndsWith(DefaultSignedExtension));
            }
            else
            {
                files = assemblyFileInfo.Directory.GetFiles(fileNameBase + "*").Where(s => !s.Name.EndsWith(DefaultSignedExtension));
            }

            foreach (var file in files)
            {
                // Extensions are compared as case-insensitive strings, not numbers. For example,
                // ".9" ranks above ".10", so versions need equal digit counts to order correctly.
                if (String1GreaterThanString2(file.Extension, fileCandidateVersion))
                {
                    fileCandidateVersion = file.Extension;
                    fileCandidateName = file.FullName;
                }
            }

            if (validateFileSignature.IsValidateFileSignatureRequire(fileNameBase))
            {
                // When a signature is required, finding no file throws, just as an invalid
                // signature does. The caller's lookup does not fall back to resources in that
                // case.
                if ((fileCandidateName != null && !validateFileSignature.ValidateFile(fileCandidateName, DiskResourcesPrefix, DefaultSignedExtension)) || (fileCandidateName == null))
                {
                    Log.Error("Disk file is not valid.");
                    throw new UnsupportedFileException("Disk file is not valid.");
                }
            }

            return fileCandidateName;
        }

        /// <summary>
        /// Reads the value from JSON file "IngenicoPinPadDownloadList.json" and retrieved the RequiredFile's DownloadFileString
        /// </summary>
        /// <returns></returns>
        private List<IngenicoDiskFileDownloadItem> GetJsonFileFromManifestResource()
        {
            FileDownloadListLoader fileDownloadListLoader = new FileDownloadListLoader();
            List<IngenicoDiskFileDownloadItem> fileDownloadListJson;
            string json = string.Empty;
            // The stream, reader and JSON reader are disposed in reverse order after
            // deserialisation.
            using (Stream s = fileDownloadListLoader.FindResourceFile(DownloadFileListFileName))
            using (StreamReader sr = new StreamReader(s))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                fileDownloadListJson = serializer.Deserialize<List<IngenicoDiskFileDownloadItem>>(reader);
            }

            return fileDownloadListJson;
        }

        private string GetRequireFileNameFromJsonList(string fileNameBase)
        {
            string downloadFileString = string.Empty;
            if (this.jSonFileContent != null && this.jSonFileContent.Count > 0)
            {
                // Names are matched case-insensitively and the first entry wins. The result is
                // "Name.Version", e.g. Name "X.OGZ" and Version "0003" give "X.OGZ.0003". No
                // match, or no JSON content, gives an empty string.
                IngenicoDiskFileDownloadItem result = this.jSonFileContent.Where(x => x.Name.ToUpper() == fileNameBase.ToUpper())
                    .FirstOrDefault<IngenicoDiskFileDownloadItem>();
                if (result != null)
                {
                    downloadFileString = result.Name + "." + result.Version;
                }
            }

            return downloadFileString;
        }

        private string GetFileCandidateNameBase(bool isCanadaProcessor)
        {
            string fileCandidateNameBase = this.rbaType.ToString() + RbaFileExtension;

            bool isValidatedPinPad = this.IsValidatedUpp;
            // The validated prefix takes priority over the Canada suffix when both apply.
            if (isValidatedPinPad)
            {
                fileCandidateNameBase = ValidatedPrefix + this.rbaType.ToString() + RbaFileExtension;
            }
            else if (isCanadaProcessor)
            {
                fileCandidateNameBase = this.rbaType.ToString() + CanadaSufix + RbaFileExtension;
            }

            // Only the generic, non-validated, non-Canada case can switch to the "_70000" file,
            // and only when the known app version is below 70000. If the version is unknown, the
            // default name is kept.
            if (!isValidatedPinPad && !isCanadaProcessor)
            {
                if (this.applicationVersion?.AppVersion < AppVersionBelowSeven)
                {
                    fileCandidateNameBase = this.rbaType.ToString() + AppVersionBelowSevenUnderScore + RbaFileExtension;
                }
            }

            return fileCandidateNameBase;
        }
        public bool String1GreaterThanString2(string fileExtension, string fileVersion)
        {
            // This is an ordinal-insensitive text comparison. Any non-empty extension is greater
            // than the empty starting value.
            return string.Compare(fileExtension, fileVersion, StringComparison.InvariantCultureIgnoreCase) > 0;
        }

        internal virtual string GetFileFromResources(Assembly assembly, string resourcePrefix, string fileNameBase, int desiredExtension = 0)
        {
            var manifestResources = assembly.GetManifestResourceNames();
            var fileCandidateName = string.Empty;
            foreach (var resource in manifestResources)
            {
                // Resource names no longer than the prefix cannot carry a file name and are
                // skipped. This also keeps the Substring below in range.
                if (resource.Length <= resourcePrefix.Length)
                {
                    continue;
                }

                var resourceVersion = resource.Substring(resourcePrefix.Length);
                if (resourceVersion.StartsWith(fileNameBase, StringComparison.InvariantCultureIgnoreCase)
                    && !resourceVersion.EndsWith(DefaultSignedExtension))
                {
                    // The text after "base." becomes the version. The next check skips any
                    // resource whose version is not above the current best candidate's numeric
                    // suffix.
                    var appVersion = new ApplicationVersion(resourceVersion.Substring(fileNameBase.Length + 1));
                    if(!string.IsNullOrWhiteSpace(fileCandidateName))
                    {
                        if(appVersion?.AppVersion <= fileCandidateName.Substring(resourcePrefix.Length + fileNameBase.Length + 1).ToIntWithDefault(0))
                        {
                            continue;
                        }
                    }

                    // A resource whose suffix exactly equals desiredExtension is returned
                    // immediately. With the default 0, this only matches a resource literally
                    // ending ".0".
                    if (resourceVersion.Replace(fileNameBase + ".", string.Empty) == desiredExtension.ToString())
                    {
                        return resource;
                    }

                    // Otherwise, the newest match so far is kept, and an empty string means
                    // nothing matched.
                    fileCandidateName = resource;
                }
            }

            return fileCandidateName;
        }

        internal string SelectNewestFile(string diskFileName, string resourceFileName)
        {
            if (string.IsNullOrWhiteSpace(diskFileName)
                && !string.IsNullOrWhiteSpace(resourceFileName))
            {
                return resourceFileName;
            }

            if (string.IsNullOrWhiteSpace(resourceFileName)
                && !string.IsNullOrWhiteSpace(diskFileName))
            {
                return diskFileName;
            }

            if (string.IsNullOrWhiteSpace(diskFileName)
                && string.IsNullOrWhiteSpace(resourceFileName))
            {
                return null;
            }

            var diskFileVersion = this.GetFileVersion(diskFileName);
            var resourceFileVersion = this.GetFileVersion(resourceFileName);
            // A tie, or both versions being 0, keeps the disk file. The resource file is returned
            // only when it is strictly newer.
            if (resourceFileVersion <= diskFileVersion)
            {
                return diskFileName;
            }

            return resourceFileName;
        }

        private Stream GetResourceStreamFromDisk(string diskFileName)
        {
            // The caller owns this stream and disposes it through its using block.
            return new FileStream(diskFileName, FileMode.Open, FileAccess.Read);
        }

        private Stream GetResourceStreamFromResources(Assembly assembly, string manifestResourceName)
        {
            return assembly.GetManifestResourceStream(manifestResourceName);
        }

        /// <summary>
        /// This method typically happens within the SetPinPadRbaTypeAndVersion only in TriPos.PinPads,
        /// but we can also set set it here. 
        /// </summary>
        public virtual void SetIngenicoOsType()
        {
            this.osType = IngenicoOsType.RBA;
        }

        /// <summary>
        /// Loads that latest version of UPP JCB Cleaner File when needed
        /// </summary>
        /// <param name="sdkVersion">SDK Version</param>
        /// <returns></returns>
        public async Task LoadUPPJCBCleanerAsync(string sdkVersion = "")
        {
            string fileCandidateNameBase = string.IsNullOrEmpty(sdkVersion) ? "UPPJCBCleaner" + RbaFileExtension : JCBCleaner + sdkVersion + RbaFileExtension;
            // Without an SDK version, the signed-file name is the fixed "UPPJCBCleaner.OGZ.0001".
            // With one, it is built from the prefix and the SDK, e.g. "SDK14" gives
            // "UPPJCBCleanerSDK14.OGZ.0001".
            string requireFile = string.IsNullOrEmpty(sdkVersion) ? "UPPJCBCleaner.OGZ.0001" : JCBCleaner + sdkVersion + RbaFileExtension + JCBVersion;
            // ConfigureAwait(true) resumes on the captured context, unlike the other awaits in
            // this class. The later awaits in this method use false.
            var configurationResponse = await this.pinPadConfiguration.GetConfigurationAsync(ConfigIdUserVariableJcbCleanerVersion).ConfigureAwait(true);
            var jcbCleanerFileCandidateVersion = configurationResponse;

            // The method itself writes 5 into this variable before sending the cleaner file.
            // Finding "5" here therefore skips the download. Nothing runs when the application
            // version has not been set.
            if (this.applicationVersion == null || jcbCleanerFileCandidateVersion == "5")
            {
                return;
            }

            ValidateFileSignature validateFileSignature = new ValidateFileSignature();

            // The cleaner is only ever taken from signature-checked disk files, never from
            // embedded resources. If no signature is required, nothing is sent.
            if (validateFileSignature.IsValidateFileSignatureRequire(requireFile))
            {

                var assembly = Assembly.GetExecutingAssembly();
                var diskFileName = this.GetFileWithNewestVersionFromDisk(assembly, fileCandidateNameBase, requireFile);
                Log.Trace("File found on disk: " + diskFileName);

                if (string.IsNullOrWhiteSpace(diskFileName))
                {
                    Log.Trace("Could not find a file " + diskFileName + " on disk or in resources");
                    return;
                }
                var fileCandidateResourceStream = this.GetResourceStreamFromDisk(diskFileName);

                if (fileCandidateResourceStream == null)
                {
                    Log.Trace("Could not load file into stream");
                    return;
                }

                var setVariables = new System.Collections.Specialized.OrderedDictionary(1)
                                                        {
                                                        { ConfigIdUserVariableJcbCleanerVersion, 5 }
                                                        };
                // The version variable is set and the pad is taken offline before the file write.
                // The write then happens even when the variable update had no visible effect.
                if (setVariables?.Count > 0)
                {
                    await this.pinPadConfiguration.SetConfigurationAsync(setVariables).ConfigureAwait(false);
                    this.OfflineAsync();
                }
                await this.fileDownloader.FileWriteAsync(fileCandidateNameBase, fileCandidateResourceStream, false, useFileNameForDestination: string.Empty).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Resets pinpad to force update all files
        /// </summary>
        public async Task ResetFilesVersionAsync()
        {
            var setVariables = new System.Collections.Specialized.OrderedDictionary(4)
            {
                { ConfigIdUserVariableFormsVersion, 0 },
                { ConfigIdUserVariablePromptsVersion, 0 },
                { ConfigIdUserVariableSecBinVersion, 0 },
                { ConfigIdUserVariableTagsXmlVersion, 0 }
            };

            // This is always true for the four-entry dictionary, so the offline command always
            // follows the reset.
            if (setVariables?.Count > 0)
            {
                await this.pinPadConfiguration.SetConfigurationAsync(setVariables).ConfigureAwait(false);
                this.OfflineAsync();
            }
        }
        #endregion
    }
}
