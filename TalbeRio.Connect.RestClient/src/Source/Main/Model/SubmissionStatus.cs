/*
 * Named submission status values, each wrapping a string in Value. GetAllowedStatuses returns
 * those strings as a list. Several static names differ from their strings, and the public
 * constructor accepts any string.
 */
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Model
{
    public class SubmissionStatus
    {
        
        public static readonly SubmissionStatus InPreProcess = new SubmissionStatus("Pre-process");
        public static readonly SubmissionStatus Started = new SubmissionStatus("Started");
        public static readonly SubmissionStatus Analyzed = new SubmissionStatus("Analyzed");
        /// <summary>
        /// The name and the string differ here: AwaitingQuoteApproval holds "Approval", and
        /// InProgress below holds "Translate".
        /// </summary>
        public static readonly SubmissionStatus AwaitingQuoteApproval = new SubmissionStatus("Approval");
        public static readonly SubmissionStatus InProgress = new SubmissionStatus("Translate");
        public static readonly SubmissionStatus Review = new SubmissionStatus("Review");
        public static readonly SubmissionStatus Completed = new SubmissionStatus("Completed");
        public static readonly SubmissionStatus Delivered = new SubmissionStatus("Delivered");
        public static readonly SubmissionStatus Cancelled = new SubmissionStatus("Cancelled");
        public string Value { get; private set; }

        public SubmissionStatus(string value)
        {
            Value = value;
        }

        /// <summary>
        /// A new list is built on each call, so callers can change it freely. It has nine strings,
        /// with Review placed after Delivered rather than in declaration order. Values made through
        /// the constructor are not included.
        /// </summary>
        public static List<string> GetAllowedStatuses()
        {
            List<string> allowedValues = new List<string>
            {
                InPreProcess.Value,
                Started.Value,
                Analyzed.Value,
                AwaitingQuoteApproval.Value,
                InProgress.Value,
                Completed.Value,
                Delivered.Value,
                Review.Value,
                Cancelled.Value
            };
            return allowedValues;
        }
    }
}
