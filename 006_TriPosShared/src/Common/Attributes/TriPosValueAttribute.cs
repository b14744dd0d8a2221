using System;

namespace TriPos.Shared.Common.Attributes
{
    /// <summary>
    /// Names the code a member has on the wire, with a readable description of it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TriPosValueAttribute : Attribute
    {
        public TriPosValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public string Description { get; set; }
    }
}
