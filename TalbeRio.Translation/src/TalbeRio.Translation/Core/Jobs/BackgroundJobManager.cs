/*
 * Runs the repository's CreateJob for a submission on a thread-pool task, so the caller returns at
 * once; a failure is logged and does not reach the caller.
 */
using System;
using System.Threading.Tasks;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Repositories;

namespace TalbeRio.Translation.Core.Jobs
{
    public class BackgroundJobManager : IBackgroundJobManager
    {
        public void SendProjectItem(SubmissionData data)
        {
            Task.Run(() =>
            {
                try
                {
                    ServiceLocator.Current.GetInstance<ITranslationProjectRepository>().CreateJob(ref data);
                }
                catch (Exception e)
                {
                    // The message reads data after CreateJob, so it shows any replacement
                    // CreateJob made through ref.
                    Manager.log(4, "Error creating translation job for " + data.TranslationProjectId, "SendProjectItem()", e);
                }
            });
        }
    }
}
