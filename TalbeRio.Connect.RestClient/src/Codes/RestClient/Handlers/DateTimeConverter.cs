/*
 * Converts DateTime values to and from JSON integers that count milliseconds since the Unix epoch.
 */
using System;

namespace TalbeRio.Connect.RestClient.Handlers
{
    using Newtonsoft.Json;
    public class DateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DateTime dateTime = (DateTime)value;
            // Only Local times are shifted; Utc and Unspecified values are taken as already UTC,
            // so one second past the epoch is written as 1000.
            if (dateTime.Kind == DateTimeKind.Local) dateTime = dateTime.ToUniversalTime();

            DateTime d1970 = new DateTime(1970, 1, 1);

            TimeSpan diff = dateTime - d1970;

            // The cast drops fractional milliseconds.
            writer.WriteValue((long)diff.TotalMilliseconds);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The token must be an integer; the result always has Kind Utc.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)reader.Value);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }
    }
}
