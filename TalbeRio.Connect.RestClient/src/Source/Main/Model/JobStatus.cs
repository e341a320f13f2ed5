/*
 * Named job status values, each wrapping the display string in Value. The statics give fixed
 * instances, while the public constructor lets any other string be wrapped as well.
 */
namespace TalbeRio.Connect.RestClient.Model
{
    public class JobStatus
    {
        public static readonly JobStatus InPreProcess = new JobStatus("In Pre-process");
        public static readonly JobStatus Started = new JobStatus("Started");
        public static readonly JobStatus Analyzed = new JobStatus("Analyzed");
        public static readonly JobStatus Approval = new JobStatus("Approval");
        public static readonly JobStatus InProgress = new JobStatus("In Progress");
        public static readonly JobStatus Review = new JobStatus("Review");
        public static readonly JobStatus Completed = new JobStatus("Completed");
        public static readonly JobStatus Delivered = new JobStatus("Delivered");
        public static readonly JobStatus AwaitingApproval = new JobStatus("Awaiting Approval");
        public static readonly JobStatus AwaitingQuoteApproval = new JobStatus("Awaiting Quote Approval");

        /// <summary>
        /// There is no check on the string, so a status outside the statics can be created. Two
        /// instances with the same string are still different objects, because equality is not
        /// overridden.
        /// </summary>
        public JobStatus(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The private setter means Value can only be set by the constructor.
        /// </summary>
        public string Value { get; private set; }
    }
}
