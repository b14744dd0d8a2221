using System;
using System.Xml;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Configuration;

namespace TriPos.Pipeline.Settings
{
    /// <summary>
    /// Represents the server setting implementation of <see cref="ISettingsManager{TSetting}" />
    /// </summary>
    public class ServerSettingsManager : ISettingsManager<ServerSetting>
    {
        #region Constants
        private const string ServerNode = "server";
        private const string ListeningPortNode = "listeningPort";
        private const string ClientPinPadListeningPortNode = "clientPinPadListeningPort";
        private const string UseHttpsNode = "useHttps";

        private const string ServerRootXmlPath = "//server";
        private const string ListeningPortXmlPath = "descendant::listeningPort";
        private const string ClientPinPadListeningPortXmlPath = "descendant::clientPinPadListeningPort";
        private const string UseHttpsXmlPath = "descendant::useHttps";

        #endregion

        /// <summary>
        /// The config factory
        /// </summary>
        private readonly IDistributedConfigFactory configFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerSettingsManager" /> class.
        /// </summary>
        /// <param name="configFactory">The triPos config factory.</param>
        public ServerSettingsManager(IDistributedConfigFactory configFactory)
        {
            // No null check here; a null factory only fails once Update reaches the notify calls,
            // and there it is caught and reported as false.
            this.configFactory = configFactory;
        }

        /// <summary>
        /// Gets the server setting from the config mentioned at the specified location
        /// </summary>
        /// <param name="triPosConfigLocation">The triPos config location.</param>
        /// <returns>
        /// Returns the server setting from the triPos config file located at specified location, otherwise null.
        /// </returns>
        public ServerSetting GetSetting(string triPosConfigLocation)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(triPosConfigLocation);
            }
            catch (Exception)
            {
                // The load error is replaced by a plain exception naming the path, without the
                // inner exception.
                throw new Exception("Could not load triPos config from " + triPosConfigLocation);
            }

            XmlNode serverNode = document.SelectSingleNode(ServerRootXmlPath);

            // A config without a server element yields null rather than a setting with empty
            // values.
            return serverNode == null
                ? null
                : new ServerSetting
                {
                    ListeningPort = serverNode.GetSingleNodeXmlValue(ListeningPortXmlPath),
                    ClientPinPadListeningPort = serverNode.GetSingleNodeXmlValue(ClientPinPadListeningPortXmlPath),
                    UseHttps = serverNode.GetSingleNodeXmlValue(UseHttpsXmlPath)
                };
        }

        /// <summary>
        /// Updates the server setting at the specified triPos config location.
        /// </summary>
        /// <param name="serverSetting">The server setting.</param>
        /// <param name="triPosConfigLocation">The triPos config location.</param>
        /// <returns>True if server setting is successfully updated, otherwise false.</returns>
        public bool Update(ServerSetting serverSetting, string triPosConfigLocation)
        {
            try
            {
                XmlDocument document = new XmlDocument();

                document.Load(triPosConfigLocation);

                // The replacement is built in full before the existing node is looked up, so
                // nothing in the document changes if construction throws.
                XmlNode serverNode = this.ConstructNode(document, serverSetting);

                XmlNode existingServerNode = document.SelectSingleNode(ServerRootXmlPath);

                // The server element must be a direct child of the document root; if it is missing
                // or nested deeper, ReplaceChild throws and Update returns false without saving.
                document.DocumentElement.ReplaceChild(serverNode, existingServerNode);

                // Listeners are told before the save and again after it, the same bracket used for
                // lane changes.
                this.configFactory.NotifyOfChanging();
                document.Save(triPosConfigLocation);
                this.configFactory.NotifyOfChange();
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged at trace level only and reported to the caller as false.
                Log.Trace(string.Format("An error occurred while trying to update the server settings in the config file: [{0}].", triPosConfigLocation), ex);
                return false;
            }
        }

        /// <summary>
        /// Constructs the node.
        /// </summary>
        /// <param name="triPosConfig">The triPos config.</param>
        /// <param name="serverSetting">The server setting.</param>
        /// <returns>The <see cref="XmlNode" /></returns>
        private XmlNode ConstructNode(XmlDocument triPosConfig, ServerSetting serverSetting)
        {
            XmlElement root = triPosConfig.CreateElement(ServerNode);

            XmlNode listeningPortNode = triPosConfig.CreateElement(ListeningPortNode);
            listeningPortNode.InnerText = serverSetting.ListeningPort;
            root.AppendChild(listeningPortNode);

            XmlNode clientPinPadListeningPortNode = triPosConfig.CreateElement(ClientPinPadListeningPortNode);
            clientPinPadListeningPortNode.InnerText = serverSetting.ClientPinPadListeningPort;
            root.AppendChild(clientPinPadListeningPortNode);

            XmlNode useHttpsNode = triPosConfig.CreateElement(UseHttpsNode);
            // A null UseHttps throws here. The value is trimmed and lower-cased, so " True " is
            // stored as "true".
            useHttpsNode.InnerText = serverSetting.UseHttps.Trim().ToLower();
            root.AppendChild(useHttpsNode);

            return root;
        }
    }
}
