/*
 * Supplies configuration template text by key and caches it after the first load. A file at
 * TemplatePath is read if it exists; otherwise the text comes from the embedded
 * CxpiConfigurationTemplates resource under Key. When neither source gives text, a not-found
 * exception is logged and thrown.
 */
using System.IO;
using System.Resources;
using TriPos.PinPads.Resources;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Configuration
{
    public class CxpiConfigTemplate
    {
        /// <summary>
        /// The path is relative, so File.Exists resolves it against the process's current working
        /// directory.
        /// </summary>
        public static CxpiConfigTemplate TemplateEmvTablesAids = new CxpiConfigTemplate(
                 "EmvTablesAids",
                 "./EmvTablesAids.xml");

        /// <summary>
        /// An empty string means "not loaded", so a template whose text is empty is looked up again
        /// on every call.
        /// </summary>
        private string _template;

        public string Key { get; }

        public string TemplatePath { get; }

        public CxpiConfigTemplate(string key, string templatePath)
        {
            key.ThrowIfArgIsNullOrWhiteSpace(nameof(key));
            templatePath.ThrowIfArgIsNullOrWhiteSpace(nameof(templatePath));

            this.Key = key;
            this.TemplatePath = templatePath;
            this._template = string.Empty;
        }

        public string GetTemplateString()
        {
            if (!string.IsNullOrEmpty(this._template))
            {
                return this._template;
            }

            //Try to get the resource from the disk using the current path, otherwise try to get the embedded resource template.
            this._template = this.GetTemplateFromDisk() ?? this.GetTemplateFromResourceString();

            return this._template;
        }

        /// <summary>
        /// This is only reached after the disk lookup returned null, so the error message names
        /// both the resource key and the disk path. A null ResourceManager or an empty resource
        /// string also ends in the exception.
        /// </summary>
        internal virtual string GetTemplateFromResourceString()
        {
            ResourceManager resourceManger = CxpiConfigurationTemplates.ResourceManager;
            string resource = resourceManger?.GetString(Key);

            if (!string.IsNullOrEmpty(resource))
            {
                return resource;
            }

            var notFoundEx = new CxpiConfigTemplateNotFoundException(
                "Cannot find an embedded resource value in CxpiConfigurationTemplates.resx with key:[" + Key + "] and could not find a resource on disk at path:[" + TemplatePath + "]");
            Log.Error("RbaConfigTemplate:" + notFoundEx.Message, notFoundEx);
            throw notFoundEx;
        }

        /// <summary>
        /// Returns null instead of throwing so the ?? in GetTemplateString can fall back to the
        /// embedded resource.
        /// </summary>
        internal virtual string GetTemplateFromDisk()
        {
            if (File.Exists(TemplatePath))
            {
                return File.ReadAllText(TemplatePath);
            }

            Log.Trace("RbaConfigTemplate:Could not find ingenico resource file at path:[" + TemplatePath + "]. Attempting to retrieve resource file via resource string.");
            return null;
        }
    }
}
