namespace TalbeRio.Translation.Core.Jobs
{
    public interface IBackgroundJobManager
    {
        /// <summary>
        /// Collects the content of a submission and creates its translation jobs, away from the request.
        /// </summary>
        void SendProjectItem(SubmissionData data);
    }
}
