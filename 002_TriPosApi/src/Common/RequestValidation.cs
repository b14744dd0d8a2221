/*
 * Builds a validation message naming an enum's members, each quoted, with the first on the prefix
 * line. For example, members A and B give "Valid values are: 'A'" and "'B'" on two lines. Non-enum
 * types throw NotSupportedException.
 */
using System;
using System.Text;

namespace TriPos.Api.Common
{
    public static class RequestValidation
    {
        public static string GetValidEnumValuesMessage<T>()
        {
            if (!typeof(T).IsEnum)
            {
                throw new NotSupportedException($"Valid values of type '{typeof(T).Name}' is not supported.");
            }

            var enumValues = typeof(T).GetEnumNames();
            var message = new StringBuilder("Valid values are: ");

            foreach (var value in enumValues)
            {
                message.AppendLine($"'{value}'");
            }
            return message.ToString();
        }
    }
}
