using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TalbeRio.Connect.RestClient.Handlers
{
    /// <summary>
    /// GC responses are not fully uniform and there will be problems
    /// 1. Parsing responses where data member defined as string often comes as array or event valid json object
    /// 2. Parsing responses for available languages where the language map has unknown number of elements
    /// This converter returns json as string
    /// </summary>
    public class PlainJsonConverter : JsonConverter
    {
        /// <summary>
        /// The value read back is a string, so it is written out as a quoted JSON string, not as
        /// the original object or array.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Loads the whole current token, including any nested object or array, and returns its
            // text. Objects and arrays come back as indented JSON. A JSON string comes back as its
            // bare contents, without quotes.
            return JToken.Load(reader).ToString();
        }

        /// <summary>
        /// Accepts every type. It is attached to single members, and the member's declared type
        /// plays no part.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
