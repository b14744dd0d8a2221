// Stand-in for ServiceStack (formats and request binding), written from this project's callers; not the real library.
// Responses: JSON by ServiceStack.Text (honours [DataMember(Name)]), XML by DataContractSerializer.
// Requests: JSON body by Newtonsoft.Json (DataMember names, case-insensitive), XML body by DataContractSerializer,
// then query string and path variables by DataMember or property name, case-insensitive.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceStack.Serialization;

namespace ServiceStack.Host
{
    /// <summary>
    /// ContentTypes classifies a content type by whether it contains "xml", "json" or
    /// "x-www-form-urlencoded", and Bind uses that to read a request body. A body that does not
    /// start with "{" under a form content type is read as form pairs. A body under an XML content
    /// type, or starting with "&lt;" under a content type that does not mention json, is read as
    /// XML. Any other body is read as JSON. The query string and then the path variables are
    /// written over whatever the body set, so a later source wins for the same property. Property
    /// lookups come from a per-type name map that is built once and cached under a lock.
    /// </summary>
    public static class ContentTypes
    {
        public static bool IsXml(string contentType) => contentType != null && contentType.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0;

        public static bool IsJson(string contentType) => contentType != null && contentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0;

        public static bool IsForm(string contentType) => contentType != null && contentType.IndexOf("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Serializes a DTO as XML when the content type mentions xml, otherwise as JSON. Strings are written as they are.</summary>
        public static string Serialize(object dto, string contentType)
        {
            if (dto == null) return string.Empty;
            if (dto is string s) return s;
            return IsXml(contentType) ? ToXml(dto) : ServiceStack.Text.JsonSerializer.SerializeToString(dto, dto.GetType());
        }

        public static string ToXml(object dto)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = Encoding.UTF8 }))
                new DataContractSerializer(dto.GetType()).WriteObject(writer, dto);
            return sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
        }

        public static object FromXml(string xml, Type type)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
                return new DataContractSerializer(type).ReadObject(reader);
        }
    }

    /// <summary>Builds a request DTO from the body, the query string and the path variables. Values that cannot be
    /// converted are collected and reported together as a SerializationException with Data["errors"].</summary>
    public static class RequestBinder
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static object Bind(Type dtoType, string contentType, string body, NameValueCollection queryString, IDictionary<string, string> pathVariables)
        {
            var errors = new List<RequestBindingError>();
            object dto = null;

            if (!string.IsNullOrWhiteSpace(body))
            {
                var trimmed = body.TrimStart();
                if (ContentTypes.IsForm(contentType) && !trimmed.StartsWith("{")) dto = PopulateFromStrings(NewInstance(dtoType), ParseQueryString(body).ToPairs(), errors);
                else if (ContentTypes.IsXml(contentType) || (!ContentTypes.IsJson(contentType) && trimmed.StartsWith("<")))
                {
                    try { dto = ContentTypes.FromXml(body, dtoType); }
                    catch (Exception ex) when (!(ex is SerializationException)) { throw new SerializationException("Could not read the XML body as " + dtoType.Name + ": " + ex.Message, ex); }
                }
                else dto = FromJson(body, dtoType, errors);
            }

            dto = dto ?? NewInstance(dtoType);
            if (queryString != null) PopulateFromStrings(dto, queryString.ToPairs(), errors);
            // A required member the route path supplies is not missing from the body.
            if (pathVariables != null) errors.RemoveAll(e => pathVariables.Keys.Any(k => string.Equals(k, e.PropertyName, StringComparison.OrdinalIgnoreCase)));
            if (pathVariables != null) PopulateFromStrings(dto, pathVariables, errors);

            if (errors.Count > 0)
            {
                var ex = new SerializationException("Unable to bind to request '" + dtoType.Name + "': "
                    + string.Join(", ", errors.Select(e => e.PropertyName + "='" + e.PropertyValueString + "'")));
                ex.Data["errors"] = errors;
                throw ex;
            }
            return dto;
        }

        private static object NewInstance(Type type) => Activator.CreateInstance(type, nonPublic: true);

        /// <summary>
        /// A query string (or form body) as name/value pairs. Not System.Web's HttpUtility.ParseQueryString: under Mono that
        /// swaps the process's configuration system for the web one, and ConfigurationManager.AppSettings loses its keys.
        /// </summary>
        public static NameValueCollection ParseQueryString(string query)
        {
            var values = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                values.Add(equals < 0 ? null : HttpUtility.UrlDecode(pair.Substring(0, equals)), HttpUtility.UrlDecode(equals < 0 ? pair : pair.Substring(equals + 1)));
            }

            return values;
        }

        private static IEnumerable<KeyValuePair<string, string>> ToPairs(this NameValueCollection values)
        {
            foreach (string key in values.AllKeys)
                if (key != null) yield return new KeyValuePair<string, string>(key, values[key]);
        }

        private static object FromJson(string body, Type type, List<RequestBindingError> errors)
        {
            JToken root;
            // Numbers are read as decimals, as ServiceStack.Text does, so an amount keeps its digits (55.50 stays 55.50).
            try { root = JToken.ReadFrom(new JsonTextReader(new StringReader(body)) { FloatParseHandling = FloatParseHandling.Decimal }); }
            catch (JsonException ex) { throw new SerializationException("The request body is not valid JSON: " + ex.Message, ex); }

            var settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = JsonSettings.ObjectCreationHandling,
                MissingMemberHandling = JsonSettings.MissingMemberHandling,
                DateParseHandling = JsonSettings.DateParseHandling,
                // Like ServiceStack.Text, a [DataMember(IsRequired = true)] left out of the body is not a binding error:
                // the request's validator reports it.
                ContractResolver = NotRequiredContractResolver.Instance,
                // Like ServiceStack.Text, a JSON true/false read into a string property keeps its text ("true", "false").
                Converters = { BoolTextConverter.Instance },
                Error = (sender, args) =>
                {
                    // Only the innermost failure is recorded; the same error bubbles up through every parent object.
                    if (ReferenceEquals(args.CurrentObject, args.ErrorContext.OriginalObject))
                    {
                        var token = string.IsNullOrEmpty(args.ErrorContext.Path) ? null : root.SelectToken(args.ErrorContext.Path);
                        errors.Add(new RequestBindingError
                        {
                            PropertyName = args.ErrorContext.Member?.ToString() ?? args.ErrorContext.Path,
                            PropertyValueString = token is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : token?.ToString(Newtonsoft.Json.Formatting.None),
                        });
                    }
                    args.ErrorContext.Handled = true;
                },
            };
            return root.ToObject(type, JsonSerializer.Create(settings));
        }

        private sealed class NotRequiredContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            public static readonly NotRequiredContractResolver Instance = new NotRequiredContractResolver();

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Required = Required.Default;
                return property;
            }
        }

        private sealed class BoolTextConverter : JsonConverter<string>
        {
            public static readonly BoolTextConverter Instance = new BoolTextConverter();

            public override bool CanWrite => false;

            public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Boolean) return (bool)reader.Value ? "true" : "false";
                if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
                    throw new JsonSerializationException("Unexpected " + reader.TokenType + " for a string.");
                return reader.Value == null ? null : Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            }

            public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        /// <summary>Sets properties from name/value pairs, matching [DataMember(Name)] or the property name, ignoring case.</summary>
        public static object PopulateFromStrings(object dto, IEnumerable<KeyValuePair<string, string>> values, List<RequestBindingError> errors)
        {
            var properties = PropertyMap(dto.GetType());
            foreach (var pair in values)
            {
                if (!properties.TryGetValue(pair.Key, out var property)) continue;
                try { property.SetValue(dto, ConvertString(pair.Value, property.PropertyType)); }
                catch (Exception)
                {
                    errors.Add(new RequestBindingError { PropertyName = pair.Key, PropertyValueString = pair.Value, PropertyType = property.PropertyType });
                }
            }
            return dto;
        }

        private static readonly Dictionary<Type, Dictionary<string, PropertyInfo>> PropertyMaps = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        private static Dictionary<string, PropertyInfo> PropertyMap(Type type)
        {
            lock (PropertyMaps)
            {
                if (PropertyMaps.TryGetValue(type, out var map)) return map;
                map = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
                {
                    var name = p.GetCustomAttribute<DataMemberAttribute>()?.Name;
                    if (!string.IsNullOrEmpty(name)) map[name] = p;
                    if (!map.ContainsKey(p.Name)) map[p.Name] = p;
                }
                return PropertyMaps[type] = map;
            }
        }

        /// <summary>Converts query/path text to a property type; throws when the text does not fit.</summary>
        public static object ConvertString(string value, Type type)
        {
            if (type == typeof(string)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(value)) return null;
                type = underlying;
            }
            if (type.IsEnum)
            {
                var parsed = Enum.Parse(type, value.Trim(), ignoreCase: true);
                return parsed;
            }
            if (type == typeof(Guid)) return Guid.Parse(value);
            if (type == typeof(bool))
            {
                if (value == "1") return true;
                if (value == "0") return false;
                return bool.Parse(value);
            }
            if (type == typeof(DateTime)) return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericArguments().Length == 1 && type.IsAssignableFrom(typeof(List<>).MakeGenericType(type.GetGenericArguments()))
                    ? type.GetGenericArguments()[0] : null;
            if (element != null && (element.IsPrimitive || element == typeof(string) || element.IsEnum || element == typeof(decimal) || element == typeof(Guid))
                && !value.TrimStart().StartsWith("["))
            {
                // "a,b,c" for arrays and lists of simple values; JSON arrays go through the JSON path below.
                var parts = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var array = Array.CreateInstance(element, parts.Length);
                for (var i = 0; i < parts.Length; i++) array.SetValue(ConvertString(parts[i].Trim(), element), i);
                return type.IsArray ? array : Activator.CreateInstance(typeof(List<>).MakeGenericType(element), array);
            }
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(value);
            return JsonConvert.DeserializeObject(value, type, JsonSettings);
        }
    }
}
