/*
 * Turns a Message into an XML string. The namespace comes from the XmlRoot attribute on the
 * message's runtime type and becomes the default namespace, so elements carry no prefix. The
 * writer omits the XML declaration and indents only when prettyPrint is set. When the namespace
 * lacks the word transaction (in any case), single-digit IntegrationType elements are then removed
 * from the output.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using TriPos.Hosts.Express.Messages;

namespace TriPos.Hosts.Express.Helpers
{
    public static class MessageHelper
    {
        public static string ConvertMessageToXmlSerializedString(Message source, bool prettyPrint)
        {
            var messageType = source.GetType();
            var rootAttributeNamespace = GetRootAttributeNamespace(messageType);
            var writerSettings = InitializeXmlWriter(prettyPrint);
            string result;

            using (var sw = new StringWriter())
            using (var xWriter = XmlWriter.Create(sw, writerSettings))
            {
                var ns = GenerateXmlSerializerNamespaces(rootAttributeNamespace);

                var serializer = new XmlSerializer(messageType);
                // Serialize flushes the XmlWriter when it finishes, so the StringWriter already
                // holds the whole document on the next line.
                serializer.Serialize(xWriter, source, ns);
                result = sw.ToString();
            }

            if (!Regex.IsMatch(rootAttributeNamespace, "transaction", RegexOptions.IgnoreCase))
            {
                result = FilterIntegrationType(result);
            }

            return result;
        }
        
        /// <summary>
        /// Only a single digit matches. &lt;IntegrationType&gt;3&lt;/IntegrationType&gt; is
        /// removed, while a value of 12 or an empty element stays, and indentation around a removed
        /// element is left in place.
        /// </summary>
        public static string FilterIntegrationType(string result)
        {
            var ex = new Regex(@"<IntegrationType>\d</IntegrationType>", RegexOptions.Singleline);
            return ex.Replace(result, "");
        }

        static XmlSerializerNamespaces GenerateXmlSerializerNamespaces(string rootAttributeNamespace)
        {
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the namespace makes it the default xmlns on the root.
            ns.Add(string.Empty, rootAttributeNamespace);
            return ns;
        }

        static string GetRootAttributeNamespace(Type type)
        {
            // Because inherit is false, the attribute must be on the concrete type itself; a root
            // declared only on a base class is not found and the exception below is thrown.
            var attributes = type.GetCustomAttributes(typeof(XmlRootAttribute), false) as XmlRootAttribute[];

            if (attributes == null || attributes.Length == 0)
            {
                throw new SerializationException(type.Name + " must have XmlRootAttribute");
            }

            return attributes[0].Namespace;
        }

        static XmlWriterSettings InitializeXmlWriter(bool prettyPrint)
        {
            var writerSettings = new XmlWriterSettings
                {
                    CloseOutput = false,
                    Encoding = Encoding.UTF8,
                    Indent = prettyPrint,
                    NewLineOnAttributes = prettyPrint,
                    OmitXmlDeclaration = true
                };

            if (prettyPrint)
            {
                writerSettings.IndentChars = " ";
                writerSettings.NewLineChars = Environment.NewLine;
            }
            return writerSettings;
        }
    }
}
