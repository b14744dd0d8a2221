/*
 * Builds ServiceStack's allowed-values list for an int enum parameter, showing each member as
 * "number = name", so a member Cash with value 2 appears as "2 = Cash". The second constructor
 * passes a value-producing delegate straight to the base.
 */
using System;
using System.Linq;
using ServiceStack;

namespace TriPos.Api.Common
{
    public class ApiAllowableIntValuesAttribute : ApiAllowableValuesAttribute
    {
        public ApiAllowableIntValuesAttribute(string name, Type enumType) : base(name)
        {
            // For a non-enum type, Type and Values keep whatever the base constructor set.
            if (enumType.IsEnum)
            {
                Type = "LIST";
                var names = Enum.GetNames(enumType).ToList();
                var output = new string[names.Count];
                var index = 0;
                foreach(var n in names)
                {
                    // The unboxing cast requires an int-backed enum.
                    var number = (int)Enum.Parse(enumType, n);
                    output[index] = number + " = " + n;
                    index++;
                }
                Values = output;
            }
        }
        public ApiAllowableIntValuesAttribute(string name, Func<string[]> listAction) :base(name, listAction)
        { }
    }
}
