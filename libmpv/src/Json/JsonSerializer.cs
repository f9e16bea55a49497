/*
 * Deserializes JSON from a stream or string through JsonReader, and serializes objects to a
 * string, stream or TextWriter through JsonWriter. The overloads funnel into one reader call and
 * one writer call.
 */
using System.IO;
using System.Text;
using libmpv.Extensions;

namespace libmpv.Json
{
    public class JsonSerializer
    {
        public static T DeserializeObject<T>(Stream input)
        {
            // Byte order mark detection is on, and leaveOpen is false, so disposing the reader
            // also disposes the input stream.
            using (StreamReader streamReader = new StreamReader(input, StringExtensions.Utf8, true, 8192, false))
            {
                string text = streamReader.ReadToEnd();
                // Returns default(T) without parsing when Any reports no content.
                return text.Any() ? DeserializeObject<T>(text) : default(T);
            }
        }

        public static T DeserializeObject<T>(string input)
        {
            using (IJsonReader jsonReader = new JsonReader())
            {
                return jsonReader.Read<T>(input);
            }
        }

        public static string SerializeObject(object value)
        {
            // Starts with a 1,048,576-character buffer so that large output needs fewer
            // reallocations.
            using (StringWriter stringWriter = new StringWriter(new StringBuilder(1048576)))
            {
                SerializeObject(stringWriter, value);
                return stringWriter.ToString();
            }
        }

        public static void SerializeObject(Stream output, object value)
        {
            // Encodes as UTF-8 without a byte order mark, using an 8192-byte buffer.
            SerializeObject(new StreamWriter(output, StringExtensions.Utf8NoBom, 8192, false), value);
        }

        public static void SerializeObject(TextWriter output, object value)
        {
            using (IJsonWriter jsonWriter = new JsonWriter(output))
            {
                jsonWriter.Write(value);
            }
        }  
    }
}
