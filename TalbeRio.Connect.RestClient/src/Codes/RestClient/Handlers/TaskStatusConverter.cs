/*
 * Serializes TaskStatus values as their Value strings, writing an array of them as a JSON array.
 * Reading splits comma-separated text into an array.
 */
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Connect.RestClient.Handlers
{
    public class TaskStatusConverter : JsonConverter
    {

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Each element is written directly, giving ["a","b"] for two statuses.
            if (value.GetType().IsArray)
            {
                writer.WriteStartArray();
                var listStatuses = (TaskStatus[])value;
                foreach (TaskStatus s in listStatuses)
                {
                    writer.WriteValue(s.Value);
                }
                writer.WriteEndArray();
            }
            else
            {
                var taskStatus = (TaskStatus)value;
                writer.WriteValue(taskStatus.Value);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string str = (string)reader.Value;
            // A comma after the first character yields TaskStatus[]: "a,b" gives two statuses.
            // Parts are not trimmed, so "a, b" keeps " b", and a leading comma such as ",a" is
            // read as one status.
            if (str.IndexOf(',') > 0)
            {
                string[] parts = str.Split(',');
                List<Model.TaskStatus> taskStatuses = new List<Model.TaskStatus>();
                foreach (string part in parts)
                {
                    taskStatuses.Add(new Model.TaskStatus(part));
                }
                return taskStatuses.ToArray();
            }
            return new Model.TaskStatus((string)reader.Value);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TaskStatus);
        }
    }
}
