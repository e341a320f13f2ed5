/*
 * Serializes a JobStatus as its Value string, and a JobStatus array as a JSON array of those
 * strings. Reading turns one string token into a JobStatus.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Connect.RestClient.Model;

namespace TalbeRio.Connect.RestClient.Handlers
{
    public class JobStatusConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The runtime type decides the shape: an array must be JobStatus[], and anything else
            // is cast to a single JobStatus.
            if (value.GetType().IsArray)
            {
                List<string> list = ((JobStatus[])value).Select(s => s.Value).ToList();
                serializer.Serialize(writer, list);
            }
            else
            {
                var s = (JobStatus)value;
                writer.WriteValue(s.Value);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The token must be a string or null; other token types make the cast throw.
            return new JobStatus((string)reader.Value);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JobStatus);
        }
    }
}
