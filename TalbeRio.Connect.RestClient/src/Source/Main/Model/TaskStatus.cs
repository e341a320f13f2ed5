/*
 * Named task status values, each wrapping a string in Value. GetAllowedStatuses returns the eight
 * predefined strings. The class is sealed, but the public constructor still accepts any string.
 */
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Model
{
    public sealed class TaskStatus
    {
        public static readonly TaskStatus Processing = new TaskStatus("Processing");
        public static readonly TaskStatus Translate = new TaskStatus("Translate");
        public static readonly TaskStatus Review = new TaskStatus("Review");
        /// <summary>
        /// Its string is "Review-Completed", with a hyphen, unlike the name.
        /// </summary>
        public static readonly TaskStatus ReviewCompleted = new TaskStatus("Review-Completed");
        public static readonly TaskStatus Completed = new TaskStatus("Completed");
        public static readonly TaskStatus Delivered = new TaskStatus("Delivered");
        public static readonly TaskStatus Rejected = new TaskStatus("Rejected");
        public static readonly TaskStatus Cancelled = new TaskStatus("Cancelled");

        public TaskStatus(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        /// <summary>
        /// A new list is built on each call, holding the eight predefined strings in declaration
        /// order. Statuses made through the constructor are never added.
        /// </summary>
        public static List<string> GetAllowedStatuses()
        {
            List<string> allowedValues = new List<string>
            {
                Processing.Value,
                Translate.Value,
                Review.Value,
                ReviewCompleted.Value,
                Completed.Value,
                Delivered.Value,
                Rejected.Value,
                Cancelled.Value
            };
            return allowedValues;
        }
    }
}
