/*
 * Holds named RBA configuration XML templates. Each is loaded once, from a path relative to the
 * working directory or, if that file is absent, from the embedded RbaConfigurationTemplates
 * resource. GetTemplateString caches the text and by default strips the @CustomTemplate marker
 * from what it returns. InjectTemplate replaces text in the cached copy, and ResetTemplate
 * restores the text as loaded. The static instances are shared across the process, so an injection
 * through one is seen by every later reader of that template until it is reset.
 */
using System;
using System.IO;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.PinPads.Resources;

namespace TriPos.PinPads.Ingenico.Configuration
{
    internal class RbaConfigTemplate
    {
        public const string CustomTemplateString = "@CustomTemplate";
        /// <summary>
        /// The text as first loaded, kept so that ResetTemplate can undo injections.
        /// </summary>
        private string OriginalTemplate = string.Empty;
        /// <summary>
        /// The current, possibly injected text. Empty means not loaded, so a loaded file that is
        /// empty is read again on every call.
        /// </summary>
        private string template = string.Empty;

        public RbaConfigTemplate(string key, string templatePath)
        {
            key.ThrowIfArgIsNullOrWhiteSpace(nameof(key));
            templatePath.ThrowIfArgIsNullOrWhiteSpace(nameof(templatePath));

            Key = key;
            TemplatePath = templatePath;
        }

        public string Key { get; }
        public string TemplatePath { get; }

        public string GetTemplateString(bool cleanCustomTemplate = true)
        {
            if (!string.IsNullOrEmpty(template))
            {
                // Cleaning applies to the returned text only, so the cached copy keeps the marker
                // for a later InjectTemplate on this key.
                if (cleanCustomTemplate)
                {
                    return template.Replace(CustomTemplateString, "");
                }

                return template;
            }

            // GetTemplateFromDisk returns null when the file is absent, so the embedded resource
            // is tried next, and that throws if it is missing too. A file that exists but is empty
            // is used as is.
            OriginalTemplate = GetTemplateFromDisk() ?? GetTemplateFromResourceString();
            template = OriginalTemplate;

            if (cleanCustomTemplate)
            {
                return template.Replace(CustomTemplateString, "");
            }

            return template;
        }

        public void InjectTemplate(string key, string template)
        {
            this.template = GetTemplateString(false).Replace(key, template);
        }

        public void ResetTemplate()
        {
            // Before anything is loaded both fields are empty, so a reset at that point only means
            // the next GetTemplateString loads the text.
            template = OriginalTemplate;
        }

        /// <summary>
        /// Relative paths resolve against the process's current directory at the time File.Exists
        /// and ReadAllText run.
        /// </summary>
        public static RbaConfigTemplate TemplateMaster = new RbaConfigTemplate("TemplateMaster", "./TemplateMaster.xml");
        public static RbaConfigTemplate TemplateMasterContactless = new RbaConfigTemplate("TemplateMasterContactless", "./TemplateMasterContactless.xml");
        public static RbaConfigTemplate TemplateRid = new RbaConfigTemplate("TemplateRid", "./TemplateRid.xml");
        public static RbaConfigTemplate TemplateCa = new RbaConfigTemplate("TemplateCa", "./TemplateCa.xml");
        public static RbaConfigTemplate TemplateCaContactless = new RbaConfigTemplate("TemplateCaContactless", "./TemplateCaContactless.xml");
        public static RbaConfigTemplate TemplateConfigFlags = new RbaConfigTemplate("TemplateConfigFlags", "./TemplateConfigFlags.xml");
        public static RbaConfigTemplate TemplateRidContactless = new RbaConfigTemplate("TemplateRidContactless", "./TemplateRidContactless.xml");
        public static RbaConfigTemplate TemplateRidContactlessCustomOnly = new RbaConfigTemplate("TemplateRidContactlessCustomOnly", "./TemplateRidContactlessCustomOnly.xml");
        public static RbaConfigTemplate TemplateRidContactlessPaypass3Custom = new RbaConfigTemplate("TemplateRidContactlessPaypass3Custom", "./TemplateRidContactlessPaypass3Custom.xml");
        /// <summary>
        /// The Key, which the resource lookup uses, differs from this field's name.
        /// </summary>
        public static RbaConfigTemplate TemplateRidContactlessAmexCustom = new RbaConfigTemplate("TemplateRidContactlessAmexExpressPayCustom", "./TemplateRidContactlessAmexExpressPayCustom.xml");
        public static RbaConfigTemplate TemplateRidContactlessDiscoverCustom = new RbaConfigTemplate("TemplateRidContactlessDiscoverCustom", "./TemplateRidContactlessDiscoverCustom.xml");
        public static RbaConfigTemplate TemplateRidContactlessChinaUnionPayCustom = new RbaConfigTemplate("TemplateRidContactlessChinaUnionPayCustom", "./TemplateRidContactlessChinaUnionPayCustom.xml");
        public static RbaConfigTemplate TemplateRidContactlessJCBCustom = new RbaConfigTemplate("TemplateRidContactlessJCBCustom", "./TemplateRidContactlessJCBCustom.xml");
        public static RbaConfigTemplate TemplateRidContactlessInteracCustom = new RbaConfigTemplate("TemplateRidContactlessInteracCustom", "./TemplateRidContactlessInterac.xml");

        internal virtual string GetTemplateFromDisk()
        {
            if (File.Exists(TemplatePath))
            {
                return File.ReadAllText(TemplatePath);
            }

            Log.Trace($"RbaConfigTemplate:Could not find ingenico resource file at path:[{TemplatePath}]. Attempting to retrieve resource file via resource string.");
            return null;
        }

        internal virtual string GetTemplateFromResourceString()
        {
            // A null manager and a missing key both give null text, which leads to the throw
            // below.
            var manager = RbaConfigurationTemplates.ResourceManager;
            var templateString = manager?.GetString(Key);

            if (!string.IsNullOrEmpty(templateString))
            {
                return templateString;
            }

            // Logged before it is thrown, and names both the resource key and the disk path that
            // were tried.
            var exception = new RbaConfigTemplateNotFoundException($"Cannot find an embedded resource value in RbaConfigurationTemplates.resx with key:[{Key}]" +
                                                                   $" and could not find a resource on disk at path:[{TemplatePath}]");
            Log.Error($"RbaConfigTemplate:{exception.Message}", exception);
            throw exception;
        }
    }
}
