/*
 * A validation attribute that accepts only strings Int32.TryParse can read. "42" passes, while
 * "4.2", an overflowing "3000000000", null and non-string values, including boxed ints, fail.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace TriPos.Shared.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false)]
    public class StringAsIntegerValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            int intValue;

            return Int32.TryParse(value as string, out intValue);
        }
    }
}
