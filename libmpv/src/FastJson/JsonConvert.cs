/*
 * Reads and writes objects with System.Text.Json through two option sets built once when the class
 * is first used, one compact and one indented. Both share the same resolver modifier, which
 * renames members marked with JsonPropertyAttribute, and the same converter, which lets string
 * members take JSON numbers.
 */
using libmpv.FastJson.Attributes;
using libmpv.FastJson.Enums;

using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace libmpv.FastJson
{
    /// <summary>
    /// Reads and writes public fields and properties under their own names (case-sensitive) or
    /// their JsonProperty name. Unknown keys are skipped; numbers are read from strings and strings
    /// from numbers, since panels send ids either way. Malformed input throws JsonException.
    /// </summary>
    public static class JsonConvert
    {
        private static readonly JsonSerializerOptions _options = CreateOptions(false);
        private static readonly JsonSerializerOptions _indentedOptions = CreateOptions(true);

        public static T Deserialize<T>(Stream stream)
        {
            return JsonSerializer.Deserialize<T>(stream, _options);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _options);
        }

        public static void Serialize(Stream stream, object value, JsonTextFormatting formatting)
        {
            // The runtime type is passed so that a derived object writes all its own members
            // rather than only those of the declared object type; a null value falls back to
            // typeof(object) and writes null.
            JsonSerializer.Serialize(stream, value, value?.GetType() ?? typeof(object), formatting == JsonTextFormatting.Indented ? _indentedOptions : _options);
        }

        private static JsonSerializerOptions CreateOptions(bool indented)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                WriteIndented = indented,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { ApplyJsonPropertyNames } }
            };
            // A converter in Converters takes precedence over the built-in handling of string, so
            // every string member goes through it.
            options.Converters.Add(new LenientStringConverter());
            return options;
        }

        private static void ApplyJsonPropertyNames(JsonTypeInfo typeInfo)
        {
            foreach (var property in typeInfo.Properties)
            {
                var attributes = property.AttributeProvider?.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
                // The attribute's name replaces the member's own case-sensitive name for reading
                // and writing alike.
                if (attributes?.Length > 0) property.Name = ((JsonPropertyAttribute)attributes[0]).Name;
            }
        }

        /// <summary>Reads a JSON number into a string member as its literal text.</summary>
        private sealed class LenientStringConverter : JsonConverter<string>
        {
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // ValueSpan holds the literal bytes as written, so 12.50 arrives as "12.50" and is
                // not normalized to 12.5.
                return reader.TokenType == JsonTokenType.Number ? Encoding.UTF8.GetString(reader.ValueSpan) : reader.GetString();
            }

            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value);
            }
        }
    }
}
