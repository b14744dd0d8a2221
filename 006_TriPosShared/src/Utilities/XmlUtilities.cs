using System;
using System.Xml;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Utilities for working with XML
    /// </summary>
    public static class XmlUtilities
    {
        /// <summary>
        /// Extracts the root node from an Xml string
        /// </summary>
        /// <param name="xml">The string to inspect</param>
        /// <returns>Returns the XML Root node name</returns>
        public static string ExtractXmlRootNode(string xml)
        {
            // Stays empty if the document has neither child nodes under its first node nor a
            // document element.
            string rootNode = string.Empty;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.LoadXml(xml);

                //////The Element node at ChildNodes[0] represents the <?xml version="1.0"?> tag.
                //////If rootNode at [0] is null, the xml was valid but root node is missing
                if (xmlDoc.ChildNodes[0].ChildNodes.Count != 0)
                {
                    // This branch runs when the first top-level node has children, as a root
                    // element without a declaration does. A declaration, or a root with no
                    // children, goes to the DocumentElement branch.
                    rootNode = xmlDoc.FirstChild.LocalName;
                }
                else if (xmlDoc.DocumentElement != null)
                {
                    //// Using the document element as the root node if for some reason the Firstchild or ChildNodes[0] methods are failing.
                    rootNode = xmlDoc.DocumentElement.LocalName;
                }
            }
            catch (XmlException)
            {
                Log.Error("Unable to extract root node from XML string");
                // Rethrows the same XmlException after logging, so callers still see the parse
                // failure and its stack.
                throw;
            }

            return rootNode;
        }

        /// <summary>
        /// Process a request string that is passed in to ensure that quotations are handled and escapes removed correctly.
        /// </summary>
        /// <param name="rawString">String to process.</param>
        /// <returns>Processed XML string.</returns>
        public static string CheckPassthroughRequestString(string rawString)
        {
            // A null rawString throws at the Contains check.
            string returnValue = string.Empty;

            // Check if there are quote escaped
            if (rawString.Contains("\\\""))
            {
                // Remove the escape chars
                returnValue = rawString.Replace("\\\"", "\"");
            }
            else
            {
                // Text without a backslash before a quote is returned as given.
                returnValue = rawString;
            }

            return returnValue;
        }
    }
}
