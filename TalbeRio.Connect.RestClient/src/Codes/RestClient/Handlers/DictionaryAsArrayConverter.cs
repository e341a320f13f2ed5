/*
 * Writes a string-keyed dictionary as a JSON array of single-entry objects and reads a flat JSON
 * object of string values back into a Dictionary<string,string>. For example, {"a":1,"b":2} is
 * written as [{"a":1},{"b":2}]. On reading, null gives null and an empty array gives an empty
 * dictionary; any non-empty array or other token throws JsonSerializationException. The read
 * result is a string dictionary whatever objectType asks for.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Handlers
{
    public class DictionaryAsArrayConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Dictionary<string, object> dic = (Dictionary<string, object>)value;
            // A null or empty dictionary is passed to the serializer unchanged, with no array
            // wrapping.
            if (dic == null || dic.Count <= 0)
            {
                serializer.Serialize(writer, value);
                return;
            }

            List<Dictionary<string, object>> parameters = new List<Dictionary<string, object>>();
            foreach (var key in dic.Keys)
            {
                var newDic = new Dictionary<string, object>();
                newDic.Add(key, dic[key]);
                parameters.Add(newDic);
            }
            serializer.Serialize(writer, parameters);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Check for empty list
            if (reader.TokenType.Equals(JsonToken.StartArray))
            {
                // Steps past the array start; only an immediately following end token is accepted.
                reader.Read();
                // Check for empty array
                if (reader.TokenType.Equals(JsonToken.EndArray))
                {
                    var dic = new Dictionary<string, string>();
                    return dic;
                }
                else
                {
                    throw new JsonSerializationException("Non-empty JSON array does not make a valid Dictionary!");
                }
            }
            else if (reader.TokenType.Equals(JsonToken.Null))
            {
                return null;
            }
            else if (reader.TokenType.Equals(JsonToken.StartObject))
            {
                var dic = new Dictionary<string, string>();
                // Skip over the start object token
                reader.Read();
                // Each iteration reads one property name and one string value, then advances to
                // the next name or to the end of the object.
                while (!reader.TokenType.Equals(JsonToken.EndObject))
                {
                    if (!reader.TokenType.Equals(JsonToken.PropertyName))
                    {
                        throw new JsonSerializationException("Unexpected token!");
                    }

                    string key = (string)reader.Value;

                    reader.Read();
                    // Numbers, booleans, nulls and nested values are rejected; only string values
                    // are allowed.
                    if (!reader.TokenType.Equals(JsonToken.String))
                    {
                        throw new JsonSerializationException("Unexpected token!");
                    }

                    string value = (string)reader.Value;
                    // A repeated key makes Dictionary.Add throw ArgumentException.
                    dic.Add(key, value);
                    reader.Read();
                }
                return dic;
            }
            else
            {
                throw new JsonSerializationException("Unexpected token!");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts any type, so the converter applies wherever it is registered or attached.
            return true;
        }
    }
}
