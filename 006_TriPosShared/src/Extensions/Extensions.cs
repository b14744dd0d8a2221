using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Requests;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace TriPos.Shared.Extensions
{
    /// <summary>
    /// General class for Extensions.String, Extensions.Int, etc.
    /// All other Extensions classes should be Extensions.[classname].cs
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Any of these bytes switches the formatter into in-message mode, so bytes after it are
        /// shown as text rather than hex.
        /// </summary>
        private static readonly byte[] StartOfMessage = new byte[] { AsciiControlCodes.Stx, AsciiControlCodes.Ack, AsciiControlCodes.Nak, AsciiControlCodes.Eot };
        /// <summary>
        /// Only these bytes switch in-message mode back off.
        /// </summary>
        private static readonly byte[] EndOfMessage = new byte[] { AsciiControlCodes.Etx };

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToEscapedAsciiString(this byte[] bytes)
        {
            // Null gives the literal text "null" rather than throwing, so the result can go
            // straight into a log line.
            if (bytes == null)
            {
                return "null";
            }

            // Braces are swapped for brackets, presumably so the text cannot be taken as format
            // placeholders when passed on as a format string.
            return Encoding.ASCII.GetString(bytes).Replace("{", "[").Replace("}", "]");
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToAsciiString(this byte[] bytes)
        {
            // Null and empty both give an empty string, unlike ToEscapedAsciiString, which gives
            // "null".
            return bytes.IsEmptyOrNull() ? string.Empty
                                         : Encoding.ASCII.GetString(bytes);
        }

        public static string ToStxEtxString(this byte[] bytes)
        {
            // Once set, this stays true across later STX bytes, so a start byte inside the data
            // does not reset anything.
            var InMessage = false; // STX can appear in CTLS response (Magstripe data?)
            var IsLRC = false; // we don't want to treat the LRC value as an ETX

            if (!bytes.IsEmptyOrNull())
            {
                // Runs a small state machine over the bytes. Bytes outside a message are written
                // as [XX]. Inside a message, control codes are written by name, printable bytes as
                // characters and anything else as <XX>. For 02 41 03 7F the output is the name of
                // 02, then "A", then the name of 03, then [LRC:7F].
                return bytes.Aggregate(string.Empty,
                    (acc, element) =>
                    {
                        // Checked before anything else so the byte after an ETX is always written
                        // as hex, even when it matches a start or control code.
                        if (IsLRC) // LRC follows an ETX. For prettier debugging, just write hex
                        {
                            IsLRC = false;
                            return acc + $"[LRC:{element:X2}]";
                        }

                        // OR-assign so that once inside a message, the mode stays on until an end
                        // byte is seen.
                        InMessage |= StartOfMessage.Contains(element);

                        if (InMessage)
                        {
                            // The control-code lookup runs before the printable range test, so a
                            // code that has a name is written by name.
                            if (AsciiControlCodes.NameByCode.Keys.Contains(element))
                            {
                                // A named control code ends the message only if it is in
                                // EndOfMessage. Other named codes keep in-message mode as it was.
                                InMessage = !EndOfMessage.Contains(element);
                                // The LRC flag is set only for 0x03, and only when 0x03 has an
                                // entry in the control-code table.
                                IsLRC = element == AsciiControlCodes.Etx;
                                return acc + AsciiControlCodes.NameByCode[element];
                            }
                            else if ((element >= 32) && (element <= 127))
                            {
                                return acc + Convert.ToChar(element);
                            }
                            else
                            {
                                var sb = new StringBuilder();
                                sb.Append(acc);
                                sb.AppendFormat("<{0:X2}>", element);
                                return sb.ToString();
                            }
                        }
                        else
                        {
                            return acc + $"[{element:X2}]";
                        }
                    });
            }

            // Null and empty input give the same marker text.
            return "[NO DATA]";
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToAsciiString(this byte[] bytes, int index, int count)
        {
            // index and count are checked only by Encoding.GetString, which throws when they fall
            // outside the array.
            return !bytes.IsEmptyOrNull() ? Encoding.ASCII.GetString(bytes, index, count)
                                          : string.Empty;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToHexString(this byte[] bytes)
        {
            if (bytes == null)
            {
                return "null";
            }

            return bytes.ToHexString(false);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToHexString(this byte[] bytes, bool withSpaces)
        {
            if (bytes == null)
            {
                return "null";
            }
            return bytes.ToHexString(0, bytes.Length, withSpaces);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToHexString(this byte[] bytes, int index, int count, bool withSpaces)
        {
            var sb = new StringBuilder();

            // The loop stops at whichever comes first, the array end or count bytes. A count past
            // the end is cut short without an error. A negative index throws on the first access.
            for (int i = index; i < bytes.Length && i - index < count; i++)
            {
                sb.Append(bytes[i].ToString("X2"));
                if (withSpaces)
                {
                    sb.Append(" ");
                }
            }

            // Trim removes the trailing space that withSpaces leaves after the last byte. For 0A
            // 1B the output is "0A 1B".
            return sb.ToString().Trim();
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToDelimitedString(this byte[] bytes, string delimiter = " ")
        {
            var sb = new StringBuilder();

            var del = "";

            // A null array throws here. The delimiter goes between bytes only, so 0A 1B with "-"
            // gives "0A-1B".
            foreach (var b in bytes)
            {
                sb.Append(del);
                sb.Append(b.ToString("X2"));

                del = delimiter;
            }

            return sb.ToString();
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ushort ToUInt16(this byte[] bytes, int startIndex, bool bigEndian)
        {
            // BitConverter reads the bytes in host order and throws if fewer than 2 bytes remain
            // from startIndex.
            var value = BitConverter.ToUInt16(bytes, startIndex);

            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                // The casts through short keep the bit pattern, so values above short.MaxValue
                // round-trip unchanged.
                value = (ushort)IPAddress.HostToNetworkOrder((short)value);
            }

            return value;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static uint ToUInt32(this byte[] bytes, int startIndex, bool bigEndian)
        {
            var value = BitConverter.ToUInt32(bytes, startIndex);

            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                // The same swap for 4 bytes. The int cast keeps the bit pattern.
                value = (uint)IPAddress.HostToNetworkOrder((int)value);
            }

            return value;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ulong ToUInt64(this byte[] bytes, int startIndex, bool bigEndian)
        {
            var value = BitConverter.ToUInt64(bytes, startIndex);

            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                // The same swap for 8 bytes. The long cast keeps the bit pattern.
                value = (ulong)IPAddress.HostToNetworkOrder((long)value);
            }

            return value;
        }

        public static string ToUtf8String(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ushort BcdToUInt16(this byte[] bytes, int startIndex = 0)
        {
            // Without a count, every byte from startIndex to the end of the array is read.
            return bytes.BcdToUInt16(startIndex, bytes.Length - startIndex);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ushort BcdToUInt16(this byte[] bytes, int startIndex, int count)
        {
            // BCD is decoded by printing the bytes as hex and parsing that text as decimal. Bytes
            // 12 34 give "1234", which is 1234. A nibble above 9 gives a FormatException. More
            // than 5 digits past 65535 gives an OverflowException.
            return ushort.Parse(bytes.ToHexString(startIndex, count, false));
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static uint BcdToUInt32(this byte[] bytes, int startIndex = 0)
        {
            return bytes.BcdToUInt32(startIndex, bytes.Length - startIndex);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static uint BcdToUInt32(this byte[] bytes, int startIndex, int count)
        {
            // The same BCD approach. Up to 4 bytes fit. Larger digit strings above uint.MaxValue
            // overflow.
            return uint.Parse(bytes.ToHexString(startIndex, count, false));
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ulong BcdToUInt64(this byte[] bytes, int startIndex = 0)
        {
            return bytes.BcdToUInt64(startIndex, bytes.Length - startIndex);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static ulong BcdToUInt64(this byte[] bytes, int startIndex, int count)
        {
            // The same BCD approach. Up to 10 bytes, or 20 digits, may fit, depending on the
            // value.
            return ulong.Parse(bytes.ToHexString(startIndex, count, false));
        }

        public static string ToOutputHexString(this byte[] data)
        {
            // A null array is passed with length 0, so the overload below writes "No Data" instead
            // of throwing.
            return data.ToOutputHexString(0, data != null ? data.Length : 0);
        }

        public static string ToOutputHexString(this byte[] data, int offset, int length)
        {
            var sb = new StringBuilder();

            if (data != null)
            {
                // The loop is bounded by both the array end and length, so an oversized length is
                // truncated.
                for (var i = offset; i < data.Length && i - offset < length; i++)
                {
                    if ((data[i] >= 32) && (data[i] <= 127))
                    {
                        sb.Append(Convert.ToChar(data[i]));
                    }
                    else
                    {
                        sb.AppendFormat("<{0:X2}>", data[i]);
                    }
                }
            }
            else
            {
                sb.Append("No Data");
            }

            return sb.ToString();
        }

        /// <summary>
        /// A new instance is returned on every access, so callers can change it without affecting
        /// anyone else.
        /// </summary>
        public static DateTimeFormatInfo DateTimeFormatInfo => new DateTimeFormatInfo
        {
            FullDateTimePattern = "yyyy-MM-dd HH:mm:ss.fff",
            LongDatePattern = "yyyy-MM-dd",
            LongTimePattern = "HH:mm:ss.fff",
            ShortDatePattern = "yyyy-MM-dd",
            ShortTimePattern = "HH:mm:ss.fff"
        };

        public static DateTime DateTimeFromYYYYMMDD(this string value)
        {
            // Expects at least 8 leading digits in the form yyyyMMdd, for example "20240131".
            // Shorter input throws ArgumentOutOfRangeException, and an invalid day or month throws
            // from the DateTime constructor.
            return new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)));
        }

        public static string ToYYYYMMDD(this DateTime value)
        {
            return value.ToString("yyyyMMdd");
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] DecimalAmountToBytes(this decimal amount)
        {
            // The amount is scaled to hundredths, and the cast truncates toward zero. 12.34
            // becomes 1234, which is 00 00 04 D2 big-endian. 12.345 also gives 1234. Amounts
            // beyond int range throw OverflowException.
            return ((int)(amount * 100)).GetBytes(true);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string DecimalAmountToSpacedHex(this decimal value)
        {
            // The same scaling as DecimalAmountToBytes, written with spaces. 12.34 gives "00 00 04
            // D2".
            var amountBytes = ((int)(value * 100)).GetBytes(true);
            return amountBytes.ToHexString(true);
        }

        public static string DecimalToHex(this decimal value, int numBytes)
        {
            // Need to round the value and convert it to an int first, since IntToHex won't handle it otherwise.
            var integerValue = int.Parse(value.ToString("F").Replace(".", ""));
            // PadLeft only pads. A value wider than numBytes comes out longer, not cut. For 12.34
            // with 3 bytes, "1234" becomes 0x4D2 and then "0004D2".
            return integerValue.ToString("X").PadLeft(numBytes * 2, '0');
        }

        public static string DecimalAmountToSpacedString(this decimal value, int length)
        {
            // Hundredths written in decimal, padded to two digits per byte, then paired. 12.34
            // with length 3 gives "001234" and then "00 12 34".
            var amountString = ((int)(value * 100)).ToString().PadLeft(length * 2, '0');

            return amountString.ToDelimitedString(" ", 2);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string GetEnumDescription(this Enum value)
        {
            var type = value.GetType();

            // For a non-Flags enum only the name is returned. An undefined value gives null from
            // Enum.GetName.
            if (type.CustomAttributes.All(a => a.AttributeType != typeof(FlagsAttribute)))
            {
                return Enum.GetName(type, value);
            }

            // Else, this is a multi-valued (Flags) value; look up the names of the components.

            var nonZeroFlags =
                Enum.GetValues(type)
                .Cast<Enum>()
                .Where(value.HasFlag)
                .ToList();

            if (!nonZeroFlags.Any())
            {
                // Reached when no defined member passes HasFlag. The plain name, or null, is
                // returned.
                return Enum.GetName(type, value);
            }

            var names =
                nonZeroFlags
                .Select(v => Enum.GetName(type, v))                        
                .Where(name => name != null)
                .Select(name => type.GetField(name))
                .Where(field => field != null)
                .Select(field =>
                {
                    var attrib = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    // A member's DescriptionAttribute text is used when present, otherwise the
                    // field name. Parts are joined with "," and no space.
                    return attrib == null ? field.Name : attrib.Description;
                })
                .ToArray();

            return string.Join(",", names);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string GetDescriptionFromEnumValue(this Enum value)
        {
            // value.ToString() names a field only for a single defined member. An undefined or
            // combined value makes GetField return null, and the next call throws
            // NullReferenceException.
            var attribute = value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// Throws if null.
        /// </summary>
        /// <param name="filePath">File path where the call was made (used in the default exception message if one is not specified)</param>
        /// <param name="callerMemberName">Caller member name (used in the default exception message if one is not specified)</param>
        /// <param name="lineNumber">Line number (used in the default exception message if one is not specified)</param>
        public static void ThrowIfArgIsNull<T>(this T value,
                                                           string argumentName = null,
                                                           [CallerFilePath] string filePath = "",
                                                           [CallerMemberName] string callerMemberName = "",
                                                           [CallerLineNumber] int lineNumber = -1)
            where T : class
        {
            // Caller info is filled in by the compiler, so the message names the caller's member,
            // class and line without the caller passing them.
            ThrowIfArgIsNull(value,
                             argumentName,
                             string.Format(ExceptionMessages.ArgumentNullExceptionTemplate,
                                                                        argumentName,
                                                                        callerMemberName,
                                                                        filePath.GetClassNameFromStringPath(),
                                                                        lineNumber));
        }

        /// <summary>
        /// Throws if null.
        /// </summary>
        public static void ThrowIfArgIsNull<T>(this T value,
                                                           string argumentName,
                                                           string exceptionMessage)
            where T : class
        {
            // "is null" avoids any overloaded == on T.
            if (value is null)
            {
                throw new ArgumentNullException(argumentName, exceptionMessage);
            }
        }

        /// <summary>
        /// Converts this enumeration to the specified enumeration type.
        /// Throws if no matching value is found.
        /// </summary>
        public static TEnum ParseToEnum<TEnum>(this Enum source)
        {
            // Conversion goes by name, not by number. The target enum needs a member with the same
            // name, compared ignoring case.
            return ParseToEnum<TEnum>(source.ToString());
        }

        /// <summary>
        /// Converts this enumeration to the specified enumeration type.
        /// Throws if no matching value is found.
        /// </summary>
        public static TEnum ParseToEnum<TEnum>(this string source)
        {
            // Ignores case. Throws ArgumentException when no name matches. Enum.Parse also accepts
            // numeric text.
            return (TEnum)Enum.Parse(typeof(TEnum), source, true);
        }

        /// <summary>
        /// Not to be confused with <see cref="IList{T}"/> methods Contains(T) or Contains(T, IEqualityComparer{T}),
        /// use [list].Contains([predicate]) if a value matching a predicate needs to be found.
        /// </summary>
        /// <returns>True if the specified <see cref="IList{T}"/> is null or empty.</returns>
        public static bool IsEmptyOrNull<T>(this IList<T> list)
        {
            // Any() on an IList still enumerates, but it stops at the first element.
            return list is null || !list.Any();
        }

        /// <summary>
        /// Use [list].Contains([predicate]) if a value matching a predicate needs to be found.
        /// <see cref="IList{T}.Contains(T)"/> or <see cref="IList{T}.Contains(T, IEqualityComparer{T})"/> 
        /// </summary>
        /// <returns>True if the specified <see cref="IList{T}"/> is null or empty, or no element satisfies the specified predicate.</returns>
        public static bool IsEmptyOrNull<T>(this IList<T> list, Func<T, bool> predicate)
        {
            return list is null || !list.Any(predicate);
        }

        /// <summary>
        /// Attempts to cast a value as a particular type, throwing an <see cref="InvalidCastException"/> if the cast fails.
        /// </summary>        
        public static TResult CastAndThrowIfInvalid<T, TResult>(this T value, string exceptionMessage = "")
            where TResult : class
        {
            // Only reference types can be targets, because the cast uses "as". A null value is
            // treated as a failed cast.
            return value.CastAndThrowIfInvalid<T, TResult>(new InvalidCastException(exceptionMessage));
        }

        /// <summary>
        /// Attempts to cast a value as a particular type, throwing the specified exception if the cast fails.
        /// </summary>        
        public static TResult CastAndThrowIfInvalid<T, TResult>(this T value, Exception ex)
            where TResult : class
        {
            var returnValue = value as TResult;

            if (returnValue == null)
            {
                // The caller's own exception instance is thrown, so its stack trace starts here.
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> if the Guid is empty.
        /// </summary>
        /// <param name="filePath">File path where the call was made (used in the default exception message if one is not specified)</param>
        /// <param name="callerMemberName">Caller member name (used in the default exception message if one is not specified)</param>
        /// <param name="lineNumber">Line number (used in the default exception message if one is not specified)</param>
        public static void ThrowIfGuidArgIsEmpty(this Guid value,
                                                           string argumentName,
                                                           [CallerFilePath] string filePath = "",
                                                           [CallerMemberName] string callerMemberName = "",
                                                           [CallerLineNumber] int lineNumber = -1)
        {
            // Reported as ArgumentNullException, even though the value is a non-null empty Guid.
            if (value == Guid.Empty)
            {
                throw new ArgumentNullException(argumentName,
                                                string.Format(ExceptionMessages.GuidArgumentEmptyExceptionTemplate,
                                                                        argumentName,
                                                                        callerMemberName,
                                                                        filePath.GetClassNameFromStringPath(),
                                                                        lineNumber));
            }
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this short value, bool bigEndian = false)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                // The same conditional swap as the readers above, so bigEndian true always yields
                // most significant byte first.
                value = IPAddress.HostToNetworkOrder(value);
            }

            return BitConverter.GetBytes(value);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this int value, bool bigEndian = false)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                value = IPAddress.HostToNetworkOrder(value);
            }

            return BitConverter.GetBytes(value);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this long value, bool bigEndian = false)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                value = IPAddress.HostToNetworkOrder(value);
            }

            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Converts the specified <see cref="int"/> to the <see cref="Enum"/>
        /// of type T.  If the integer value is not defined in T, null is returned.
        /// </summary>
        /// <typeparam name="T">The enum type to which to convert the value.</typeparam>
        /// <param name="value">The integer value to convert to the enum type.</param>
        /// <returns>The <see cref="Enum"/> value of type T.</returns>
        public static T? ToEnumOrNull<T>(this int value) where T : struct
        {
            // Unboxing a boxed int as T succeeds only when T's underlying type is int. Other enum
            // bases throw InvalidCastException.
            T tValue = (T)(object)value;
            // Only single defined members pass. Combinations of Flags members return null here.
            if (Enum.IsDefined(typeof(T), tValue))
            {
                return tValue;
            }

            return null;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToDelimitedString(this int value, string delimiter, int charactersBetweenDelimiter, string format = "")
        {
            return value.ToString(format).ToDelimitedString(delimiter, charactersBetweenDelimiter);
        }

        /// <remarks>May throw ArgumentOutOfRangeException</remarks>
        public static void ThrowIfBelowFloor(this int value, int floor, string exceptionMessage = "")
        {
            // The message is passed as the parameter name, because of the
            // ArgumentOutOfRangeException(string) overload.
            if (value < floor)
            {
                throw new ArgumentOutOfRangeException(exceptionMessage);
            }
        }

        public static string IntToHex(this int value, int numBytes = 1)
        {
            // Negative values give 8 hex digits of two's complement. Values wider than numBytes
            // are not cut. For 255 with 2 bytes the result is "00FF".
            return value.ToString("X").PadLeft(numBytes * 2, '0');
        }

        /// <summary>
        /// Prevents attempting to call a method on an array that may be null. Null arrays will
        /// return false, while an array with no elements will return false.  Otherwise, when
        /// the array contains <paramref name="value"/>, true will be returned, and false when it
        /// doesn't.
        /// </summary>
        public static bool IsNotNullAndContains(this int[] array, int value)
        {
            if (array != null)
            {
                // A null array gives false instead of throwing.
                return array.Any(v => v == value);
            }

            return false;
        }

        /// <summary>
        /// creates a list of the property names and values of the object passed, one per line
        /// </summary>
        public static string PropertyList(this object obj)
        {
            // Only public instance properties are listed. An indexed property would throw when
            // read without an index.
            PropertyInfo[] ps = obj.GetType().GetProperties();
            StringBuilder sb = new StringBuilder();

            foreach (PropertyInfo p in ps)
            {
                var value = p.GetValue(obj, null) ?? "(null)";
                sb.AppendLine(p.Name + ": " + value);
            }

            return sb.ToString();
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string EndSubString(this string data, int length)
        {
            // The requested length is clamped, so asking for more characters than exist returns
            // the whole string. A negative length throws.
            if (length > data.Length)
            {
                length = data.Length;
            }

            return data.Substring(data.Length - length);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string GetClassNameFromStringPath(this string path)
        {
            var retval = path;

            if (!string.IsNullOrWhiteSpace(path))
            {
                // Everything after the first dot is dropped. "C:\src\Foo.Bar.cs" gives "Foo". Null
                // or whitespace input is returned unchanged.
                retval = Path.GetFileName(path).Split(".").FirstOrDefault();
            }

            return retval;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] HexToByteArray(this string data)
        {
            return HexToByteArray(data, 0);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] HexToByteArray(this string data, int startIndex)
        {
            return HexToByteArray(data, startIndex, data.Length - startIndex);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] HexToByteArray(this string data, int startIndex, int length)
        {
            // An odd length loses its last character. "ABC" gives one byte, 0xAB.
            if ((length % 2) != 0)
            {
                --length;
            }

            // Checked after the odd length is trimmed. startIndex equal to the string length is
            // rejected, so an empty string always throws here.
            if ((startIndex < 0) || (startIndex >= data.Length))
            {
                throw new ArgumentOutOfRangeException("startIndex", ExtensionMessages.StartIndexOutOfBounds);
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", ExtensionMessages.LengthLessThanZero);
            }

            if ((startIndex + length) > data.Length)
            {
                throw new ArgumentOutOfRangeException("startIndex", ExtensionMessages.StartIndexPlusLengthOutOfBounds);
            }

            // Two hex characters make one byte. Length 0 gives an empty array.
            var retval = new byte[length / 2];
            var retvalIndex = 0;

            try
            {
                for (var i = startIndex; (i - startIndex) < length; i += 2)
                {
                    // AllowHexSpecifier accepts upper and lower case but no "0x" prefix.
                    retval[retvalIndex] = byte.Parse(data.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    retvalIndex++;
                }
            }
            catch (Exception ex)
            {
                // Parse failures are wrapped in ApplicationException, and the message carries the
                // whole input string.
                throw new ApplicationException("Failed to convert string:'" + data + "' into a byte array due to an exception.", ex);
            }

            return retval;
        }

        /// <summary>
        /// Keeps the first and last digits in the clear and masks the others with '*'.
        /// </summary>
        public static string Mask(this string data, int firstDigitsToDisplay = 0, int lastDigitsToDisplay = 4)
        {
            return data.Mask(firstDigitsToDisplay, lastDigitsToDisplay, '*');
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string Mask(this string data, int beginClearCount, int endClearCount, char mask)
        {
            // beginClearCount is clamped, so short input is never cut off.
            if (data.Length < beginClearCount)
            {
                beginClearCount = data.Length;
            }

            var retval = new StringBuilder(data.Substring(0, beginClearCount));
            data = data.Substring(beginClearCount);

            // If the remainder fits within endClearCount, nothing is masked. "1234567890" with 2,
            // 3 and '*' gives "12*****890".
            if (data.Length <= endClearCount)
            {
                retval.Append(data);
            }
            else
            {
                retval.Append(string.Empty.PadRight(data.Length - endClearCount, mask));
                retval.Append(data.Substring(data.Length - endClearCount));
            }

            return retval.ToString();
        }

        /// <summary>
        /// Masks the account number of a track 2 (or track 2 equivalent) string, up to its separator, keeping the first six
        /// and last four digits; the rest of the track is kept as it is.
        /// </summary>
        public static string MaskTrack2AccountNumber(this string track2)
        {
            if (string.IsNullOrEmpty(track2))
            {
                return track2;
            }

            int separator = track2.IndexOfAny(new[] { '=', 'D', 'd' });
            int end = separator < 0 ? track2.Length : separator;
            return track2.Substring(0, end).Mask(6, 4) + track2.Substring(end);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string[] Split(this string value, string vDelim)
        {
            // The delimiter is matched as a whole string. Empty entries are kept.
            return value.Split(new string[] { vDelim }, StringSplitOptions.None);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string[] Split(this string data, byte separator, StringSplitOptions options)
        {
            // The byte is used as a single UTF-16 char, so values above 127 map to Latin-1 code
            // points.
            return data.Split(new char[] { (char)separator }, options);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string[] Split(this string data, byte separator, int count, StringSplitOptions options)
        {
            return data.Split(new char[] { (char)separator }, count, options);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string[] Split(this string data, string separator, StringSplitOptions options)
        {
            return data.Split(new string[] { separator }, options);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string[] Split(this string data, string separator, int count, StringSplitOptions options)
        {
            return data.Split(new string[] { separator }, count, options);
        }

        /// <summary>
        /// Throws if a string is null or whitespace.  (Empty string is not considered to be a failure condition.)
        /// </summary>
        /// <param name="filePath">File path where the call was made (used in the default exception message if one is not specified)</param>
        /// <param name="callerMemberName">Caller member name (used in the default exception message if one is not specified)</param>
        /// <param name="lineNumber">Line number (used in the default exception message if one is not specified)</param>
        public static void ThrowIfArgIsNullOrWhiteSpace(this string value,
                                                        string argumentName,
                                                        [CallerFilePath] string filePath = "",
                                                        [CallerMemberName] string callerMemberName = "",
                                                        [CallerLineNumber] int lineNumber = -1)
        {
            // Empty counts as a failure here too, because IsNullOrWhiteSpace is true for "".
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException(argumentName,
                                                string.Format(ExceptionMessages.StringArgumentNullOrWhitespaceExceptionTemplate,
                                                                        argumentName,
                                                                        callerMemberName,
                                                                        filePath.GetClassNameFromStringPath(),
                                                                        lineNumber));
            }
        }

        /// <summary>
        /// Converts a string to the <see cref="Enum"/> of type T.  If the string cannot be
        /// converted, null is returned, along with combinations of enum values that
        /// produce an enum value that is not defined.
        /// </summary>
        /// <typeparam name="T">The enum type to which to convert the value.</typeparam>
        /// <param name="value">The string value to convert to the enum type.</param>
        /// <param name="ignoreCase">True to ignore case, false otherwise.</param>
        /// <returns>The <see cref="Enum"/> value of type T.</returns>
        public static T? ToEnumOrNull<T>(this string value, bool ignoreCase = true) where T : struct
        {
            T tValue;
            if (Enum.TryParse(value, ignoreCase, out tValue))
            {
                // It's possible for the returned tValue to be defined, while 
                // still being incorrect, so also check for ',' in the string.
                // Example "Visa,Cirrus" parses to a valid enum, but is
                // not something defined in the enum.
                if (Enum.IsDefined(typeof(T), tValue) || tValue.ToString().Contains(","))
                {
                    return tValue;
                }
            }

            return null;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] ToPaddedByteArray(this string data, byte pad = 0)
        {
            // With no length given, the buffer length equals the character count.
            return ToPaddedByteArray(data, data.Length, pad);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] ToPaddedByteArray(this string data, int length, byte pad = 0)
        {
            // The buffer is prefilled with pad, and only the leading bytes are overwritten. "AB"
            // with length 4 gives 41 42 00 00. Longer input is truncated to length.
            var retval = Enumerable.Repeat(pad, length).ToArray();

            if (length > data.Length)
            {
                length = data.Length;
            }


            // Encoding.ASCII turns non-ASCII characters into '?', one byte per character.
            Array.Copy(Encoding.ASCII.GetBytes(data), retval, length);

            return retval;
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents a subset of the characters of the current string.  If the
        /// likelihood of a null value exists and the remainder of the string can be safely returned when 
        /// startIndex goes beyond the length or the requested parameters go beyond the length of the
        /// remainder of the string, this replaces <see cref="System.String.Substring(int, int)"/>
        /// </summary>
        /// <param name="startIndex">The zero-based starting character position of a substring in this instance.</param>
        /// <param name="length">The number of characters in the substring.</param>
        /// <returns>A string that is equivalent to the substring of length length that begins at startIndex in this instance, 
        /// or empty string if startIndex is equal to the length of this instance and length is zero.</returns>
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            // Skip and Take never throw. An out-of-range start gives "", an over-long length is
            // clamped, a negative start counts as 0, and null is treated as "".
            return new string((value ?? string.Empty).Skip(startIndex).Take(length).ToArray());
        }

        /// <summary>
        /// Tries to convert the string to a Guid based on a valid format.  Intended for validating
        /// whether or not something is a Guid supplied through configuration, and not a genuine
        /// value output by Guid.ToString.
        /// </summary>
        /// <param name="id">A string.</param>
        /// <returns>True if the value can be converted to a Guid, false otherwise.</returns>
        public static bool IsGuid(this string id)
        {
            Guid guid;
            // Any format Guid.TryParse accepts passes, including with or without braces and
            // hyphens.
            return Guid.TryParse(id, out guid);
        }

        /// <summary>
        /// Converts the string to a boolean value, or returns false if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <returns>The string converted to a boolean value, or false if an error
        /// was encountered.</returns>
        public static bool ToBoolWithDefault(this string value, bool defaultValue)
        {
            bool result;
            if (!Boolean.TryParse(value, out result))
            {
                // Only "true" and "false" are accepted, ignoring case and surrounding whitespace.
                // Anything else, including null, gives the default.
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Converts the string to an int value, or returns the default value if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <returns>The string converted to a int value, or default value if an error
        /// was encountered.</returns>
        public static int ToIntWithDefault(this string value, int defaultValue = 0)
        {
            int result;
            if (!Int32.TryParse(value, out result))
            {
                result = defaultValue;
            }
            return result;
        }

         /// <summary>
        /// Converts the string to an int value, or returns the default value if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <param name="minimumValue">The desired minimum result when parsing the string value fails</param>
        /// <returns>The string converted to a int value, or default value if an error
        /// was encountered.</returns>
        public static int ToIntWithDefault(this string value, int defaultValue, int minimumValue)
        {
            int result;
            // A value below the minimum is replaced by the default, not clamped to the minimum.
            if (!Int32.TryParse(value, out result) || result < minimumValue)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Converts the string to an int value, or returns the default value if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <param name="minimumValue">The desired minimum result when parsing the string value fails</param>
        /// <param name="maxValue">The desired maximum result when parsing the string value fails</param>
        /// <returns>The string converted to a int value, or default value if an error
        /// was encountered.</returns>
        public static int ToIntWithDefault(this string value, int defaultValue, int minimumValue, int maxValue)
        {
            int result;
            // Out-of-range values go to the default. The bounds are inclusive.
            if (!Int32.TryParse(value, out result) || result < minimumValue || result > maxValue)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Converts the string to an decimal value, or returns the default value if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <returns>The string converted to a decimal value, or default value if an error
        /// was encountered.</returns>
        public static decimal ToDecimalWithDefault(this string value, decimal defaultValue = 0m)
        {
            decimal result;
            // Parsed with the current culture's number format.
            if (!decimal.TryParse(value, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Converts the string to an decimal value, or returns the default value if an error
        /// was encountered.  Typically used when reading a value from app.config.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="defaultValue">The desired result when parsing the string value fails</param>
        /// <returns>The string converted to a decimal value, or default value if an error
        /// was encountered.</returns>
        public static decimal ToPositiveDecimalWithDefault(this string value, decimal defaultValue = 0m)
        {
            decimal result;
            if (!decimal.TryParse(value, out result))
            {
                result = defaultValue;
            }
            // Negatives are replaced after parsing, so a negative default is returned as it is
            // given.
            if (result < 0)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Converts a string to the <see cref="Enum"/> of type T. If the string cannot be
        /// converted, or an undefined value is found, a default value is returned.
        /// Ex: ToEnumOrDefault&lt;MyEnumType&gt;( 42, MyEnumType.SomeValue );
        /// </summary>
        /// <typeparam name="T">The enum type to which to convert the value.</typeparam>
        /// <param name="value">The string value to convert to the enum type.</param>
        /// <param name="defaultValue">The default value to assign if the string value isn't defined,
        /// or can't be parsed into T.</param>
        /// <param name="ignoreCase">Flag indicating whether or not to ignore case during conversion.</param>
        /// <returns>The specified (non-generic) value of T.</returns>
        public static T ToEnumOrDefault<T>(this string value, T defaultValue, bool ignoreCase = true)
        {
            // Null and empty skip Enum.Parse and return the default at once.
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            try
            {
                // Any parse failure, including a T that is not an enum, is caught and returns the
                // default.
                return (T)Enum.Parse(typeof(T), value, ignoreCase);
            }
            catch (Exception) // Err... not sure how to avoid a general catch when using Enum.Parse.
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Acts the same as OrdinalReplace, but escapes the values for using in a regular expression.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <param name="oldValue">The old value</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="ignoreCase">Whether or not to ignore the case.</param>
        /// <returns>The string with all instances of oldValue with newValue.</returns>
        public static string ReplaceAndEscape(this string value, string oldValue, string newValue, bool ignoreCase)
        {
            if (ignoreCase)
            {
                // Escaping oldValue makes it match literally. Doubling "$" keeps the replacement
                // from being read as group references.
                return Regex.Replace(value, Regex.Escape(oldValue), newValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            // The case-sensitive path uses plain String.Replace, so no escaping is needed.
            return value.Replace(oldValue, newValue);
        }

        /// <summary>
        /// Converts the string to a byte array.
        /// </summary>
        /// <param name="value">A ascii string.</param>
        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        /// <returns>The bytes of the string.</returns>
        public static byte[] GetAsciiBytes(this string value)
        {
            // Characters outside ASCII become '?'.
            return Encoding.ASCII.GetBytes(value);
        }

        /// <summary>
        /// Builds a delimited string of the specified characterDelimiter a certain number of characters apart.
        /// </summary>
        /// <example>inputString.ToDelimitedString(" ", 2)</example>
        public static string ToDelimitedString(this string value, string delimiter, int charactersBetweenDelimiter)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty input are returned as they are.
                return value;
            }

            var sb = new StringBuilder();
            var del = string.Empty;
            for (var i = 0; i < value.Length; ++i)
            {
                // The delimiter goes before each group after the first, because del stays empty
                // until one character is appended. "123456" with " " and 2 gives "12 34 56". A
                // group size of 0 throws DivideByZeroException.
                if (i % charactersBetweenDelimiter == 0)
                {
                    sb.Append(del);
                }

                sb.Append(value[i]);

                del = delimiter;
            }

            return sb.ToString();
        }

        /// <summary>
        ///  Ease simple whitespace checks.
        /// </summary>
        public static bool IsNullorWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }


        public static Stream GenerateStreamFromString(this string s)
        {
            var stream = new MemoryStream();
            // The writer is not disposed, because disposing it would close the returned stream. It
            // uses UTF-8 with no byte-order mark.
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            // The stream is rewound so the caller reads from the start.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Checks to see if a string is the ISO 8583 two character format.
        /// </summary>
        /// <param name="s">string</param>
        /// <returns>true is a string is the ISO 8583 two character format</returns>
        public static bool IsIso8583Format(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }

            // Exactly two ASCII letters or digits, anchored at both ends.
            return Regex.IsMatch(s, "^[a-zA-Z0-9]{2}$");
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static TimeSpan ToRebootTime(this string value)
        {
            // In a TimeSpan format "hh" is hours from 0 to 23. "0230" and "02:30" both give 2 h 30
            // m. Any other shape throws FormatException.
            string[] fieldFormats = new string[] { "hhmm", @"hh\:mm" };

            return TimeSpan.ParseExact(value, fieldFormats, null);
        }

        /// <summary>
        /// Try to parse an input string into a TimeSpan, with HH:MM format or HHMM format as local time.
        /// If successful, we will return the TimeSpan. Otherwise, return null
        /// </summary>
        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static TimeSpan? ToRebootTimeTryParse(this string value)
        {
            string[] fieldFormats = new string[] { "hhmm", @"hh\:mm" };
            TimeSpan rebootTime;

            // The same two formats, returning null instead of throwing.
            if (TimeSpan.TryParseExact(value, fieldFormats, null, out rebootTime))
            {
                return rebootTime;
            }

            return null;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string GetTLV(this string s, string tag)
        {
            // Encoding.Default is the system ANSI code page, so non-ASCII bytes depend on the
            // machine.
            var hex = BitConverter.ToString(Encoding.Default.GetBytes(s)).Replace("-", "");
            var attempt3 = hex.Length / 2;
            // The length is a hex byte count padded to one byte. "AB" with tag "5F" gives
            // "5F024142". Lengths above 255 come out wider than 2 digits.
            var len = attempt3.IntToHex(1);
            return tag + len + hex;
        }

        public static string ToHex(this string asciiValue)
        {
            var values = asciiValue.ToCharArray();
            var hexOutput = new StringBuilder();
            foreach (var t in values)
            {
                // Get the integral value of the character. 
                var value = Convert.ToInt32(t);
                // Convert the decimal value to a hexadecimal value in string form.
                hexOutput.Append(string.Format("{0:X}", value));
            }

            return hexOutput.ToString();
        }

        public static string GetTagValue(this string message, string tagName, int tagLenSize)
        {
            var tagLen = string.Empty;
            // Searching and slicing use the uppercased, space-free copy, so the returned value is
            // also uppercase.
            var outMessage = message.ToUpper().Replace(" ", ""); // take preventive measure

            // Only the first occurrence of tagName is used. A missing tag gives "".
            var tagIndex = outMessage.IndexOf(tagName, StringComparison.Ordinal);

            if (tagIndex != -1)
            {
                var tagPos = tagIndex + tagName.Length;
                var tagValuePos = outMessage.IndexOf(tagName, StringComparison.Ordinal) + tagName.Length + tagLenSize;
                // tagLenSize counts hex characters of the length field. For "5F2A020840" with tag
                // "5F2A" and size 2, the length is 02 and the value is "0840".
                var tagValueLen = Convert.ToInt32(outMessage.Substring(tagPos, tagLenSize), 16);
                tagLen = outMessage.Substring(tagValuePos, tagValueLen * 2);
            }

            return tagLen;
        }

        public static string ConvertHexToAscii(this string hexString)
        {
            try
            {
                var sb = string.Empty;
                // Any bad pair, or an odd trailing character, ends the loop through the catch,
                // which logs and returns "".
                for (var i = 0; i < hexString.Length; i += 2)
                {
                    string hs = string.Empty;
                    hs = hexString.Substring(i, 2);
                    var decValue = Convert.ToUInt32(hs, 16);
                    char character = Convert.ToChar(decValue);
                    sb += character;

                }

                return sb;
            }
            catch (Exception exception)
            {
                Log.Debug(exception.Message);
            }

            return string.Empty;
        }

        public static string EnsureEndsWith(this string value, char c)
        {
            // Adds c only when it is missing. It never doubles a final c.
            return !value.EndsWith(c.ToString()) ?
                value + c.ToString() :
                value;
        }

        public static string EnsureEndsWith(this string value, int count, char c)
        {
            string filler = new string(c, count);
            // All trailing c are trimmed before exactly count are added. "ab//" with 3 and '/'
            // gives "ab///". A longer run of c that already ends in count of them is left as it
            // is.
            return !value.EndsWith(filler) ?
                value.TrimEnd(c) + filler
                : value;
        }

        public static string FirstCharToUpper(this string input)
        {
            // The rest of the string is lowercased too. Strings of length 0 or 1 are returned
            // unchanged.
            return input.Length > 1 ?
                input.First().ToString().ToUpper() + input.Substring(1).ToLower() :
               input;
        }

        public static string FormatXml(this string xml)
        {
            try
            {
                // Reformats with indentation. Input that does not parse is returned unchanged.
                return System.Xml.Linq.XDocument.Parse(xml).ToString();
            }
            catch (Exception ex)
            {
                ex.ToString();
                return xml;
            }
        }

        public static bool AsBoolean(this string value, bool defaultValue = false)
        {
            // Null, empty and whitespace give the default before any parsing.
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            if (bool.TryParse(value, out var outValue))
                return outValue;

            return defaultValue;
        }

        #region StringBuilder methods

        /// <returns>substring of stringbuilder</returns>
        public static string Substring(this StringBuilder stringBuilder, int startIndex)
        {
            return stringBuilder.ToString().Substring(startIndex);
        }

        /// <returns>substring of stringbuilder</returns>
        public static string Substring(this StringBuilder stringBuilder, int startIndex, int length)
        {
            return stringBuilder.ToString().Substring(startIndex, length);
        }

        /// <returns>Ascii Byte[]</returns>
        public static byte[] ToASCIIBytes(this StringBuilder stringBuilder)
        {
            return Encoding.ASCII.GetBytes(stringBuilder.ToString());
        }

        /// <summary>
        /// Converts string builder to hex
        /// </summary>
        public static StringBuilder ToHex(this StringBuilder asciiValue)
        {
            var values = asciiValue.ToString().ToCharArray();
            var hexOutput = new StringBuilder();
            foreach (var t in values)
            {
                // Get the integral value of the character. 
                var value = Convert.ToInt32(t);
                // Convert the decimal value to a hexadecimal value in string form.
                hexOutput.Append(string.Format("{0:X}", value));
            }
            return new StringBuilder(hexOutput.ToString());
        }

        /// <returns>byte from string builder</returns>
        public static byte[] HexStringToByteArray(this StringBuilder hex)
        {
            // Takes each even index as the start of a pair. An odd length throws when the last
            // pair is read, and a non-hex pair throws FormatException.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => (x % 2) == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        #endregion

        /// <summary>
        /// Ensures a valid working HH:MM string format for a time of day shorter than one day.
        /// </summary>
        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static string ToRebootTimeString(this TimeSpan value)
        {
            // Only spans shorter than one day pass, so 24:00 or more cannot be written as hh:mm.
            if (value.Ticks < TimeSpan.TicksPerDay)
            {
                return value.ToString(@"hh\:mm");
            }

            throw new InvalidRequestException("Invalid reboot time format.  It must be HH:MM or HHMM 24 hour format.");
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks> 
        public static object GetDefaultValue(this Type t)
        {
            // Nullable<T> and reference types both give null. Other value types give their zero
            // value.
            if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
                return Activator.CreateInstance(t);
            else
                return null;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this ushort value, bool bigEndian = false)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                // The casts keep the bit pattern, so values above the signed maximum survive the
                // swap.
                value = (ushort)IPAddress.HostToNetworkOrder((short)value);
            }

            return BitConverter.GetBytes(value);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this uint value, bool bigEndian)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                value = (uint)IPAddress.HostToNetworkOrder((int)value);
            }

            return BitConverter.GetBytes(value);
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static byte[] GetBytes(this ulong value, bool bigEndian)
        {
            // Reverse order of bytes if endianness doesn't match this system.
            if (BitConverter.IsLittleEndian == bigEndian)
            {
                value = (ulong)IPAddress.HostToNetworkOrder((long)value);
            }

            return BitConverter.GetBytes(value);
        }
        
        public static string GetXmlNodeValueOrNull(this XmlNode currentNode)
        {
            // A null node gives null instead of throwing.
            return currentNode?.InnerText;
        }

        public static string GetSingleNodeXmlValue(this XmlNode node, string innerText)
        {
            if (node != null)
            {
                // innerText is an XPath expression. A missing match gives null.
                return node.SelectSingleNode(innerText).GetXmlNodeValueOrNull();
            }

            return null;
        }

        /// <remarks>May throw ArgumentNullException, ArgumentOutOfRangeException, or ApplicationException</remarks>
        public static void AddNode(this XmlNode node, XmlDocument doc, string nodeName, string value)
        {
            // The element is created by doc but added under node. node must belong to doc, or
            // AppendChild throws ArgumentException.
            XmlNode xmlNode = doc.CreateElement(nodeName);
            // InnerText escapes markup characters, so value is stored as text.
            xmlNode.InnerText = value;

            node.AppendChild(xmlNode);
        }
    }
}
