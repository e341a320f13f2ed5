// Stand-in for the EPiServer scheduler (EPiServer.Scheduler, EPiServer.PlugIn, the scheduled-job list of
// EPiServer.DataAbstraction): the [ScheduledPlugIn] jobs of the loaded add-ons, started on demand on a worker thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Initialization;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.PlugIn
{
    public class PlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ScheduledPlugInAttribute : PlugInAttribute
    {
        public string GUID { get; set; }
    }

    public enum PlugInArea { AdminConfigMenu }

    [AttributeUsage(AttributeTargets.Class)]
    public class GuiPlugInAttribute : PlugInAttribute
    {
        public PlugInArea Area { get; set; }
        public string UrlFromModuleFolder { get; set; }
        public Security.AccessLevel RequiredAccess { get; set; }
    }
}

namespace EPiServer.Scheduler
{
    public abstract class ScheduledJobBase
    {
        public bool IsStoppable { get; protected set; }

        internal Action<string> StatusChanged;

        public abstract string Execute();

        /// <summary>
        /// Nothing here ever calls Stop, so a running job cannot be stopped even when IsStoppable
        /// is set, unlike in the CMS.
        /// </summary>
        public virtual void Stop() { }

        protected void OnStatusChanged(string statusMessage) => StatusChanged?.Invoke(statusMessage);
    }

    public class JobExecutionResult
    {
        public string Message { get; internal set; }
    }

    public interface IScheduledJobExecutor
    {
        Task<JobExecutionResult> StartAsync(ScheduledJob job);
    }
}

namespace EPiServer.DataAbstraction
{
    using EPiServer.Scheduler;

    public class ScheduledJob
    {
        public Guid ID { get; internal set; }
        public string Name { get; internal set; }
        public string TypeName { get; internal set; }
        public string AssemblyName { get; internal set; }
        public bool IsRunning { get; internal set; }
        public string LastExecutionMessage { get; internal set; }
    }

    public interface IScheduledJobRepository
    {
        IEnumerable<ScheduledJob> List();
    }

    /// <summary>Keeps one entry per [ScheduledPlugIn] class and runs it: the job object is built with constructor injection,
    /// Execute() runs on a worker thread, its return value (or error) becomes the last message.</summary>
    internal class ScheduledJobs : IScheduledJobRepository, IScheduledJobExecutor
    {
        private readonly List<ScheduledJob> _jobs;
        private readonly IServiceProvider _services;

        public ScheduledJobs(IServiceProvider services)
        {
            _services = services;
            _jobs = InitializationEngine.Types()
                .Where(t => typeof(ScheduledJobBase).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(ScheduledPlugInAttribute), false))
                .Select(t =>
                {
                    var a = t.GetCustomAttribute<ScheduledPlugInAttribute>();
                    return new ScheduledJob
                    {
                        ID = Guid.TryParse(a.GUID, out Guid g) ? g : Guid.NewGuid(),
                        Name = a.DisplayName ?? t.Name,
                        TypeName = t.FullName,
                        AssemblyName = t.Assembly.GetName().Name,
                    };
                }).ToList();
        }

        public IEnumerable<ScheduledJob> List()
        {
            lock (_jobs) return _jobs.Select(j => new ScheduledJob
            {
                ID = j.ID, Name = j.Name, TypeName = j.TypeName, AssemblyName = j.AssemblyName, IsRunning = j.IsRunning, LastExecutionMessage = j.LastExecutionMessage,
            }).ToList();
        }

        public Task<JobExecutionResult> StartAsync(ScheduledJob job)
        {
            ScheduledJob entry;
            lock (_jobs)
            {
                entry = _jobs.First(j => j.ID == job.ID);
                if (entry.IsRunning)
                {
                    return Task.FromResult(new JobExecutionResult { Message = "The job is already running" });
                }
                entry.IsRunning = true;
            }
            return Task.Run(() =>
            {
                var result = new JobExecutionResult();
                try
                {
                    Type type = InitializationEngine.Types().First(t => t.FullName == entry.TypeName && t.Assembly.GetName().Name == entry.AssemblyName);
                    var instance = (ScheduledJobBase)ActivatorUtilities.CreateInstance(_services, type);
                    instance.StatusChanged = message => entry.LastExecutionMessage = message;
                    result.Message = instance.Execute();
                }
                catch (Exception e)
                {
                    result.Message = e.ToString();
                }
                lock (_jobs)
                {
                    entry.LastExecutionMessage = result.Message;
                    entry.IsRunning = false;
                }
                return result;
            });
        }
    }
}
