using EPiServer.PlugIn;
using EPiServer.Scheduler;

namespace TalbeRio.Translation.Service
{
    [ScheduledPlugIn(DisplayName = "ScheduledJobExample", GUID = "d6619008-3e76-4886-b3c7-9a025a0c2603")]
    public class TalbeRioTestJob : ScheduledJobBase
    {
        private bool _stopSignaled;

        public TalbeRioTestJob()
        {
            // Lets the scheduler offer Stop, which calls Stop() to set _stopSignaled.
            IsStoppable = true;
        }

        /// <summary>
        /// Called when a user clicks on Stop for a manually started job, or when ASP.NET shuts down.
        /// </summary>
        public override void Stop()
        {
            _stopSignaled = true;
        }

        /// <summary>
        /// Called when a scheduled job executes
        /// </summary>
        /// <returns>A status message to be stored in the database log and visible in admin mode</returns>
        public override string Execute()
        {
            //Call OnStatusChanged to periodically notify progress of job for manually started jobs
            OnStatusChanged($"Starting execution of {GetType()}");
            // The flag is read once, right after the status update, so a Stop arriving after this
            // check does not change the returned message.
            if (_stopSignaled)
            {
                return "Stop of job was called";
            }
            return "Change to message that describes outcome of execution";
        }
    }
}
