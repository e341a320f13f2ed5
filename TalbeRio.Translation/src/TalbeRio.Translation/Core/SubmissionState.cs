namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Values of SubmissionData.Status.
    /// </summary>
    public enum SubmissionState
    {
        /// <summary>
        /// These are stored as int in SubmissionData.Status, so existing numbers must not change.
        /// </summary>
        Initial = 0,
        Submitting = 3
    }
}
