/*
 * Keeps template text in Target and lets subclasses define how a named field is replaced or
 * removed. ReplaceFields walks an object's public properties and calls those methods with each
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TriPos.Shared.Common
{
    public abstract class TemplateFiller
    {
        public string Target { get; protected set; }
      
        public abstract void ReplaceField(string fieldName, string value);

        public abstract void ReplaceField(string fieldName, List<string> lines);

        public abstract void RemoveField(string fieldName);

        public TemplateFiller(string sourceTemplate)
        {
            Target = sourceTemplate;
        }

        public void ReplaceFields(object sourceObject, List<Type> doNotReplace = null)
        {
            if (sourceObject != null)
            {
                PropertyInfo[] properties = sourceObject.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    // A null value removes its field even when the property type is in
                    // doNotReplace.
                    if (property.GetValue(sourceObject) == null)
                    {
                        RemoveField(property.Name);
                    }
                    else if (property.PropertyType == typeof(List<string>))
                    {
                        // List<string> properties go to the line overload before doNotReplace is
                        // checked, so listing that type does not skip them.
                        ReplaceField(property.Name, (List<string>)property.GetValue(sourceObject));
                    }
                    else if (doNotReplace == null || !doNotReplace.Contains(property.PropertyType))
                    { 
                        // Types are matched exactly, so excluding bool does not exclude bool?.
                        // Fields for excluded types stay in the template for the caller to fill.
                        ReplaceField(property.Name, property.GetValue(sourceObject).ToString());
                    }
                }
            }
        }
    }
}
