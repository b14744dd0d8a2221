/*
 * Static predicates for validator rules that report only whether input parses as a date, a
 * round-tripping enum value or a GUID. The parsed value is discarded.
 */
using System;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Validators
{
    internal class ValidatorHelper
    {
        public static bool BeValidDateFormat(string dateString)
        {
            return DateTime.TryParse(dateString, out var parsedDateTime);
        }

        public static bool BeValidEnum<TEnum>(TEnum enumType) where TEnum : struct
        {
            return enumType.ToString().ToEnumOrNull<TEnum>(true).HasValue;
        }

        public static bool BeValidGuidFormat(string guidString)
        {
            return Guid.TryParse(guidString, out var guidVal);
        }
    }
}
