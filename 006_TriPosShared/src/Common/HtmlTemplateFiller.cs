using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Resources;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Receipt filler for long length receipts.
    /// </summary>
    public class HtmlTemplateFiller : TemplateFiller
    {
        /// <summary>
        /// Placeholders in the template are written as {{FieldName}}, where FieldName matches a
        /// property name on the object passed to ReplaceFields.
        /// </summary>
        private const string fieldBegin = "{{";
        private const string fieldEnd = "}}";

        /// <summary/>
        public HtmlTemplateFiller(string sourceTemplate = null)
            : base(sourceTemplate)
        {
        }

        /// <summary/>
        public override void ReplaceField(string fieldName, string value)
        {
            // Every occurrence of the placeholder is replaced, so a field used twice in the
            // template gets filled twice.
            Target = Target.Replace(fieldBegin + fieldName + fieldEnd, value);
        }

        /// <summary />
        public override void ReplaceField(string fieldName, List<string> lines)
        {
            // An empty list gives an empty value. A single line comes back unchanged, and
            // ["a","b"] gives "a<br>b".
            var value = string.Join("<br>", lines);
            Target = Target.Replace(fieldBegin + fieldName + fieldEnd, value);
        }

        /// <summary />
        public override void ReplaceFields(object sourceObject, List<Type> doNotReplace = null)
        {
            if (sourceObject != null)
            {
                // Only public instance properties are visited, and only top-level ones. Nested
                // objects such as Emv must be passed in a separate call.
                var sprops = sourceObject.GetType().GetProperties();
                foreach (var sourceProp in sprops)
                {
                    // A null property removes its whole enclosing element if one is tagged with
                    // its name. Otherwise only the placeholder is blanked.
                    if (sourceProp.GetValue(sourceObject) == null)
                    {
                        RemoveField(sourceProp.Name);
                    }
                    else if (sourceProp.PropertyType == typeof(List<string>))
                    {
                        ReplaceField(sourceProp.Name, (List<string>)sourceProp.GetValue(sourceObject));
                    }
                    else if (doNotReplace == null || !doNotReplace.Contains(sourceProp.PropertyType))
                    {
                        // Types listed in doNotReplace are skipped so the caller can format them
                        // itself. Their placeholders stay in the template until the caller handles
                        // them.
                        ReplaceField(sourceProp.Name, sourceProp.GetValue(sourceObject).ToString());
                    }
                }
            }
        }

        /// <summary />
        public override void SetPropertyAttributes(Models.ReceiptRequestDto request)
        {
            // Font attributes not valid for html template
        }

        /// <summary/>
        public override void RemoveField(string fieldName)
        {
            // Lookup order is div, then tr, then table. The first element whose id equals
            // fieldName wins, and only that first occurrence is removed.
            var endString = "</div>";
            var startIndex = Target.IndexOf("<div id=\"" + fieldName + "\"");
            if (startIndex < 0)
            {
                endString = "</tr>";
                startIndex = Target.IndexOf("<tr id=\"" + fieldName + "\"");
            }

            if (startIndex < 0)
            {
                endString = "</table>";
                startIndex = Target.IndexOf("<table id=\"" + fieldName + "\"");
            }

            if (startIndex >= 0)
            {
                // The end is the first matching closing tag after the start. A nested element of
                // the same kind would cut the removal short at the inner closing tag.
                var endIndex = Target.IndexOf(endString, startIndex) + endString.Length;
                // Replace removes every copy of that exact markup, not only the one found at
                // startIndex.
                Target = Target.Replace(
                    Target.Substring(startIndex, endIndex - startIndex),
                    string.Empty);
            }
            else
            {
                // When no element carries the id, only the {{fieldName}} placeholder is blanked.
                ReplaceField(fieldName, string.Empty);
            }
        }

        /// <summary />
        public override string BoldText(string value)
        {
            // Font styles not enabled currently.
            return value;
        }

        /// <summary />
        public override string ReverseText(string value)
        {
            // Font styles not enabled currently.
            return value;
        }

        /// <summary />
        public override string DoubleCharText(string value)
        {
            // Font styles not enabled currently.
            return value;
        }

        /// <summary />
        public override string BigCharText(string value)
        {
            // Font styles not enabled currently.
            return value;
        }

        /// <summary />
        public override void RemoveLabelField(string fieldName)
        {
            // Replacing labels with a blank of 0 length string.
            Target = Target.Replace(fieldName, string.Empty);
        }

        /// <summary />
        public override void RemoveField0Value(string fieldName)
        {
            // Replacing the field with a blank of 0 length string.
            Target = Target.Replace(fieldBegin + fieldName + fieldEnd, string.Empty);
        }
    }
}
