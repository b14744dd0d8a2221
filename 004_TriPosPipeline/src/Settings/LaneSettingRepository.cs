/*
 * Reads and writes lane entries in the XML config file whose path the config factory supplies,
 * where each lane is a serialLane or ipLane element under a lanes element. Every public method
 * loads a fresh XmlDocument from that path, so no document is kept between calls. Writes build a
 * complete lane element from a LaneSetting with ConstructLaneSettingNode and check it with
 * ValidateLane. They then insert or replace the element and save, calling NotifyOfChanging before
 * the save and NotifyOfChange after it. Reads index lanes by their laneId attribute through
 * GetLaneNodesDictionary and turn each element back into a LaneSetting with XmlToLaneSetting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Settings
{
    /// <summary>
    /// This class takes care of all operations related to LaneSetting.
    /// </summary>
    public class LaneSettingRepository : ILaneSettingRepository
    {
        /// <summary>
        /// The path is taken from the factory once, in the constructor. Every method reloads the
        /// file from here, so changes written by others between calls are seen on the next call.
        /// </summary>
        private readonly string triPosConfigLocation;
        /// <summary>
        /// Used only to raise the change notifications around each save.
        /// </summary>
        private readonly IDistributedConfigFactory configFactory;
        /// <summary>
        /// Element and attribute names used when building a lane. serialLane or ipLane is picked
        /// from whether ComPort is set.
        /// </summary>
        private const string IpLaneNode = "ipLane";
        private const string SerialLaneNode = "serialLane";
        private const string LaneIdAttribute = "laneId";
        private const string DescriptionAttribute = "description";
        private const string PinpadNode = "pinpad";
        private const string TerminalTypeNode = "terminalType";
        private const string DriverNode = "driver";
        private const string IpAddressNode = "ipAddress";
        private const string IpPortNode = "ipPort";
        private const string ComPortNode = "comPort";
        private const string DataBitsNode = "dataBits";
        private const string ParityNode = "parity";
        private const string StopBitsNode = "stopBits";
        private const string HandshakeNode = "handshake";
        private const string BaudRateNode = "baudRate";
        private const string IsManualEntryAllowedNode = "isManualEntryAllowed";
        private const string IsContactlessMsdEntryAllowedNode = "isContactlessMsdEntryAllowed";
        private const string IsContactlessEmvEntryAllowedNode = "isContactlessEmvEntryAllowed";
        private const string IsConfirmTotalAmountScreenDisplayedNode = "isConfirmTotalAmountScreenDisplayed";
        private const string IsConfirmCreditSurchargeScreenDisplayedNode = "isConfirmCreditSurchargeScreenDisplayed";
        private const string IsUnattendedNode = "isUnattended";
        private const string HostNode = "host";
        private const string TerminalIdNode = "terminalId";
        private const string RebootTimeNode = "rebootTime";
        private const string IdleScreenNode = "idleScreen";
        private const string IdleScreenMessageNode = "message";
        private const string IdleScreenImageNode = "image";
        private const string StoreNode = "store";
        private const string StoreTransactionAmountLimitNode = "transactionAmountLimit";
        private const string IsDisplayCustomAidScreenNode = "isDisplayCustomAidScreen";
        private const string PreferredAidNode = "preferredAid";
        private const string UserInputTimeoutNode = "userInputTimeout";
        private const string CardReadTimeoutNode = "cardReadTimeout";
        /// <summary>
        /// XPath strings used for reading. The "//" paths match lane and lanes elements at any
        /// depth in the document. The descendant:: paths are evaluated relative to a lane, pinpad,
        /// idle screen or store node and return the first match anywhere below it.
        /// </summary>
        private const string SerialLaneRootXmlPath = "//serialLane";
        private const string IpLaneRootXmlPath = "//ipLane";
        private const string LanesXmlPath = "//lanes";
        private const string PinpadXmlPath = "descendant::pinpad";
        private const string TerminalTypeXmlPath = "descendant::terminalType";
        private const string DriverXmlPath = "descendant::driver";
        private const string ComPortXmlPath = "descendant::comPort";
        private const string DataBitsXmlPath = "descendant::dataBits";
        private const string PartyXmlPath = "descendant::parity";
        private const string StopBitsXmlPath = "descendant::stopBits";
        private const string HandshakeXmlPath = "descendant::handshake";
        private const string BaudRateXmlPath = "descendant::baudRate";
        private const string IsManualEntryAllowedXmlPath = "descendant::isManualEntryAllowed";
        private const string IsContactlessMsdEntryAllowedXmlPath = "descendant::isContactlessMsdEntryAllowed";
        private const string IsContactlessEmvEntryAllowedXmlPath = "descendant::isContactlessEmvEntryAllowed";
        private const string IsConfirmTotalAmountScreenDisplayedXmlPath = "descendant::isConfirmTotalAmountScreenDisplayed";
        private const string IsConfirmCreditSurchargeScreenDisplayedXmlPath = "descendant::isConfirmCreditSurchargeScreenDisplayed";
        private const string IpAddressXmlPath = "descendant::ipAddress";
        private const string IpPortXmlPath = "descendant::ipPort";
        private const string HostXmlPath = "descendant::host";
        private const string TerminalIdXmlPath = "descendant::terminalId";
        private const string IsUnattendedXmlPath = "descendant::isUnattended";
        private const string IdleScreenXmlPath = "descendant::idleScreen";
        private const string MessageXmlPath = "descendant::message";
        private const string ImageXmlPath = "descendant::image";
        private const string StoreXmlPath = "descendant::store";
        private const string TransactionAmountLimitXmlPath = "descendant::transactionAmountLimit";
        private const string RebootTimeXmlPath = "descendant::rebootTime";
        private const string IsDisplayCustomAidScreenXmlPath = "descendant::isDisplayCustomAidScreen";
        private const string PreferredAidXmlPath = "descendant::preferredAid";
        private const string UserInputTimeoutXmlPath = "descendant::userInputTimeout";
        private const string CardReadTimeoutXmlPath = "descendant::cardReadTimeout";

        /// <summary>
        /// Initializes a new instance of the <see cref="LaneSettingRepository" /> class.
        /// </summary>
        /// <param name="configFactory">The triPos config factory.</param>
        public LaneSettingRepository(IDistributedConfigFactory configFactory)
        {
            // Rejects a null factory before its location is read below.
            configFactory.ThrowIfArgIsNull(nameof(configFactory));

            this.configFactory = configFactory;

            // The file must exist when the repository is built. If it disappears later, each
            // method fails at its own load instead.
            if (!File.Exists(configFactory.TriPosConfigLocation))
            {
                throw new FileNotFoundException("Can't find triPOS.config");
            }

            this.triPosConfigLocation = configFactory.TriPosConfigLocation;
        }

        /// <summary>
        /// Adds a lane to the config.
        /// </summary>
        /// <param name="request">The lane setting</param>
        /// <returns>
        ///   <c>true</c> if the lane is added; otherwise <c>false</c>.
        /// </returns>
        public bool AddLane(LaneSetting request)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // Loading throws if the file is missing or malformed; in this method that is
                // caught below and reported as false.
                document.Load(this.triPosConfigLocation);

                // The element is created by this document so that it can be appended to it; at
                // this point it is not yet attached.
                XmlNode laneNode = this.ConstructLaneSettingNode(document, request);

                // A node that fails validation returns false without touching the file.
                if (this.ValidateLane(laneNode))
                {
                    // Appends to the first lanes element. If none exists, SelectSingleNode returns
                    // null and the resulting NullReferenceException is caught, returning false.
                    document.SelectSingleNode(LanesXmlPath).AppendChild(laneNode);

                    // The notifications bracket the save, so listeners are told before the file is
                    // rewritten and again after it is written.
                    this.configFactory.NotifyOfChanging();
                    document.Save(this.triPosConfigLocation);
                    this.configFactory.NotifyOfChange();
                }
                else
                {
                    Log.Error(
                        "LaneSettingRepository: The request lane is invalid.",
                        request);

                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, building, validating or saving lands here, is logged
                // with the request and becomes false.
                Log.Error(
                    "LaneSettingsPipeline: Failed to create lane.",
                    ex,
                    request);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes a lane from config file.
        /// </summary>
        /// <param name="laneIdentifier">The lane identifier.</param>
        /// <returns>
        ///   <c>true</c> if the lane is deleted; otherwise <c>false</c>.
        /// </returns>
        public bool DeleteLane(ILaneIdentifier laneIdentifier)
        {
            // Unlike AddLane and UpdateLane, this method has no try/catch, so load or parse
            // errors, including a non-numeric laneId in any lane, reach the caller.
            bool isDeletedAny = false;

            XmlDocument document = new XmlDocument();
            document.Load(this.triPosConfigLocation);

            // This is null when the document holds no lanes at all, hence the null test before the
            // ID lookup.
            Dictionary<int, XmlNode> laneNodes = this.GetLaneNodesDictionary(document);

            if (laneNodes != null && laneNodes.ContainsKey(laneIdentifier.LaneId))
            {
                XmlNode laneNode = document.SelectSingleNode(LanesXmlPath);

                if (laneNode != null)
                {
                    // RemoveChild needs the lane to be a direct child of this first lanes element;
                    // otherwise it throws ArgumentException.
                    laneNode.RemoveChild(laneNodes[laneIdentifier.LaneId]);

                    this.configFactory.NotifyOfChanging();
                    document.Save(this.triPosConfigLocation);
                    this.configFactory.NotifyOfChange();
                }

                isDeletedAny = true;
            }

            return isDeletedAny;
        }

        /// <summary>
        /// Updates the config with latest lane details.
        /// </summary>
        /// <param name="laneSetting">The lane setting.</param>
        /// <returns>
        ///   <c>true</c> if successfully updated; otherwise <c>false</c>.
        /// </returns>
        public bool UpdateLane(LaneSetting laneSetting)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(this.triPosConfigLocation);

                // The new element's name follows ComPort, so an update can turn a serial lane into
                // an IP lane under the same ID.
                XmlNode newLaneNode = this.ConstructLaneSettingNode(document, laneSetting);

                if (this.ValidateLane(newLaneNode))
                {
                    XmlNode rootNode = document.SelectSingleNode(LanesXmlPath);
                    // If the document has no lanes, this is null and ContainsKey throws a
                    // NullReferenceException, which the catch turns into false.
                    Dictionary<int, XmlNode> laneNodes = this.GetLaneNodesDictionary(document);

                    if (!laneNodes.ContainsKey(laneSetting.LaneId))
                    {
                        // A missing ID is raised as an exception so that the shared catch logs it
                        // and returns false, like every other failure here.
                        throw new NullReferenceException($"Lane with ID = {laneSetting.LaneId} could not be found.");
                    }

                    if (rootNode != null)
                    {
                        // ReplaceChild keeps the lane at its position among its siblings. It
                        // throws if the old node is not a direct child of rootNode.
                        rootNode.ReplaceChild(newLaneNode, laneNodes[laneSetting.LaneId]);
                    }

                    this.configFactory.NotifyOfChanging();
                    document.Save(this.triPosConfigLocation);
                    this.configFactory.NotifyOfChange();
                }
                else
                {
                    Log.Error(
                        "LaneSettingRepository: The request lane is invalid.",
                        laneSetting);

                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(
                    "LaneSettingsPipeline: Failed to create lane.",
                    ex,
                    laneSetting);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a lane from the config if lane exists otherwise it returns null.
        /// </summary>
        /// <param name="laneIdentifier">The lane identifier.</param>
        /// <returns>The lane if exists; otherwise returns null.</returns>
        public LaneSetting GetLane(ILaneIdentifier laneIdentifier)
        {
            // Stays null when there are no lanes or the ID is absent. Load and conversion errors
            // are not caught.
            LaneSetting lane = null;

            XmlDocument document = new XmlDocument();
            document.Load(this.triPosConfigLocation);

            Dictionary<int, XmlNode> laneNodes = this.GetLaneNodesDictionary(document);

            if (laneNodes != null && laneNodes.ContainsKey(laneIdentifier.LaneId))
            {
                lane = this.XmlToLaneSetting(laneNodes[laneIdentifier.LaneId]);
            }

            return lane;
        }

        /// <summary>
        /// Gets all the serial lanes.
        /// </summary>
        /// <returns>List of serial lanes.</returns>
        public List<LaneSetting> GetSerialLanes()
        {
            // For example, a config with two serialLane elements yields a list of two; a config
            // with none yields null.
            return this.GetLanesByType(SerialLaneRootXmlPath);
        }

        /// <summary>
        /// Gets all the Ip lanes.
        /// </summary>
        /// <returns>List of IP lanes.</returns>
        public List<LaneSetting> GetIpLanes()
        {
            return this.GetLanesByType(IpLaneRootXmlPath);
        }

        /// <summary>
        /// Gets the lanes by lane type.
        /// </summary>
        /// <param name="laneType">Type of the lane.</param>
        /// <returns></returns>
        private List<LaneSetting> GetLanesByType(string laneType)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(this.triPosConfigLocation);
            }
            catch (Exception)
            {
                // Load errors are rethrown as a plain Exception carrying the path, without the
                // original exception attached.
                throw new Exception("Could not load triPos config from " + this.triPosConfigLocation);
            }

            XmlNodeList laneNodes = document.SelectNodes(laneType);

            // Callers get null, not an empty list, when no lanes of this kind exist. A conversion
            // error in any one lane propagates and fails the whole call.
            return laneNodes.Count == 0
                ? null
                : laneNodes.Cast<XmlNode>().Select(this.XmlToLaneSetting).ToList();
        }

        /// <summary>
        /// Gets lane nodes dictionary.
        /// </summary>
        private Dictionary<int, XmlNode> GetLaneNodesDictionary(XmlDocument triPosConfig)
        {
            // Serial and IP lanes share one map keyed by laneId, so an ID may appear only once
            // across both kinds. For example, serialLane laneId="1" and ipLane laneId="1" make
            // Dictionary.Add throw ArgumentException.
            Dictionary<int, XmlNode> laneNodes = new Dictionary<int, XmlNode>();

            XmlNodeList serialLaneNodes = triPosConfig.SelectNodes(SerialLaneRootXmlPath);
            if (serialLaneNodes != null)
            {
                foreach (XmlNode laneNode in serialLaneNodes)
                {
                    // Convert.ToInt32 throws FormatException for text such as "A1". A missing
                    // laneId attribute makes the indexer return null, so .Value throws
                    // NullReferenceException.
                    laneNodes.Add(Convert.ToInt32(laneNode.Attributes[LaneIdAttribute].Value), laneNode);
                }
            }

            XmlNodeList ipLaneNodes = triPosConfig.SelectNodes(IpLaneRootXmlPath);
            if (ipLaneNodes != null)
            {
                foreach (XmlNode laneNode in ipLaneNodes)
                {
                    laneNodes.Add(Convert.ToInt32(laneNode.Attributes[LaneIdAttribute].Value), laneNode);
                }
            }

            // An empty map becomes null, so callers must test for null before looking up an ID.
            return laneNodes.Count == 0 ? null : laneNodes;
        }

        /// <summary>
        /// Converts Xml node to lane setting.
        /// </summary>
        /// <param name="laneNode">The lane node.</param>
        /// <returns>The lane setting.</returns>
        private LaneSetting XmlToLaneSetting(XmlNode laneNode)
        {
            LaneSetting laneSetting = new LaneSetting
            {
                LaneId = Convert.ToInt32(laneNode.Attributes[LaneIdAttribute].GetXmlNodeValueOrNull()),
                Description = laneNode.Attributes[DescriptionAttribute].GetXmlNodeValueOrNull(),
            };

            // The pinpad element holds every value read below except the terminal ID and the store
            // limit.
            XmlNode pinpadNode = laneNode.SelectSingleNode(PinpadXmlPath);

            // Enum names are matched ignoring case, so the stored text need not match the enum's
            // casing. An unknown or missing name makes Enum.Parse throw, which fails the whole
            // read.
            laneSetting.TerminalType =
                (TerminalType)Enum.Parse(typeof(TerminalType), pinpadNode.GetSingleNodeXmlValue(TerminalTypeXmlPath), true);

            laneSetting.Driver =
                (PinPadType)Enum.Parse(typeof(PinPadType), pinpadNode.GetSingleNodeXmlValue(DriverXmlPath), true);

            // These strings are copied as raw text. Serial fields are read for IP lanes too, and
            // IP fields for serial lanes, because both kinds share this reader.
            laneSetting.ComPort = pinpadNode.GetSingleNodeXmlValue(ComPortXmlPath);
            laneSetting.DataBits = pinpadNode.GetSingleNodeXmlValue(DataBitsXmlPath);
            laneSetting.Parity = pinpadNode.GetSingleNodeXmlValue(PartyXmlPath);

            // StopBits and Handshake are parsed only when their element exists, since IP lanes
            // omit them; otherwise the properties keep their initial value. Names such as "One"
            // round-trip with what ConstructLaneSettingNode writes via ToString.
            if (pinpadNode.SelectSingleNode(StopBitsXmlPath) != null)
            {
                laneSetting.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), pinpadNode.GetSingleNodeXmlValue(StopBitsXmlPath), true);
            }

            if (pinpadNode.SelectSingleNode(HandshakeXmlPath) != null)
            {
                laneSetting.Handshake = (System.IO.Ports.Handshake)Enum.Parse(typeof(System.IO.Ports.Handshake), pinpadNode.GetSingleNodeXmlValue(HandshakeXmlPath), true);
            }

            laneSetting.BaudRate = pinpadNode.GetSingleNodeXmlValue(BaudRateXmlPath);
            laneSetting.IsManualEntryAllowed = pinpadNode.GetSingleNodeXmlValue(IsManualEntryAllowedXmlPath);
            laneSetting.IsConfirmTotalAmountScreenDisplayed = pinpadNode.GetSingleNodeXmlValue(IsConfirmTotalAmountScreenDisplayedXmlPath);
            laneSetting.IsConfirmCreditSurchargeScreenDisplayed = pinpadNode.GetSingleNodeXmlValue(IsConfirmCreditSurchargeScreenDisplayedXmlPath);
            laneSetting.IsContactlessMsdEntryAllowed = pinpadNode.GetSingleNodeXmlValue(IsContactlessMsdEntryAllowedXmlPath);
            laneSetting.IsContactlessEmvEntryAllowed = pinpadNode.GetSingleNodeXmlValue(IsContactlessEmvEntryAllowedXmlPath);
            laneSetting.IsDisplayCustomAidScreen = pinpadNode.GetSingleNodeXmlValue(IsDisplayCustomAidScreenXmlPath);
            laneSetting.PreferredAid = pinpadNode.GetSingleNodeXmlValue(PreferredAidXmlPath);
            laneSetting.UserInputTimeout = pinpadNode.GetSingleNodeXmlValue(UserInputTimeoutXmlPath);
            laneSetting.CardReadTimeout = pinpadNode.GetSingleNodeXmlValue(CardReadTimeoutXmlPath);

            laneSetting.IpAddress = pinpadNode.GetSingleNodeXmlValue(IpAddressXmlPath);
            laneSetting.IpPort = pinpadNode.GetSingleNodeXmlValue(IpPortXmlPath);
            laneSetting.IsUnattended = pinpadNode.GetSingleNodeXmlValue(IsUnattendedXmlPath);

            // An empty or absent reboot time leaves RebootTime unset. Otherwise ToRebootTime
            // parses the text that ToRebootTimeString wrote.
            string rebootTime = pinpadNode.GetSingleNodeXmlValue(RebootTimeXmlPath);
            if (!string.IsNullOrEmpty(rebootTime))
            {
                laneSetting.RebootTime = rebootTime.ToRebootTime();
            }

            // The terminal ID comes from the host element, not from pinpad.
            XmlNode hostNode = laneNode.SelectSingleNode(HostXmlPath);
            laneSetting.TerminalId = hostNode.GetSingleNodeXmlValue(TerminalIdXmlPath);

            // The idle screen is optional when reading, although ConstructLaneSettingNode always
            // writes one.
            if (pinpadNode.SelectSingleNode(IdleScreenXmlPath) != null)
            {
                laneSetting.IdleScreenMessage = pinpadNode.SelectSingleNode(IdleScreenXmlPath)
                    .GetSingleNodeXmlValue(MessageXmlPath);
                laneSetting.IdleScreenImage = pinpadNode.SelectSingleNode(IdleScreenXmlPath)
                    .GetSingleNodeXmlValue(ImageXmlPath);
            }

            XmlNode storeNode = laneNode.SelectSingleNode(StoreXmlPath);

            // The store limit is read only when the element exists; it is a decimal in invariant
            // culture, e.g. "25.50", and a non-numeric value parses to 0.
            if (storeNode?.SelectSingleNode(TransactionAmountLimitXmlPath) != null)
            {
                decimal transactionAmountLimit = 0;
                decimal.TryParse(storeNode.SelectSingleNode(TransactionAmountLimitXmlPath)?.InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out transactionAmountLimit);

                laneSetting.Store = new LaneStoreConfig
                {
                    TransactionAmountLimit = transactionAmountLimit
                };
            }

            return laneSetting;
        }

        /// <summary>
        /// Construct xml node for the lane setting which is to be added/updated in the triPos config.
        /// </summary>
        /// <param name="triPosConfig">The triPos config.</param>
        /// <param name="laneSetting">The lane setting.</param>
        /// <returns>The Xml node.</returns>
        private XmlNode ConstructLaneSettingNode(XmlDocument triPosConfig, LaneSetting laneSetting)
        {
            // Whether ComPort is set decides the lane kind: "COM3" gives serialLane and null gives
            // ipLane. An empty string still counts as serial.
            XmlElement root = triPosConfig.CreateElement(laneSetting.ComPort != null
                ? SerialLaneNode
                : IpLaneNode);

            XmlAttribute laneIdAttribute = triPosConfig.CreateAttribute(LaneIdAttribute);
            // The integer ID is written as text, for example 7 becomes "7", which
            // GetLaneNodesDictionary parses back with Convert.ToInt32.
            laneIdAttribute.Value = laneSetting.LaneId.ToString();
            root.Attributes.Append(laneIdAttribute);

            XmlAttribute descriptionAttribute = triPosConfig.CreateAttribute(DescriptionAttribute);
            descriptionAttribute.Value = laneSetting.Description;
            root.Attributes.Append(descriptionAttribute);

            // PinPad node
            XmlNode pinpadNode = triPosConfig.CreateElement(PinpadNode);
            pinpadNode.AddNode(triPosConfig, TerminalTypeNode, laneSetting.TerminalType.ToString());
            pinpadNode.AddNode(triPosConfig, DriverNode, laneSetting.Driver.ToString());

            // IP lanes get an address and, only when it is non-empty, a port. Serial lanes get the
            // six line settings instead.
            if (laneSetting.ComPort == null)
            {
                pinpadNode.AddNode(triPosConfig, IpAddressNode, laneSetting.IpAddress);
                if (!string.IsNullOrEmpty(laneSetting.IpPort))
                {
                    pinpadNode.AddNode(triPosConfig, IpPortNode, laneSetting.IpPort);
                }
            }
            else
            {
                pinpadNode.AddNode(triPosConfig, ComPortNode, laneSetting.ComPort);
                pinpadNode.AddNode(triPosConfig, DataBitsNode, laneSetting.DataBits);
                pinpadNode.AddNode(triPosConfig, ParityNode, laneSetting.Parity);
                // ToString writes the enum name, for example "One", which Enum.Parse in
                // XmlToLaneSetting reads back.
                pinpadNode.AddNode(triPosConfig, StopBitsNode, laneSetting.StopBits.ToString());
                pinpadNode.AddNode(triPosConfig, HandshakeNode, laneSetting.Handshake.ToString());
                pinpadNode.AddNode(triPosConfig, BaudRateNode, laneSetting.BaudRate);
            }

            // These flags and timeouts are written for both lane kinds as raw strings, in the same
            // form XmlToLaneSetting reads them.
            pinpadNode.AddNode(triPosConfig, IsManualEntryAllowedNode, laneSetting.IsManualEntryAllowed);
            pinpadNode.AddNode(triPosConfig, IsContactlessMsdEntryAllowedNode, laneSetting.IsContactlessMsdEntryAllowed);
            pinpadNode.AddNode(triPosConfig, IsContactlessEmvEntryAllowedNode, laneSetting.IsContactlessEmvEntryAllowed);
            pinpadNode.AddNode(triPosConfig, IsConfirmTotalAmountScreenDisplayedNode, laneSetting.IsConfirmTotalAmountScreenDisplayed);
            pinpadNode.AddNode(triPosConfig, IsConfirmCreditSurchargeScreenDisplayedNode, laneSetting.IsConfirmCreditSurchargeScreenDisplayed);
            pinpadNode.AddNode(triPosConfig, IsDisplayCustomAidScreenNode, laneSetting.IsDisplayCustomAidScreen);
            pinpadNode.AddNode(triPosConfig, PreferredAidNode, laneSetting.PreferredAid);
            pinpadNode.AddNode(triPosConfig, UserInputTimeoutNode, laneSetting.UserInputTimeout);
            pinpadNode.AddNode(triPosConfig, CardReadTimeoutNode, laneSetting.CardReadTimeout);
            pinpadNode.AddNode(triPosConfig, IsUnattendedNode, laneSetting.IsUnattended);

            // The rebootTime element is written only when a time is set, matching the reader's
            // treatment of an absent value as unset.
            if (laneSetting.RebootTime != null)
            {
                pinpadNode.AddNode(triPosConfig, RebootTimeNode, laneSetting.RebootTime.HasValue
                    ? laneSetting.RebootTime.Value.ToRebootTimeString()
                    : null);
            }

            // The idle screen element is always appended, even when both the message and the image
            // are empty.
            XmlNode idleScreenNode = triPosConfig.CreateElement(IdleScreenNode);
            idleScreenNode.AddNode(triPosConfig, IdleScreenMessageNode, laneSetting.IdleScreenMessage);
            idleScreenNode.AddNode(triPosConfig, IdleScreenImageNode, laneSetting.IdleScreenImage);
            pinpadNode.AppendChild(idleScreenNode);

            // Store node
            XmlNode storeNode = triPosConfig.CreateElement(StoreNode);
            // The store element is always added, but its limit child only when Store is set. The
            // reader treats a store with no limit child as no store.
            if (laneSetting.Store != null)
            {
                storeNode.AddNode(triPosConfig, StoreTransactionAmountLimitNode, laneSetting.Store.TransactionAmountLimit.ToString());
            }

            // Host node
            XmlNode hostNode = triPosConfig.CreateElement(HostNode);
            XmlNode terminalIdNode = triPosConfig.CreateElement(TerminalIdNode);
            // The terminal ID is set directly as inner text instead of through AddNode, inside its
            // own host element.
            terminalIdNode.InnerText = laneSetting.TerminalId;
            hostNode.AppendChild(terminalIdNode);

            // Append elements to the lane node
            root.AppendChild(pinpadNode);
            // The children are appended in the order pinpad, host, store. The reader finds each
            // one by a descendant path.
            root.AppendChild(hostNode);
            root.AppendChild(storeNode);

            return root;
        }

        private bool ValidateLane(XmlNode laneNode)
        {
            // The root name is taken from the node itself, so the one LaneConfig type validates
            // both serialLane and ipLane elements.
            XmlRootAttribute xRoot = new XmlRootAttribute(laneNode.Name);
            xRoot.IsNullable = false;

            // LaneConfig is used only as a schema check here; the deserialized object is discarded
            // after the null test.
            XmlSerializer validLane = new XmlSerializer(typeof(LaneConfig), xRoot);

            // CanDeserialize checks that the reader is on an element this serializer accepts.
            // Deserialize then reads the whole element and throws InvalidOperationException on
            // content it cannot convert; AddLane and UpdateLane catch this and return false. Each
            // check gets a fresh XmlNodeReader because reading consumes it.
            bool valid = validLane.CanDeserialize(new XmlNodeReader(laneNode));
            valid &= validLane.Deserialize(new XmlNodeReader(laneNode)) != null;

            // The non-short-circuit & means XmlToLaneSetting always runs, so the node must also
            // pass the repository's own reader. That reader builds a new object each time, so its
            // exceptions, such as an unknown enum name, are what reject a node there.
            return this.XmlToLaneSetting(laneNode) != null & valid;
        }
    }
}
