/*
 * Declares a per-field formatting settings bag and an abstract filler that holds template text in
 * Target and leaves every replace, remove and text-styling step to subclasses.
 */
using System;
using System.Collections.Generic;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Holds per-field layout flags such as label length, alignment and bold or reverse styling,
    /// and has no logic of its own.
    /// </summary>
    public class TemplateFieldAttributes
    {

        public bool hasLabel { get; set; }
        public int labelLength { get; set; }
        public string alignment { get; set; }
        public bool isCurrency { get; set; }
        public string propertyName { get; set; }
        public bool isParsed { get; set; }
        public bool isBold { get; set; }
        public bool isReverse { get; set; }
        public bool isDoubleChar { get; set; }
        public bool isBigChar { get; set; }


    }

    public abstract class TemplateFiller
    {
        public TemplateFiller(string sourceTemplate)
        {
            // Target starts as the unmodified template, and only subclasses can change it
            // afterwards because its setter is protected.
            Target = sourceTemplate;
        }

        public string Target { get; protected set; }

        public int MaxRowPrintSize { get; set;  }

        /// <summary>
        /// doNotReplace defaults to null, so implementations must allow it to be omitted.
        /// </summary>
        public abstract void ReplaceFields(Object sourceObject, List<Type> doNotReplace = null);

        public abstract void SetPropertyAttributes(ReceiptRequestDto request);

        public abstract void ReplaceField(string fieldName, string value);

        public abstract void ReplaceField(string fieldName, List<string> lines);

        public abstract void RemoveField(string fieldName);

        public abstract string BoldText(string value);

        public abstract string ReverseText(string value);

        public abstract string DoubleCharText(string value);

        public abstract string BigCharText(string value);

        public abstract void RemoveLabelField(string fieldName);

        public abstract void RemoveField0Value(string fieldName);

    }
}
